/// <summary>
/// Driving input source that exposes gas, brake, assistance and wheel rotation, and is refreshed
/// through Update.
/// </summary>
public interface IControl
{
    bool Assistance { get; }
    bool Gas { get; }
    bool Brake { get; }
    float WheelRotation { get; }

    void Update();
}
