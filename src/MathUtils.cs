/*
 * Small helpers for integers, signs and rounding.
 */
using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Euclid's algorithm: GCD(12, 18) steps to GCD(18, 12), then GCD(12, 6), then GCD(6, 0),
    /// giving 6.
    /// </summary>
    public static int GCD(int a, int b) => b == 0 ? a : GCD(b, a % b);

    public static int Min(int a, int b) => a < b ? a : b;

    /// <summary>
    /// -1, 0 or 1.
    /// </summary>
    public static int ToSign(this float value) => value > 0 ? 1 : value < 0 ? -1 : 0;

    public static Vector2Int ToVector2Int(this Vector2 value) => new Vector2Int(Mathf.RoundToInt(value.x), Mathf.RoundToInt(value.y));
}
