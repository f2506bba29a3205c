/*
 * Holds the player's saved progress: total experience plus a best time and a medal byte for every
 * map type, map and section, and ghost times in a separate Storage cell. Load or CreateProfile
 * must run first, because every accessor reads the static record. The record is sent to the server
 * as text with a version number. Download decides whether to merge with the server copy, replace
 * the local one or only offer it. Synchronize merges by keeping the better time per section and
 * crediting medal experience that the server copy lacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Progress
{
    static Record record;
    static GhostTime ghostTime;

    /// <summary>
    /// Count of first-win bonuses still available today; AppController writes it to Storage on
    /// quit.
    /// </summary>
    public static byte leftDailyRewards;

    public static int Exp
    {
        get { return record.exp; }
        set { record.exp = value; }
    }

    /// <summary>
    /// Stored directly in Storage, so the flag survives restarts; it is cleared in Synchronize's
    /// success callback.
    /// </summary>
    public static bool Desynchronization
    {
        get => Storage.Get(BoolCell.Desynchornization);
        set => Storage.Set(BoolCell.Desynchornization, value);
    }

    public static Map[,,] Maps => record.maps;

    public static void AddDailyRewards(Action updateText)
    {
        leftDailyRewards = Engine.Account.dailyRewards;
        updateText();
    }

    public static void GetDailyReward()
    {
        if (leftDailyRewards > 0)
        {
            Award award = new Award();
            // The post-decrement passes the count before this win, so with three left the award
            // reads "First" and two remain.
            award.FirstFewWins(leftDailyRewards--);
        }
    }

    /// <summary>
    /// Refills at most once per calendar day: a date equal to today returns early, and otherwise
    /// today's date is stored as LastPlayed after the refill.
    /// </summary>
    public static void SetLeftDailyRewards(string date, Action updateText)
    {
        if (date == AppController.Date)
            return;

        AddDailyRewards(updateText);
        Storage.Set(StringCell.LastPlayed, AppController.Date);
    }

    public static void CreateProfile()
    {
        record = new Record();
        ghostTime = new GhostTime();

        // A new profile is saved at once, so the Progress cell holds a record that parses on the
        // next launch; GhostTime's constructor saves itself the same way.
        SaveRecord();
    }

    public static void Load()
    {
        LoadRecord(new Parser(Storage.Get(StringCell.Progress)));
        ghostTime = new GhostTime(new Parser(Storage.Get(StringCell.GhostTime)));
    }

    public static void LoadRecord(Parser parser) => record = new Record(parser);

    public static void LoadRecordFromServer(Parser parser)
    {
        // The first integer is the server's version. A record no newer than the stored one is
        // ignored: with stored 5, a server 5 does nothing and a server 6 replaces the record and
        // saves it.
        int version = parser.Int;

        if (version <= Storage.Get(IntCell.RecordVersion))
            return;

        Storage.Set(IntCell.RecordVersion, version);

        record = new Record(parser);
        SaveRecord();
    }

    public static void SaveGhostScore(int score)
    {
        GhostScore = score;
        ghostTime.Save();
    }

    public static void SaveRecord() => Storage.Set(StringCell.Progress, new DataWriter("\n").GetText(record));

    public static void Synchronize(Parser parser)
    {
        Record synchronizedRecord;
        int version = parser.Int;

        // A version of 0 uploads the local record unchanged and parses nothing more.
        if (version == 0)
        {
            synchronizedRecord = record;
        }
        else
        {
            Record serverRecord = new Record(parser);
            synchronizedRecord = Record.Synchronize(serverRecord, record);
            // The merge starts from the server's exp, so experience earned while unsynchronised is
            // added back here.
            synchronizedRecord.exp += Storage.Get(IntCell.UnsynchronizedExp);
        }

        Upload(version, new DataWriter("\n").GetText(synchronizedRecord),
            onSuccess: () =>
            {
                // Local state changes only after the server accepts the upload; on failure the
                // desynchronisation flag and the pending exp stay as they are.
                record = synchronizedRecord;
                SaveRecord();

                Desynchronization = false;
                Storage.Set(IntCell.UnsynchronizedExp, 0);
            },
            onFail: null
        );
    }

    public static void Upload(Action onSuccess, Action onFail)
    {
        // Sends the stored text and version exactly as saved, with no merge.
        Upload(Storage.Get(IntCell.RecordVersion), Storage.Get(StringCell.Progress), onSuccess, onFail);
    }

    static void Upload(int recordVersion, string progress, Action onSuccess, Action onFail)
    {
        ServerHelper.CreateConnection(new Common.Server.Web.Request
        {
            onComplete = response =>
            {
                // The server answers the record's new version.
                Storage.Set(IntCell.RecordVersion, response.Int);
                // onFail is passed through unchanged and may be null, as it is from Synchronize.
                onSuccess?.Invoke();
            },
            onFail = onFail
        }, "setRecord", ServerHelper.GetUserId(),
            new Common.Server.Web.WebServer.Argument(ServerHelper.User.record_version, recordVersion),
            new Common.Server.Web.WebServer.Argument(ServerHelper.User.record, progress));
    }

    /// <summary>
    /// Asks the server for the account's record. A desynchronised device synchronises with it when
    /// progress is online or the record is not newer than the stored version (none, or this
    /// device's last upload). Otherwise, once progress is online a newer one is taken; before that
    /// the menu offers a newer one in LoadSaveDialog.
    /// </summary>
    public static void Download()
    {
        ServerHelper.CreateConnection(new Common.Server.Web.Request
        {
            onComplete = response =>
            {
                // Example: a desynchronised device that is offline, with stored version 4 and
                // server version 7, is not merged; it falls through to the load dialog.
                bool online = Storage.Get(BoolCell.OnlineProgress), newer = response.Int > Storage.Get(IntCell.RecordVersion);
                if (Desynchronization && (online || !newer))
                    Synchronize(response.Parser);
                else if (online)
                    LoadRecordFromServer(response.Parser);
                else if (newer)
                    UnityEngine.Object.FindObjectOfType<MainMenu.MainMenu>()?.ShowLoadSaveDialog(response.Parser);
            }
        }, "getRecord", ServerHelper.GetUserId());
    }

    /// <summary>
    /// Collects everything that reaching level unlocks and level - 1 did not, and returns whether
    /// there is anything. Only the first Engine.carsAmount cars are checked, and within each only
    /// the first unlockableSkins skins.
    /// </summary>
    public static bool GetRewards(int level, out List<LevelReward> rewards)
    {
        rewards = new List<LevelReward>();
        int prevLevel = level - 1;
        CarInfo[] cars = Library.stock.cars;

        for (int carId = 0; carId < Engine.carsAmount; carId++)
        {
            CarInfo carInfo = cars[carId];
            int skinCount = Math.Min(carInfo.skins.Length, Engine.Progress.unlockableSkins);

            for (int skinId = 0; skinId < skinCount; skinId++)
            {
                Skin skin = carInfo.skins[skinId];
                int colorVariantCount = skin.colorVariants.Length;

                // Variant 0 is skipped. The scan stops at the first variant still locked at this
                // level, so a later variant is not reported while an earlier one is locked.
                for (int colorVariantId = 1; colorVariantId < colorVariantCount; colorVariantId++)
                {
                    if (!skin.IsColorVariantUnlocked(level, colorVariantId))
                        break;

                    if (!skin.IsColorVariantUnlocked(prevLevel, colorVariantId))
                        rewards.Add(new LevelReward(carInfo.name, skin.colorVariants[colorVariantId].name));
                }

                // A skin is reported once, on the level where it first unlocks.
                if (skin.IsSkinUnlocked(level) && !skin.IsSkinUnlocked(prevLevel))
                    rewards.Add(new LevelReward(carInfo.name));
            }
        }

        return rewards.Count > 0;
    }

    public static bool IsNextMapUnlocked()
    {
        // Any section but the last leads to the next section of the same map; after the last one,
        // the next map's unlock rule applies.
        return Info.mapSection + 1 < Engine.Map.sectionAmount ? true : IsMapUnlocked(Info.mapType, Info.map + 1);
    }

    public static bool IsMapUnlocked(int mapType, int mapId)
    {
        // Map 0 is always open; any other map opens when the map before it or the one three before
        // it is completed, for example map 5 after map 4 or map 2.
        return mapId == 0 || IsMapCompleted(mapType, mapId - 1) || IsMapCompleted(mapType, mapId - 3);
    }

    static bool IsMapCompleted(int mapType, int mapId)
    {
        // Reached when IsMapUnlocked asks about mapId - 3 for maps 0 to 2.
        if (mapId < 0)
            return false;

        // Starting from 1, the AND keeps only bit 0, so the result is 1 exactly when every section
        // has bronze; for example, bytes 3, 1 and 7 give 1.
        int result = 1;

        for (int section = 0; section < 3; section++)
        {
            Map map = Maps[mapType, mapId, section];
            result &= map.medal.RawContent;
        }

        return result == 1;
    }

    /// <summary>
    /// Skins above unlockableSkins are sold in the store, and AppController lists them as products.
    /// </summary>
    public static bool IsSkinBuyable(int skinId) => skinId > Engine.Progress.unlockableSkins;

    public static bool HaveGhostScore => GhostScore > 0;

    /// <summary>
    /// Reads and writes the entry for the map currently selected in Info; only SaveGhostScore uses
    /// the setter, and it then saves the whole table.
    /// </summary>
    public static int GhostScore
    {
        get => ghostTime.value[Info.mapType, Info.map, Info.mapSection];
        private set => ghostTime.value[Info.mapType, Info.map, Info.mapSection] = value;
    }

    public class GhostTime : IWritableData
    {
        public int[,,] value;

        /// <summary>
        /// A new table is all zeros and is saved at once, so HaveGhostScore stays false until a
        /// score is recorded.
        /// </summary>
        public GhostTime()
        {
            value = new int[Engine.Map.typeAmount, Engine.Map.amount, Engine.Map.sectionAmount];
            Save();
        }

        public GhostTime(Parser parser)
        {
            value = new int[Engine.Map.typeAmount, Engine.Map.amount, Engine.Map.sectionAmount];

            // The text order is map id first, then type, then section, which differs from the
            // array's index order; ToText uses the same order, and changing one without the other
            // mixes up stored times.
            for (int mapId = 0; mapId < Engine.Map.amount; mapId++)
                for (int mapType = 0; mapType < Engine.Map.typeAmount; mapType++)
                    for (int mapSection = 0; mapSection < Engine.Map.sectionAmount; mapSection++)
                        value[mapType, mapId, mapSection] = parser.Int;
        }

        public void ToText(DataWriter writer)
        {
            for (int mapId = 0; mapId < Engine.Map.amount; mapId++)
                for (int mapType = 0; mapType < Engine.Map.typeAmount; mapType++)
                    for (int mapSection = 0; mapSection < Engine.Map.sectionAmount; mapSection++)
                        writer.Write(value[mapType, mapId, mapSection]);
        }

        public void Save() => Storage.Set(StringCell.GhostTime, new DataWriter("\n").GetText(this));
    }

    public class Record : IWritableData
    {
        public int exp;
        public Map[,,] maps;

        public Record()
        {
            maps = new Map[Engine.Map.typeAmount, Engine.Map.amount, Engine.Map.sectionAmount];

            for (int mapId = 0; mapId < Engine.Map.amount; mapId++)
                for (int mapType = 0; mapType < Engine.Map.typeAmount; mapType++)
                    for (int mapSection = 0; mapSection < Engine.Map.sectionAmount; mapSection++)
                        maps[mapType, mapId, mapSection] = new Map();
        }

        /// <summary>
        /// Layout: exp first, then a time and a medal letter for each map id, type and section, as
        /// ToText writes them.
        /// </summary>
        public Record(Parser parser)
        {
            exp = parser.Int;
            maps = new Map[Engine.Map.typeAmount, Engine.Map.amount, Engine.Map.sectionAmount];

            for (int mapId = 0; mapId < Engine.Map.amount; mapId++)
                for (int mapType = 0; mapType < Engine.Map.typeAmount; mapType++)
                    for (int mapSection = 0; mapSection < Engine.Map.sectionAmount; mapSection++)
                        maps[mapType, mapId, mapSection] = new Map(parser);
        }

        /// <summary>
        /// Builds a new record whose exp starts at the server value, and takes each section from
        /// whichever side the IsBetter check picks.
        /// </summary>
        public static Record Synchronize(Record server, Record local)
        {
            Record record = new Record();
            record.exp = server.exp;

            for (int mapType = 0; mapType < Engine.Map.typeAmount; mapType++)
            {
                for (int mapId = 0; mapId < Engine.Map.amount; mapId++)
                {
                    for (int mapSection = 0; mapSection < Engine.Map.sectionAmount; mapSection++)
                    {
                        Map serverRecord = server.maps[mapType, mapId, mapSection];
                        Map localRecord = local.maps[mapType, mapId, mapSection];

                        // When the server entry is kept, medals that only the local copy has are
                        // dropped and add no exp.
                        if (serverRecord.IsBetter(localRecord))
                        {
                            record.maps[mapType, mapId, mapSection] = serverRecord;
                            continue;
                        }

                        int[] localMedals = localRecord.medal.ToArray();
                        int[] serverMedals = serverRecord.medal.ToArray();

                        for (int medalId = 0; medalId < Engine.medalsAmount; medalId++)
                        {
                            // A medal held locally but not on the server adds its medalsExp value,
                            // multiplied on the last section; a local gold missing on the server's
                            // last section adds 700 × fullMapExpMultilier.
                            if (localMedals[medalId] > serverMedals[medalId])
                            {
                                int exp = Award.medalsExp[medalId];

                                if (mapSection + 1 == Engine.Map.sectionAmount)
                                    exp *= Engine.Account.fullMapExpMultilier;

                                record.exp += exp;
                            }
                        }

                        // Reached when the local entry is played and the server's entry is
                        // unplayed or slower.
                        record.maps[mapType, mapId, mapSection] = localRecord;
                    }
                }
            }

            return record;
        }

        public void ToText(DataWriter writer)
        {
            writer.Write(exp);

            for (int mapId = 0; mapId < Engine.Map.amount; mapId++)
                for (int mapType = 0; mapType < Engine.Map.typeAmount; mapType++)
                    for (int mapSection = 0; mapSection < Engine.Map.sectionAmount; mapSection++)
                        maps[mapType, mapId, mapSection].ToText(writer);
        }
    }

    public class Map
    {
        int record;
        public Medal medal;

        /// <summary>
        /// A record of 0 means the section has never been finished.
        /// </summary>
        public bool IsPlayed => record > 0;
        public string RecordAsString => Timer.ConvertScoreToMinutes(record);

        public int Record
        {
            get => record;
            set => record = value;
        }

        public Map()
        {
            medal = new Medal();
        }

        public Map(Parser parser)
        {
            record = parser.Int;
            medal = new Medal(parser);
        }

        public bool IsBetter(Map other)
        {
            // Lower times are better. The result is true when the other entry is unplayed, or when
            // both are played and this time is not higher; ties go to this side, and an unplayed
            // entry counts as better than another unplayed one.
            return !other.IsPlayed || (IsPlayed && !(record > other.record));
        }

        public void ToText(DataWriter writer)
        {
            writer.Write(record);
            medal.ToText(writer);
        }
    }

    public class Medal
    {
        byte content;

        /// <summary>
        /// Bits 0-3 hold bronze, silver, gold and platinum, each read as 0 or 1.
        /// </summary>
        public int Platinum
        {
            get => content.GetBit(3);
            set => content = content.SetBit(3, value);
        }

        public int Gold
        {
            get => content.GetBit(2);
            set => content = content.SetBit(2, value);
        }

        public int Silver
        {
            get => content.GetBit(1);
            set => content = content.SetBit(1, value);
        }

        public int Bronze
        {
            get => content.GetBit(0);
            set => content = content.SetBit(0, value);
        }

        public byte RawContent => content;

        public Medal()
        {

        }

        public Medal(Parser parser)
        {
            // The four medal bits are stored as one letter offset from 'A': no medals gives 'A',
            // and bronze plus silver (3) gives 'D'.
            content = (byte)(parser.Char - 'A');
        }

        public int[] ToArray() => new int[] { Bronze, Silver, Gold, Platinum };
        /// <summary>
        /// Number of medals held, from 0 to 4.
        /// </summary>
        public int ToInt() => Platinum + Gold + Silver + Bronze;

        public void ToText(DataWriter writer)
        {
            writer.Write((char)(content + 'A'));
        }
    }
}
