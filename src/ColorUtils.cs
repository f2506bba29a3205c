/*
 * SetAlfa returns a changed copy, since Color is a struct and the caller's value is untouched.
 */
using UnityEngine;

public static class ColorUtils {
    public static Color SetAlfa(this Color color, float value) {
        color.a = value;
        return color;
    }

    #region Hexadecimals

    private static int ToInt(this Color32 color) {
        // Packs red, green and blue into one int as 0xRRGGBB, dropping alpha.
        return color.r << 16 | color.g << 8 | color.b;
    }

    #endregion
}
