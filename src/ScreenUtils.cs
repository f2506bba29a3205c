using UnityEngine;

public static class ScreenUtils
{
    /// <summary>
    /// The screen's ratio over 16:9; under 1 the screen is narrower.
    /// </summary>
    public static float RatioAs16x9 => (float)Screen.width / Screen.height / (16f / 9);
}
