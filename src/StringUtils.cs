using System.Text.RegularExpressions;

public static class StringUtils
{
    /// <summary>
    /// "ConnectionTimeout" gives "Connection Timeout".
    /// </summary>
    public static string AddSpaceBetweenCapitalLetters(this string text) => Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])", " ");
}
