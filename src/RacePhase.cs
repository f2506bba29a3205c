/// <summary>
/// Race phases in order: countdown, then started, then finished.
/// </summary>
public enum RacePhase
{
    Countdown,
    Started,
    Finished
}
