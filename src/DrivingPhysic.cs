///	<summary>
///	Identifiers of driving physics.
///	</summary>
public enum DrivingPhysic
{
    /// <summary>
    /// Identifiers of driving physics models a car can use.
    /// </summary>
    Standard,
    Truck,
    Undriftable,
    Porszak
}
