/// <summary>
/// Scene identifiers, with Editor set to -1 so Menu and Game take 0 and 1, followed by static
/// references to shared core objects.
/// </summary>
public enum SceneName
{
    Editor = -1,
    Menu,
    Game
}

public static class Library
{
    public static Car car;
    internal static Controller controller;
    public static UI.UI ui;
    internal static Stock stock;
    public static SoundController sound;
}
