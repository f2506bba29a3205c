/*
 * Drives the example end to end: each test feeds scripts to Player and checks either the "> show"
 * dumps in the output or the PlayerPrefs.json left in the data folder. xUnit builds a new instance
 * for each test, so each test starts with a fresh Player. Within one test, successive Run calls
 * share that profile, while new Player(player.url) acts as a second device on the same shared
 * server. Splitting output on "> show" makes index n the dump of the n-th show, and index 0 the
 * text before the first one.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Each job of the game, driven through the example as a player would.</summary>
[Collection("server")]
public class JobTests
{
    readonly Player player;

    public JobTests(GameServer server) => player = new Player(server);

    /// <summary>
    /// Eight hex characters of a new GUID keep sign-ups on the shared server from reusing an
    /// address.
    /// </summary>
    static string Email() => Guid.NewGuid().ToString("N")[..8] + "@example.com";

    [Fact]
    public void StartCreatesTheProfileAndQuitCountsTheRun()
    {
        // A run of just quit is enough to create the profile and write the prefs file.
        player.Run("quit\n");
        var prefs = player.Prefs();
        // Prefs values are strings, so counts are compared as "1" rather than 1.
        Assert.Equal("1", prefs["IntCell.RunId"]);
        Assert.Equal("3", prefs["ByteCell.AppVersion"]);
        Assert.Equal("3", prefs["ByteCell.LeftDailyRewards"]);
        Assert.True(Directory.Exists(Path.Combine(player.DataPath, "CarGhost", "BuildIn")));
        Assert.True(Directory.Exists(Path.Combine(player.DataPath, "CarGhost", "Your")));

        // A later run loads the profile; the gamepad check switches the controls each second.
        player.Run("input joystick Pad\nframes 40\nquit\n");
        // The 40 frames give the check time to run with a pad connected; the next run has no pad
        // and the value changes again.
        Assert.Equal("5", player.Prefs()["ByteCell.Control"]);
        player.Run("frames 40\nquit\n");
        Assert.Equal("6", player.Prefs()["ByteCell.Control"]);
        // Three runs ended by quit so far, so RunId has counted each of them.
        Assert.Equal("3", player.Prefs()["IntCell.RunId"]);
    }

    [Fact]
    public void MenuShowsMapTypesMapsAndSections()
    {
        string output = player.Run(@"
click SignInWindow.Quit
show
click MainMenu.ShowMapTypes 0
click MainMenu.ShowMaps 0
frames 1
show
click MainMenu.ShowMapSections 0
show
click MainMenu.Return
click MainMenu.ShowMapSections 0
click MainMenu.Return
click MainMenu.Return
click MainMenu.ShowInfo
show
");
        Assert.Contains("DailyRewards \"Daily rewards: 3\"", output);
        // Index 2 is the second show, taken after the maps of the first map type are listed.
        string maps = output.Split("> show")[2];
        Assert.Contains("Forest <ForestPhoto>", maps);
        // Splitting on "(locked)" gives one more piece than there are matches, so this checks for
        // exactly eight locked entries.
        Assert.Equal(8, maps.Split("(locked)").Length - 1);
        Assert.Contains("Bronze \"0\"", maps);
        // The third show follows ShowMapSections, so it lists the sections of the first map.
        string sections = output.Split("> show")[3];
        Assert.Contains("Preview <ForestPreviewA>", sections);
        Assert.Contains("Section D", sections);
        // The last show follows ShowInfo, after the three Return clicks.
        Assert.Contains("All old accounts have been lost", Player.LastShow(output));
    }

    [Fact]
    public void GarageBrowsesCarsSkinsAndColours()
    {
        string output = player.Run(@"
click MainMenu.ShowMapTypes 2
click MainMenu.ShowMaps 0
click MainMenu.ShowMapSections 0
click MainMenu.SelectMapSection 0
frames 1
click Garage.Change False
show
click Garage.ShowSkinSelectionWindow
click SkinSelection.Change True
click SkinSelection.SetSkin
show
click Communique.Quit
click MainMenu.Return
click Garage.Change True
click Garage.ShowSkinSelectionWindow
click SkinSelection.Change True
show
click SkinSelection.SetSkin
show
click Communique.Quit
click SkinSelection.Change False
click SkinSelection.Change False
click SkinSelection.SetSkin
show
click Shop.Quit
click SkinSelection.Change True
click SkinSelection.SetSkin
click CarColorHolder.ColorCar Swatch(Clone)
input mouse 0 0
input mouse0 1
frames 1
input mouse 200 0
frames 1
show
quit
");
        // This script starts on the third map type (index 2); the first show follows one
        // Garage.Change False.
        string electric = output.Split("> show")[1];
        Assert.Contains("Name \"Electric\"", electric);
        Assert.Contains("Motor \"N/A\"", electric);
        Assert.Contains("Drivetrain \"4WD\"", electric);
        // Each car's second skin needs the same level.
        Assert.Contains("Message \"Level 5 is required\"", output.Split("> show")[2]);
        Assert.Contains("Label \"Locked\"", output.Split("> show")[3]);
        Assert.Contains("Message \"Level 5 is required\"", output.Split("> show")[4]);
        // Show 5 follows two Change False steps back, into the shop's skin offer.
        Assert.Contains("Label \"Buy skin\"", output.Split("> show")[5]);
        // The colour chosen for the owned skin is kept; a drag turns the car on the platform.
        Assert.Contains("Hatchback 1", player.Prefs()["StringCell.CarCustomisation"]);
        Assert.Contains("facing 105", Player.LastShow(output));

        // Campaign browses the map car's skins: past a locked one and back, the saved colour stays.
        output = player.Run(Player.ToCampaignGarage + "click CarColorHolder.ColorCar Swatch(Clone)\nclick Garage.Change True\nclick Garage.Change False\nshow\nquit\n");
        // The last show follows Change True then Change False, so the car is back on the skin
        // whose colour was saved.
        Assert.Contains("paint RGBA(0.1, 0.2, 0.8, 1)", Player.LastShow(output));
        Assert.Contains("Hatchback 1", player.Prefs()["StringCell.CarCustomisation"]);
    }

    [Fact]
    public void ShopAnswersUnpaidOrWithoutConnection()
    {
        string output = player.Run(@"
click MainMenu.ShowMapTypes 2
click MainMenu.ShowMaps 0
click MainMenu.ShowMapSections 0
click MainMenu.SelectMapSection 0
frames 1
click Garage.ShowSkinSelectionWindow
click SkinSelection.Change False
click SkinSelection.SetSkin
click Shop.BuySkin
show
click Communique.Quit
click SkinSelection.SetSkin
click Shop.RestorePurchases
set Application.platform IPhonePlayer
click SkinSelection.SetSkin
click Shop.RestorePurchases
click SkinSelection.SetSkin
set Application.internetReachability NotReachable
click Shop.BuyAllSkins
show
quit
");
        // The first show follows Shop.BuySkin with no payment made.
        Assert.Contains("Purchase failed. Reason: Payment Declined", output.Split("> show")[1]);
        // The last show follows BuyAllSkins with internetReachability set to NotReachable.
        Assert.Contains("No Internet connection", Player.LastShow(output));
        // Restoring runs on Apple's platforms only.
        Assert.Single(output.Split("RestorePurchases continuing: True")[1..]);
        // This key has no cell-type prefix, unlike the other prefs.
        Assert.Equal("1", player.Prefs()["purchasesrestored"]);
    }

    [Fact]
    public void OptionsHighlightSaveAndApplyTheChoice()
    {
        string output = player.Run(@"
click SignInWindow.Quit
click MainMenu.ShowOptions
click MainMenu.ShowGameplayWindow
click Gameplay.ShowMusicWindow
show
click Music.Change 0
click MainMenu.Return
click MainMenu.CreateWindow MeasureUnit
click MeasureUnit.Change 1
click MainMenu.Return
click MainMenu.ShowGraphicWindow
click GraphicSettings.ShowQualityWindow
click Quality.Change 0
frames 1
show
quit
");
        // Parentheses are escaped because Matches takes a regular expression; the first show is
        // the music window before any change.
        Assert.Matches("Enabled <tile> colour RGBA\\(1, 0.8, 0.2", output.Split("> show")[1]);
        Assert.Contains("music off", Player.LastShow(output));
        Assert.Contains("quality 1", Player.LastShow(output));
        // MeasureUnit.Change 1 is saved as "1".
        Assert.Equal("1", player.Prefs()["ByteCell.MeasureUnit"]);
        // A new run in the same folder shows speeds in miles, so the unit choice persists.
        Assert.Contains("MaxSpeed \"106 MPH\"", player.Run(Player.ToCampaignGarage + "show\n"));
    }

    [Fact]
    public void AccountSignsUpInAndOut()
    {
        string email = Email();
        // Every field here is invalid on purpose, and the nick is left empty.
        string output = player.Run(@"
click SignInWindow.OpenSignUpWindow
set SignUpWindow.resetPasswordFields.email.Text nobody
set SignUpWindow.resetPasswordFields.password.Text abc
set SignUpWindow.resetPasswordFields.birthDate.Text someday
click SignUpWindow.SignUp
show
click SignUpWindow.Quit
" + Player.SignUp(email, "Ann") + @"
click MainMenu.ShowAccountWindow False
show
quit
");
        string refused = output.Split("> show")[1];
        foreach (var message in new[] { "Enter a nick", "Enter a valid email", "Use at least 6 characters", "Passwords do not match", "Enter a date such as 2000-01-31" })
            Assert.Contains(message, refused);
        // A refused form never shows the loading text.
        Assert.DoesNotContain("Loading", refused);
        Assert.Contains("Nick \"Ann\"", Player.LastShow(output));

        // The stored credentials sign in at the next start; the account menu logs out.
        output = player.Run("show\nclick AccountMenu.OnClick\nclick AccountMenuItems.LogOut\nshow\n");
        Assert.Contains("Label \"Ann\"", output.Split("> show")[1]);
        Assert.Contains("Label \"Sign In\"", Player.LastShow(output));

        // Third run starts signed out; the reset changes the password to newpass1, so signing in
        // with secret1 fails and newpass1 succeeds.
        output = player.Run($@"
click AccountMenu.OnClick
click SignInWindow.OpenResetPasswordWindow
set ResetPasswordWindow.resetPasswordFields.email.Text {email}
set ResetPasswordWindow.resetPasswordFields.password.Text newpass1
set ResetPasswordWindow.resetPasswordFields.confirmPassword.Text newpass1
set ResetPasswordWindow.resetPasswordFields.birthDate.Text 2001-02-03
click ResetPasswordWindow.ResetPassword
frames 2
set SignInWindow.email.Text {email}
set SignInWindow.password.Text secret1
click SignInWindow.SignIn
frames 2
show
set SignInWindow.password.Text newpass1
click SignInWindow.SignIn
frames 2
show
");
        Assert.Contains("Wrong email or password", output.Split("> show")[1]);
        Assert.Contains("Label \"Ann\"", Player.LastShow(output));
    }

    [Fact]
    public void RaceRunsFromStartToTheMenu()
    {
        // Ghost option 0 here and a cancelled dialog; then drive, pause and resume with Escape,
        // steer right and left, finish, end the summary and continue to the menu.
        string output = player.Run(Player.ToCampaignGarage + @"
click Garage.SelectCar
frames 1
click MainMenu.CarGhost.Change 0
show
click ConfirmDialog.OnCancel
frames 3
input Vertical 1
frames 100
show
input Escape 1
frames 1
input Escape 0
frames 10
show
input Escape 1
frames 1
input Escape 0
input Horizontal 1
frames 60
input Horizontal -1
frames 50
input Horizontal 0
show
frames 1100
show
click Summary.End
frames 150
show
click Account.Continue
frames 3
show
quit
");
        string[] shows = output.Split("> show");
        Assert.Contains("Title \"Tutorial\"", shows[1]);
        Assert.Matches("Speed \"[1-9][0-9] KM/h\"", shows[2]);
        Assert.Contains("Title \"Pause\"", shows[3]);
        // The trailing comma pins the scale to exactly 0 while paused, not a value like 0.9.
        Assert.Contains("time scale 0,", shows[3]);
        // Show 4 follows unpausing and the steering right then left.
        Assert.Contains("time scale 0.9", shows[4]);
        Assert.Matches("Damage fill 0.[1-9]", shows[4]);
        Assert.Contains("Record \"New record!\"", shows[5]);
        Assert.Matches("Medal <(Bronze|Silver|Gold|Platinum)>", shows[5]);
        Assert.Contains("Title \"Completed\"", shows[6]);
        Assert.Contains("Value \"+250 EXP\"", shows[6]);
        // The last show follows Account.Continue, back in the menu scene with the new medal.
        Assert.Contains("scene Menu", shows[7]);
        Assert.Contains("Medal(Clone) <Bronze>", shows[7]);
    }

    [Fact]
    public void ControlsFollowThePreference()
    {
        // Replacing the "\nframes 3\n" after the dialog steers right for three frames and shows
        // before the throttle; the rest of Race's lines come after quit.
        const string steer = "\nframes 3\ninput Horizontal 1\nframes 3\nshow\nquit\n";
        Assert.Contains("front wheels 1°", player.Run(Player.Race(true).Replace("\nframes 3\n", steer)));
        // A steering wheel turns the wheels as it is; the keyboard gets the car's steering help.
        string output = player.Run("click MainMenu.ShowOptions\nclick MainMenu.ShowGameplayWindow\nclick Gameplay.ShowControlsWindow\nclick MainMenu.Control.Change 7\n"
            + Player.Race(false).Replace("\nframes 3\n", steer));
        Assert.Contains("front wheels 24°", Player.LastShow(output));

        // An undriftable car raced first leaves the next car's steering at low speed as it is.
        string undriftableRace = Player.ToCampaignGarage.Replace("ShowMapTypes 0", "ShowMapTypes 2")
            + "click Garage.Change False\nclick Garage.SelectCar\nframes 1\nclick ConfirmDialog.OnCancel\nframes 3\nclick UI.Quit\nframes 3\n";
        // A fresh Player, so the next race there is its second; the throttle runs 40 frames, is
        // released, then the wheels are turned for 40 frames and shown.
        output = new Player(player.url).Run(undriftableRace + Player.Race(false).Replace("frames 1100\ninput Vertical 0\n", "frames 40\ninput Vertical 0\ninput Horizontal 1\nframes 40\nshow\nquit\n"));
        Assert.Contains("front wheels 19°", Player.LastShow(output));
    }

    [Fact]
    public void HighscoreTableListsTheBestTimesFirst()
    {
        // F and S plus six hex characters make names unique on the shared server and safe inside
        // the regular expressions below.
        string fast = "F" + Guid.NewGuid().ToString("N")[..6], slow = "S" + Guid.NewGuid().ToString("N")[..6];
        const string send = "click Summary.End\nframes 150\nclick Account.Continue\nframes 3\n";
        player.Run(Player.SignUp(Email(), fast) + Player.Race(true) + send + "quit\n");
        var other = new Player(player.url);
        // The slow player releases the throttle for 100 frames mid-race, and is signed in when the
        // first table is loaded.
        string output = other.Run(Player.SignUp(Email(), slow) + Player.Race(true).Replace("input Vertical 1", "input Vertical 1\nframes 100\ninput Vertical 0\nframes 100\ninput Vertical 1")
            + send + "click MainMenu.LoadHighscore\nframes 2\nshow\nclick MainMenu.Return\nclick AccountMenu.OnClick\nclick AccountMenuItems.LogOut\nclick MainMenu.LoadHighscore\nframes 2\nshow\n"
            + "click MainMenu.Return\nset Info.mapSection 1\nclick MainMenu.LoadHighscore\nframes 2\nshow\n");
        // The highlight colour sits on the row before its Place, Time and Name, so this checks
        // that the fast row comes first and the signed-in slow row is the highlighted one after
        // it.
        Assert.Matches($"Name \"{fast}\"[\\s\\S]*colour RGBA\\(1, 0.8, 0.2, 1\\)\\s+Place \"[0-9]+\"\\s+Time \"[0-9:.]+\"\\s+Name \"{slow}\"", output.Split("> show")[1]);
        // Logged out, no row is the player's.
        Assert.Contains($"Name \"{slow}\"", output.Split("> show")[2]);
        Assert.DoesNotContain("colour RGBA(1, 0.8, 0.2, 1)", output.Split("> show")[2]);
        // A section that nobody has raced: ten unfilled places, no toast.
        Assert.Matches("Header \"Place  Time  Name\"\\s+" + string.Join("\\s+", Enumerable.Range(1, 10).Select(place => $"Place \"{place}\"")), Player.LastShow(output));
        Assert.Contains("Toast alpha 0.00", Player.LastShow(output));
    }

    [Fact]
    public void GhostOfTheLastRaceRacesAlong()
    {
        player.Run(Player.Race(true) + "quit\n");
        // The first race saves the ghost under Your in a file named after the section.
        Assert.True(File.Exists(Path.Combine(player.DataPath, "CarGhost", "Your", "ForestDA")));
        // The second race stops after 300 frames to show the ghost beside the car.
        string output = player.Run(Player.Race(false).Replace("frames 1100", "frames 300") + "show\n");
        // The ghost sits at x 0, some distance along z, facing 0, in either of the two paints this
        // regex accepts.
        Assert.Matches("HatchbackStreetModel\\(Clone\\) at \\(0, [-0-9.]+, [1-9][0-9]+\\.[0-9]+\\) facing 0 paint RGBA\\((0.1, 0.2, 0.8|1, 1, 1)", Player.LastShow(output));
    }

    [Fact]
    public void SignedInRaceSendsTheRecordAndProgress()
    {
        string email = Email();
        // Signing up in one run stores the credentials, so the next run races signed in.
        player.Run(Player.SignUp(email, "Ann") + "quit\n");
        string output = player.Run(Player.Race(true) + "click Summary.End\nframes 150\nclick Account.LoadHighscore\nframes 2\nshow\nquit\n");
        // Place 1 with a time between 10 and 20 seconds, under the nick Ann.
        Assert.Matches("Row\\(Clone\\) colour RGBA\\(1, 0.8, 0.2, 1\\)\\s+Place \"1\"\\s+Time \"00:1[0-9].[0-9]+\"\\s+Name \"Ann\"", Player.LastShow(output));
        Assert.Equal("1", player.Prefs()["IntCell.RecordVersion"]);
        // The device that uploaded the progress gets no load offer at the next start.
        Assert.DoesNotContain("LoadSaveDialog", player.Run("frames 5\nshow\nquit\n"));

        // Another device offers the server's progress after sign-in and merges it.
        var other = new Player(player.url);
        output = other.Run($"set SignInWindow.email.Text {email}\nset SignInWindow.password.Text secret1\nclick SignInWindow.SignIn\nframes 3\nshow\nclick LoadSaveDialog.LoadSave\nframes 2\nclick MainMenu.ShowMapTypes 0\nshow\nquit\n");
        Assert.Contains("LoadSaveDialog(Clone)", output.Split("> show")[1]);
        Assert.Contains("Bronze \"1\"", Player.LastShow(output));
        // The merge on this device moves RecordVersion to 2 and marks the progress as online.
        Assert.Equal("2", other.Prefs()["IntCell.RecordVersion"]);
        Assert.Equal("1", other.Prefs()["BoolCell.OnlineProgress"]);

        // The first device's upload now meets a newer record: it keeps the experience to send later.
        player.Run(Player.Race(false) + "quit\n");
        Assert.Equal("1", player.Prefs()["BoolCell.Desynchornization"]);
        Assert.Equal("450", player.Prefs()["IntCell.UnsynchronizedExp"]);

        // Online progress whose upload failed synchronises at the next start.
        var prefs = other.Prefs();
        prefs["BoolCell.Desynchornization"] = "1";
        File.WriteAllText(Path.Combine(other.DataPath, "PlayerPrefs.json"), System.Text.Json.JsonSerializer.Serialize(prefs));
        other.Run("frames 5\nquit\n");
        Assert.Equal("0", other.Prefs()["BoolCell.Desynchornization"]);
        Assert.Equal("3", other.Prefs()["IntCell.RecordVersion"]);

        // Quit aborts an upload under way, not one that has ended.
        other.Run("frames 5\nclick Summary.SaveRecord\nframes 2\nquit\n");
        Assert.Equal("0", other.Prefs()["BoolCell.Desynchornization"]);
        other.Run("frames 5\nclick Summary.SaveRecord\nquit\n");
        Assert.Equal("1", other.Prefs()["BoolCell.Desynchornization"]);
    }

    [Fact]
    public void KeysMoveOverThePageSubmitAndCancel()
    {
        string output = player.Run(@"
click SignInWindow.Quit
frames 2
input Submit 1
frames 1
input Submit 0
frames 2
input Horizontal 1
frames 1
input Horizontal 0
frames 1
show
input Submit 1
frames 1
input Submit 0
frames 2
show
input Return 1
frames 1
input Return 0
input mouse 300 300
frames 10
show
");
        // Show 1 follows Submit and one step right, show 2 a second Submit, show 3 Return and a
        // mouse move.
        string[] shows = output.Split("> show");
        Assert.Contains("Uphill <tile (highlighted)>", shows[1]);
        Assert.Contains("cursor hidden", shows[1]);
        Assert.Contains("Maps ==", shows[2]);
        Assert.Contains("MapTypes ==", shows[3]);
        Assert.Contains("cursor shown", shows[3]);

        // The highlight on the second colour stays on the page when the next car has one colour.
        string press(string axis, int value) => $"input {axis} {value}\nframes 1\ninput {axis} 0\nframes 1\n";
        // Four steps down and one right reach the second colour; after the car change, four steps
        // up and Submit land on the car's name.
        output = player.Run("click SignInWindow.Quit\n" + Player.ToCampaignGarage.Replace("ShowMapTypes 0", "ShowMapTypes 2") + "frames 1\n"
            + string.Concat(Enumerable.Repeat(press("Vertical", -1), 4)) + press("Horizontal", 1) + "click Garage.Change False\nframes 2\n"
            + string.Concat(Enumerable.Repeat(press("Vertical", 1), 4)) + press("Submit", 1) + "show\n");
        Assert.Contains("Name \"Muscle\"", Player.LastShow(output));
    }

    [Fact]
    public void MessagesShowAndFade()
    {
        string output = player.Run(@"
set SignInWindow.email.Text nobody@example.com
set SignInWindow.password.Text wrong12
click SignInWindow.SignIn
show
frames 2
show
frames 200
show
click SignInWindow.SignIn
click BlockerWindow.Return
frames 3
show
");
        string[] shows = output.Split("> show");
        // Show 1 comes right after the click, before the answer: the blocker and the loading
        // window at 50%.
        Assert.Matches("Blocker <blocker>\\s+AccountLoading\\(Clone\\) ==\\s+Status \"Loading 50%\"", shows[1]);
        Assert.DoesNotContain("Blocker", shows[2]);
        Assert.Contains("Toast alpha 1.00", shows[2]);
        Assert.Contains("Wrong email or password", shows[2]);
        // 200 frames later the toast has faded fully.
        Assert.Contains("Toast alpha 0.00", shows[3]);
        // A click on the blocker closes the loading window; the answer still comes.
        Assert.Contains("Toast alpha 1.00", shows[4]);
    }

    [Fact]
    public void StudioSavesNumberedPhotosAndShowsSizes()
    {
        // Loads the Studio scene, turns the turntable for 10 frames, takes two photos with Space,
        // then moves the mouse to two points.
        string output = player.Run(@"
load Studio
frames 1
input Horizontal 1
frames 10
input Horizontal 0
input Space 1
frames 1
input Space 0
frames 1
input Space 1
frames 1
show
input mouse 1300 540
frames 1
show
input mouse 10 10
frames 1
show
");
        // The working directory is player.folder, so the photos land in its ForAlex folder,
        // numbered 00 and 01.
        Assert.True(File.Exists(Path.Combine(player.folder, "ForAlex", "HatchbackStreetModel(Clone)_00.png")));
        Assert.True(File.Exists(Path.Combine(player.folder, "ForAlex", "HatchbackStreetModel(Clone)_01.png")));
        string[] shows = output.Split("> show");
        Assert.Contains("Turntable at (0, 0, 0) facing 10", shows[1]);
        Assert.Contains("Size \"X: 800\t\tY: 400\"", shows[2]);
        // At the point 10, 10 no size is shown.
        Assert.DoesNotContain("Size", shows[3]);
    }
}
