/// <summary>
/// Maps a bool to 1 or 0, or to the sign +1 or -1.
/// </summary>
public static class BoolUtils {
    public static int ToInt(this bool value) {
		return value ? 1 : 0;
    }

	public static int ToSign(this bool value) {
		return (value ? 1 : 0) * 2 - 1;
    }
}
