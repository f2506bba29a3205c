///	<summary>
///	Identifiers of car's drivetrain systems.
///	</summary>
public enum Drivetrain
{
    /// <summary>
    /// The leading underscore on _4WD keeps a legal identifier; the garage strips it for display.
    /// </summary>
    FF, FR, MR, RR, _4WD
}
