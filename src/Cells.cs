/// <summary>
/// Identifiers for stored values, split into four enums by the value type their names give:
/// integers, strings, booleans and bytes.
/// </summary>
public enum IntCell
{
    RunId,
    UserId,
    RecordVersion,
    UnsynchronizedExp
}
public enum StringCell
{
    Login,
    CarCustomisation,
    OwnedSkins,
    Progress,
    LastPlayed,
    GhostTime
}
public enum BoolCell
{
    OnlineProgress,
    Desynchornization,
    VideoTutorialShown,
    FPSLimit
}
public enum ByteCell
{
    LeftDailyRewards,
    Camera,
    CarGhost,
    Control,
    Music,
    MeasureUnit,
    Blur,
    AppVersion,
    QualitySettings,
    ScreenResolution,
    BrakingAssistance
}
