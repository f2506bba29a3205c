/// <summary>
/// Receives pointer input; the garage's CarViewer implements it to turn the shown car.
/// </summary>
public interface IInputController
{
    void Point(Pointer pointer);
}
