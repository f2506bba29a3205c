/*
 * Builds one race award entry: every setter stores an experience value and a text and appends the
 * award to Info.awards. Values that go through Set are multiplied by fullMapExpMultilier on a
 * map's last section, FirstFewWins skips that bonus, and medal awards are also flagged.
 */
using UnityEngine;

public sealed class Award
{
    /// <summary>
    /// Experience per medal in Bronze, Silver, Gold, Platinum order, matching Medal.ToArray;
    /// Progress.Record.Synchronize uses the same table.
    /// </summary>
    public readonly static int[] medalsExp = { 250, 500, 700, 800 };

    public int value;
    public string text;
    public bool medal;

    void Add(string text)
    {
        Info.awards.Add(this);
        this.text = text;
    }

    void Set(int value, string text)
    {
        this.value = value * (Info.IsLastSection ? Engine.Account.fullMapExpMultilier : 1);
        Add(text);
    }

    void SetMedal(int value, string text)
    {
        Set(value, text);
        medal = true;
    }

    void SetWithoutBonus(int value, string text)
    {
        this.value = value;
        Add(text);
    }

    public void RouteCompleted()
    {
        Set(200, "Completed");
    }

    public void FirstFewWins(int leftRewards)
    {
        // leftRewards is the count before the decrement: 3 gives "First", 2 gives "Second", and 1
        // or any other value gives "Third".
        string place = (3 - leftRewards) switch
        {
            0 => "First",
            1 => "Second",
            _ => "Third",
        };

        SetWithoutBonus(250, place + " win");
    }

    public void BronzeMedal() => SetMedal(medalsExp[0], "Bronze medal");
    public void SilverMedal() => SetMedal(medalsExp[1], "Silver medal");
    public void GoldMedal() => SetMedal(medalsExp[2], "Gold medal");
    public void PlatinumMedal() => SetMedal(medalsExp[3], "Platinum medal");
}
