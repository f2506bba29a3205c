/*
 * End-of-run window: Awake reads the timer's score, grants medals not yet earned, picks the medal
 * sprite to show, updates the record and time text, then saves the ghost and awards. SaveRecord
 * adds every award to experience and, for signed-in players, uploads progress or banks the unsent
 * experience locally.
 */
using UnityEngine;
using UnityEngine.UI;

public class Summary : Window
{
    [Header("Medals")]
    public Sprite[] medals;
    public Image medalImage;
    [Header("Other")]
    public Text recordText;
    public Text timeText;
    public AudioClip newHighscoreAudio;

    private Exp exp;
    private int score;
    private int cutScore;

    public void Awake()
    {
        score = Library.controller.timer.GetScore();
        cutScore = CutScore(score);
        exp = Exp.Get();

        Progress.Map map = Info.Map;
        MapInfo.Section section = Info.Section;
        AddPrimaryMedals();

        // Each medal is granted only once: its flag must be 0 and the cut score must not exceed
        // that medal's time.
        if (ReceiveMedal(map.medal.Bronze, section.times[0]))
        {
            map.medal.Bronze = 1;
            new Award().BronzeMedal();
        }
        if (ReceiveMedal(map.medal.Silver, section.times[1]))
        {
            map.medal.Silver = 1;
            new Award().SilverMedal();
        }
        if (ReceiveMedal(map.medal.Gold, section.times[2]))
        {
            map.medal.Gold = 1;
            new Award().GoldMedal();
        }
        if (ReceiveMedal(map.medal.Platinum, section.times[3]))
        {
            map.medal.Platinum = 1;
            new Award().PlatinumMedal();
        }

        int medalId = 0;
        // Counts thresholds met in order and stops at the first one missed, so index 0 means none
        // and the sprite array needs medalsAmount + 1 entries.
        while (medalId < Engine.medalsAmount && cutScore <= CutScore(section.times[medalId]))
            medalId++;

        medalImage.sprite = medals[medalId];

        // A lower score is a faster run, so a smaller score replaces the record.
        if (!map.IsPlayed || score < map.Record)
        {
            recordText.text = "New record!";
            map.Record = score;
            Library.sound.Play(newHighscoreAudio);
            
        }
        else recordText.text = map.RecordAsString;

        timeText.text = Library.controller.timer.GetTimeInMinutes().ToString();
        Save();
    }

    /// <summary>
    /// Scales the score down by hiddenDecimals so medal checks compare at that coarser resolution.
    /// </summary>
    int CutScore(int score) => Mathf.RoundToInt(score / Engine.Time.hiddenDecimals);

    bool ReceiveMedal(int value, int requirement) => value == 0 && !(cutScore > CutScore(requirement));

    void Save()
    {
        // The ghost is replaced only when none is stored or this run beats it.
        if (!Progress.HaveGhostScore || Progress.GhostScore > score)
        {
            Library.controller.ghost.Save();
            Progress.SaveGhostScore(score);
        }

        SaveRecord();
    }

    public void End() => Library.controller.EndSummary(exp);

    public static void AddPrimaryMedals()
    {
        new Award().RouteCompleted();
        Progress.GetDailyReward();
    }

    public static void SaveRecord()
    {
        // Only non-medal awards are counted here, while all awards go into Progress.Exp.
        int exp = 0;

        foreach (Award award in Info.awards)
        {
            Progress.Exp += award.value;
            if (!award.medal) exp += award.value;
        }

        Progress.SaveRecord();
    
        if (!VoxelAccount.isSignedIn) return;
        // Once desynchronized, no upload is tried and the experience keeps adding up in storage.
        if (Progress.Desynchronization)
        {
            SaveLocal();
            return;
        }
        // If the upload fails, SaveLocal marks progress desynchronized and stores this run's
        // experience.
        Progress.Upload(null, SaveLocal);
        
        void SaveLocal()
        {
            Progress.Desynchronization = true;
            Storage.Set(IntCell.UnsynchronizedExp, Storage.Get(IntCell.UnsynchronizedExp) + exp);
        }
    }
}
