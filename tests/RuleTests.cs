/*
 * Checks the game's rules directly in the test process: text parsing, stored settings and
 * profiles, progress merging, rewards, windows, levels, helpers, purchases, touch input, braking
 * and server command text. Each test uses its own empty storage folder and a reset loop, so state
 * written by one test does not carry into the next. Reloads are simulated by resetting the loop
 * partway through a test and reading the values back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules that the jobs rest on, called in the test's own process.</summary>
public class RuleTests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so this setup runs before each test.
    /// </summary>
    public RuleTests()
    {
        // Persistent data goes to a fresh temporary folder, so stored cells and PlayerPrefs always
        // start empty.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("prefs").FullName);
        PlayerLoop.Reset();
    }

    [Fact]
    public void ParserReadsHighscoreRowsAndSignInAnswers()
    {
        // The input has three non-empty lines followed by three empty ones. The asserts show that
        // both Paragraph and GetTheRestOfLine return an empty string for an empty line.
        var parser = new Parser("1\n54000\nAnn Lee\n\n\n\n");
        Assert.Equal(new[] { "1", "54000", "Ann Lee", "", "", "" },
            new[] { parser.Paragraph, parser.Paragraph, parser.GetTheRestOfLine(), parser.Paragraph, parser.Paragraph, parser.GetTheRestOfLine() });
        // All six lines have been read, so the parser is now at the end.
        Assert.True(parser.IsEnd);

        // The sign-in answer is a nick line followed by an id line. "42" is parsed into the local
        // account id.
        var signIn = new Common.Account.SignInResponseData(new Common.Server.Web.Response("Ann Lee\n42"));
        Assert.Equal("Ann Lee", signIn.nick);
        Assert.Equal(42, signIn.localAccount.id);
    }

    [Fact]
    public void StoredCellsFallBackAndSurviveAReload()
    {
        // Nothing has been stored yet, so each Get returns the fallback it was given.
        Assert.Equal(Preference.CarGhost.Silver, Storage.Get(ByteCell.CarGhost, Preference.CarGhost.Silver));
        Assert.Equal(2, Storage.Get(ByteCell.QualitySettings, 2));
        var skins = new PurchasedSkins();
        Assert.False(skins.unlockAll);

        Storage.Set(ByteCell.CarGhost, Preference.CarGhost.Disabled);
        Storage.Set(ByteCell.QualitySettings, 0);
        Storage.Set(BoolCell.FPSLimit, true);
        Storage.Increment(IntCell.RunId);
        skins.UnlockAll();
        // Resetting the loop here acts as a reload. The asserts that follow read the values back
        // from persistent storage rather than from memory.
        PlayerLoop.Reset();

        Assert.Equal(Preference.CarGhost.Disabled, Storage.Get(ByteCell.CarGhost, Preference.CarGhost.Silver));
        Assert.Equal(0, Storage.Get(ByteCell.QualitySettings, 2));
        Assert.True(Storage.Get(BoolCell.FPSLimit));
        // Increment on an empty cell starts from zero, so one call gives 1.
        Assert.Equal(1, Storage.Get(IntCell.RunId));
        Assert.True(new PurchasedSkins().unlockAll);
    }

    [Fact]
    public void PreferencesReadBackWhatTheyWrote()
    {
        // A new profile starts with color 0 for every car.
        Preference.CreateProfile();
        Assert.Equal(0, Preference.GetCarColor("Coupe"));
        Preference.SetCarColor("Coupe", 2);
        Preference.SetCarSkin("Coupe", 3);
        Preference.SetCarColor("Coupe", 1);
        Preference.Save(Preference.BrakingAssistance.Enabled);
        Preference.SaveCarCustomisation();
        // Only the last color set counts. The stored value 769 equals 3 * 256 + 1, so skin 3 sits
        // above the low byte and color 1 is in the low byte.
        Assert.Equal("Coupe 769\n", Storage.Get(StringCell.CarCustomisation));

        Preference.brakingAssistance = Preference.BrakingAssistance.Disabled;
        // Load overwrites the in-memory Disabled value with the Enabled value saved above. Rally
        // was never set, so it reads skin 0.
        Preference.Load();
        Assert.Equal(1, Preference.GetCarColor("Coupe"));
        Assert.Equal(3, Preference.GetCarSkin("Coupe"));
        Assert.Equal(0, Preference.GetCarSkin("Rally"));
        Assert.Equal(Preference.BrakingAssistance.Enabled, Preference.brakingAssistance);
    }

    [Fact]
    public void ProgressRecordsMedalsAsLettersAndMergesWithTheServer()
    {
        var local = new Progress.Record();
        local.maps[0, 0, 3].Record = 50000;
        local.maps[0, 0, 3].medal.Bronze = 1;
        local.maps[0, 0, 3].medal.Silver = 1;
        local.maps[0, 1, 0].Record = 30000;
        // Sections with no run are written as 0 followed by A. The bronze and silver section
        // [0,0,3] is written as 50000 followed by D.
        string text = new DataWriter("\n").GetText(local);
        Assert.StartsWith("0\n0\nA\n0\nA\n0\nA\n50000\nD\n", text);

        // The server copy is built from the same text, with a slower 55000 and letter B on [0,0,3]
        // and a faster 25000 on [0,1,0].
        var server = new Progress.Record(new Parser(text.Replace("50000\nD", "55000\nB").Replace("30000", "25000")));
        server.exp = 100;
        var merged = Progress.Record.Synchronize(server, local);

        // The faster run wins; a silver missing on the server is paid four times on the last section.
        Assert.Equal(50000, merged.maps[0, 0, 3].Record);
        Assert.Equal(25000, merged.maps[0, 1, 0].Record);
        // The merged exp is the server's 100 plus a 500 silver bonus counted four times, which
        // gives 2100.
        Assert.Equal(100 + 500 * 4, merged.exp);
    }

    [Fact]
    public void DailyRewardsRefillOnceADay()
    {
        Progress.CreateProfile();
        int updates = 0;
        // Setting 1 first shows that a new day refills the count to 3 whatever was left.
        Progress.leftDailyRewards = 1;
        Progress.SetLeftDailyRewards("2000-01-01", () => updates++);
        Assert.Equal(3, Progress.leftDailyRewards);
        // This passes the date just stored, so nothing is refilled and the callback is not called
        // again. The update count stays at 1.
        Progress.SetLeftDailyRewards(Storage.Get(StringCell.LastPlayed), () => updates++);
        Assert.Equal(1, updates);
        Assert.Equal(AppController.Date, Storage.Get(StringCell.LastPlayed));
    }

    [Fact]
    public void BlockerStaysBehindEachOpenPopup()
    {
        // The object is kept inactive while the blocker component is added and its gameObject and
        // transform are assigned, and is activated only afterwards.
        var blockerObject = new GameObject("Blocker");
        blockerObject.SetActive(false);
        var blocker = blockerObject.AddComponent<BlockerWindow>();
        (blocker.gameObject, blocker.transform) = (blockerObject, blockerObject.transform);
        blockerObject.SetActive(true);
        var windows = new WindowsController(null, new GameObject("Canvas").transform, BlockerController.main);
        Common.Account.LoadingWindow Popup() => windows.Open(new GameObject("Loading").AddComponent<Common.Account.LoadingWindow>());

        // The first and third popups are closed at once. Only the second, first, is still open
        // under the blocker.
        Popup().Quit();
        var first = Popup();
        Popup().Quit();
        Assert.True(blockerObject.activeSelf);
        // A click on the blocker closes the popup left under it.
        blocker.Return();
        // Return closes that remaining popup, and with no popup left open the blocker deactivates.
        Assert.False(first.IsOpen);
        Assert.False(blockerObject.activeSelf);
    }

    [Fact]
    public void ExperienceLevelsUpPastEachThreshold()
    {
        // 2079 is one short of the level 1 threshold of 2080. Adding 2 gives 2081, which reaches
        // level 2 with 1 left over, and Add returns true.
        var exp = new Exp(2079);
        Assert.Equal(1, exp.level);
        Assert.True(exp.Add(2));
        Assert.Equal((2, 1), (exp.level, exp.value));
        // The sum of the first three thresholds, 2080 + 2163 + 2249, lands exactly on level 4.
        Assert.Equal(4, new Exp(2080 + 2163 + 2249).level);
    }

    [Fact]
    public void SmallHelpersKeepTheirRules()
    {
        // The low 8 bits 0xAA are replaced by 0xFF, and the upper bits 0x300 are kept.
        Assert.Equal(0x3FF, IntUtils.SetFixedLengthBitValue(0x3AA, 0xFF, 8, 0));
        // Reads 8 bits starting at bit 8 of 0x0302, which is 0x03.
        Assert.Equal(3, IntUtils.GetBit(0x0302, 8, 8));
        // Stepping back from index 0 wraps to the last index, 6. Stepping forward from the last
        // index wraps to 0.
        Assert.Equal(6, new[] { 1, 2, 3, 4, 5, 6, 7 }.AdjustId(0, -1));
        Assert.Equal(0, new[] { 1, 2, 3 }.AdjustId(2, 1));
        Assert.Equal("Connection Timeout", "ConnectionTimeout".AddSpaceBetweenCapitalLetters());
        // This is the standard MD5 digest of "abc", as lowercase hex.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", OtherUtils.Md5Sum("abc"));
    }

    [Fact]
    public void PaidPurchasesAreKeptAndRemoveAds()
    {
        var controller = new ShopController();
        AppShop.Initialize(new[] { "unlockallskins", "coupegold" });
        AppShop.Purchase(controller, "coupegold");
        // Payments are refused by default, so the failure reason reaches the controller and
        // nothing is completed.
        Assert.Equal("Purchase failed. Reason: Payment Declined", controller.failure);

        UnityPurchasing.paymentsAccepted = true;
        try
        {
            AppShop.Purchase(controller, "coupegold");
            AppShop.Purchase(controller, "unlockallskins");
        }
        finally
        {
            // The flag is static, so it is restored even if a purchase throws, which keeps it from
            // leaking into later tests.
            UnityPurchasing.paymentsAccepted = false;
        }
        Assert.Equal(new[] { "coupegold", "unlockallskins" }, controller.completed);
        var skin = ScriptableObject.CreateInstance<Skin>();
        skin.name = "CoupeGold";
        // The product id coupegold marks the skin named CoupeGold as purchased, even though the
        // case differs.
        Assert.True(new PurchasedSkins().IsPurchased(skin));
        Assert.True(new PurchasedSkins().unlockAll);
        // A completed paid purchase also sets the adsRemoved preference.
        Assert.Equal(1, PlayerPrefs.GetInt("adsRemoved"));
    }

    class ShopController : IAppShopController
    {
        public readonly List<string> completed = new List<string>();
        public string failure;
        public void OnCompletePurchase(Product product) => completed.Add(product.definition.id);
        public void OnFailPurchase(Product product, string failureReason) => failure = failureReason;
    }

    [Fact]
    public void LevelRewardsNameWhatALevelUnlocks()
    {
        var stock = new GameObject("Stock").AddComponent<Stock>();
        // Each car i has two skins. Skin s unlocks at level s * (5 + i), and its colors unlock at
        // levels 0, i + 1 and 20.
        stock.cars = Enumerable.Range(0, 7).Select(i =>
        {
            var car = ScriptableObject.CreateInstance<CarInfo>();
            car.name = "Car" + i;
            car.skins = Enumerable.Range(0, 2).Select(s => new Skin
            {
                colorVariants = new[] { new ColorPack(), new ColorPack(), new ColorPack() },
                requirementLevel = new Skin.RequirementLevel(3) { skin = (byte)(s * (5 + i)), colorVariants = new byte[] { 0, (byte)(i + 1), 20 } }
            }).ToArray();
            return car;
        }).ToArray();

        // At level 5, skin 1 of Car0 unlocks (5 + 0). Color 1 unlocks on both skins of Car4 (4 +
        // 1), so there are two color messages.
        Assert.True(Progress.GetRewards(5, out var rewards));
        Assert.Equal(new[] { "New skin for Car0 has been unlocked!", "New color for Car4 has been unlocked!", "New color for Car4 has been unlocked!" },
            rewards.Select(r => r.text));
        // No requirement equals exactly 21, so there are no rewards and the result is false.
        Assert.False(Progress.GetRewards(21, out _));
    }

    [Fact]
    public void TouchPointersFollowTheirTouches()
    {
        var points = new List<(TouchPhase, Vector2)>();
        // The recorder turns each pointer it receives into a phase and delta pair.
        var controller = new TouchController(new Recorder(p => points.Add((((TouchPointer)p).IsDown ? TouchPhase.Began : p.IsUp ? TouchPhase.Ended : TouchPhase.Moved, p.Delta))));
        foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended })
        {
            Input.touches.Clear();
            Input.touches.Add(new Touch { phase = phase, position = new Vector2(10, 10), deltaPosition = new Vector2(phase == TouchPhase.Moved ? 5 : 0, 0) });
            controller.Update();
        }
        Input.touches.Clear();
        // An update with no touches releases the pointer. After that, MainPointer has no element
        // to return and throws.
        controller.Update();

        // The delta is reported only on the Moved step. Began and Ended report zero.
        Assert.Equal(new[] { (TouchPhase.Began, Vector2.zero), (TouchPhase.Moved, new Vector2(5, 0)), (TouchPhase.Ended, Vector2.zero) }, points);
        Assert.Throws<ArgumentOutOfRangeException>(() => controller.MainPointer);
    }

    class Recorder : IInputController
    {
        readonly Action<Pointer> point;
        public Recorder(Action<Pointer> point) => this.point = point;
        public void Point(Pointer pointer) => point(pointer);
    }

    [Fact]
    public void IntervalBrakingTogglesTheBrakeWhileTurning()
    {
        var car = new GameObject("Car").AddComponent<Car>();
        // The speed field is private, so reflection sets it to 50 to make the car count as moving.
        typeof(Car).GetField("speed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(car, 50f);
        var braking = new Car.IntervalBraking(car);
        car.PressBrake(true);
        car.RotateWheel(1);

        var brakes = Enumerable.Range(0, 12).Select(_ => { braking.Assist(); return car.brake; }).ToArray();
        // While the brake is held and the wheel is turned, the brake value stays at 300 for six
        // calls and then drops to 0 for six calls.
        Assert.Equal(new[] { 300, 300, 300, 300, 300, 300, 0, 0, 0, 0, 0, 0 }, brakes);
        car.PressBrake(false);
        braking.Assist();
        // After the brake is released, one Assist call leaves the brake at 300.
        Assert.Equal(300, car.brake);
    }

    [Fact]
    public void ArrayHelpersReturnNewArrays()
    {
        var items = new[] { 1, 2, 3, 2 };
        // Every occurrence of 2 is removed. The source array is left unchanged, as the assert on
        // items below confirms.
        Assert.Equal(new[] { 1, 3 }, items.RemoveRange(new[] { 2, 2 }));
        Assert.Equal(new[] { 2, 3 }, items.GetSubArray(1, 2));
        Assert.Equal(new[] { 1, 2, 3, 2, 5 }, items.Add(5));
        Assert.Equal(new[] { 1, 2, 3, 2 }, items);
        // The values are rounded half to even, so 2.5 becomes 2 and 3.5 becomes 4.
        Assert.Equal(new[] { 2, 4 }, ArrayUtils.FloatToInt(new[] { 2.5f, 3.5f }));
        var sums = new int[2];
        // The sum covers only the length of the target array, so the third value, 9, is ignored.
        ArrayUtils.SumValues(sums, new[] { 1, 2, 9 });
        Assert.Equal(new[] { 1, 2 }, sums);
    }

    [Fact]
    public void CommandBuilderNumbersItsQueries()
    {
        var builder = new Common.Server.Web.CommandBuilder();
        builder.If("SELECT 1");
        builder.ReturnFalse();
        builder.Else();
        // Add returns the new query's number. The If query holds number 0, so this one gets 1.
        Assert.Equal(1, builder.Add("SELECT 2"));
        builder.Quit();
        // Only the two queries appear in the text, one per line. Carriage returns are removed so
        // the check does not depend on the platform's line endings.
        Assert.Equal("SELECT 1\nSELECT 2\n", builder.ToString().Replace("\r", ""));
    }
}
