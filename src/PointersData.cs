/// <summary>
/// Holds a read-only pointer array alongside a separate pointer count.
/// </summary>
public class PointersData {
    public readonly Pointer[] pointers;
    public readonly int pointersAmount;
}
