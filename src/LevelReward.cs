/// <summary>
/// Holds the message for a color or skin that a level-up unlocks; Progress.GetRewards creates one
/// for each newly unlocked item.
/// </summary>
public sealed class LevelReward
{
    public readonly string text;

    public LevelReward(string carName, string colorName)
    {
        text = $"New color for {carName} has been unlocked!";
    }

    public LevelReward(string carName)
    {
        text = $"New skin for {carName} has been unlocked!";
    }
}
