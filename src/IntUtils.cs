public static class IntUtils
{
    public static bool ToBool(this int value) => value != 0;

    public static int GetBit(this byte value, int pos) => (value >> pos) & 1;

    public static byte SetBit(this byte value, int pos, int bit) => (byte)(bit != 0 ? value | (1 << pos) : value & ~(1 << pos));

    /// <summary>
    /// The number held in length bits from pos, e.g. GetBit(0x0302, 8, 8) gives 3.
    /// </summary>
    public static int GetBit(this int value, int pos, int length) => (value >> pos) & ((1 << length) - 1);

    /// <summary>
    /// Replaces the length bits from pos with value and keeps the other bits.
    /// </summary>
    public static int SetFixedLengthBitValue(int number, int value, int length, int pos)
    {
        int mask = ((1 << length) - 1) << pos;
        return (number & ~mask) | ((value << pos) & mask);
    }
}
