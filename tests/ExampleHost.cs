/*
 * Starts the game server's dotnet process once on a free loopback port and shares it, through the
 * "server" collection fixture, with every test class in that collection; parallel test runs are
 * turned off for the whole assembly. Player gives each instance its own temporary folder and runs
 * Example.dll there. The persistent data path and the server URL go in through environment
 * variables, the whole command script through standard input, and everything printed comes back as
 * a string. Prefs reads the PlayerPrefs.json a run leaves behind, and the static scripts are
 * pieces the tests join together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in on a free loopback port, for every test that needs it.</summary>
public sealed class GameServer : IDisposable
{
    readonly Process process;
    public readonly string url;

    public GameServer()
    {
        // Binding port 0 lets the OS pick a free port; the listener is stopped right away so the
        // server process can bind that number itself.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "GameServer.dll")}\" {port}") { RedirectStandardOutput = true });
        // Waits for the server's first line of output before the URL is handed to tests.
        process.StandardOutput.ReadLine();
        url = $"http://127.0.0.1:{port}";
    }

    /// <summary>
    /// Runs when xUnit disposes the collection fixture, after the last test of the collection.
    /// </summary>
    public void Dispose() => process.Kill();
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<GameServer> { }

/// <summary>Runs the example as the player would be run: a process of its own, fed a command script.</summary>
public class Player
{
    /// <summary>
    /// Each Player gets a fresh folder, so a second Player on the same URL starts with an empty
    /// profile but talks to the same server.
    /// </summary>
    public readonly string folder = Directory.CreateTempSubdirectory("game").FullName;
    public readonly string url;

    public Player(GameServer server) : this(server.url) { }

    public Player(string url) => this.url = url;

    public string DataPath => Path.Combine(folder, "PersistentData");

    public string Run(string script)
    {
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Example.dll")}\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = folder
        };
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
        start.Environment["GAME_SERVER_URL"] = url;
        // Each Run starts a new process in the same folder, so prefs and files from earlier runs
        // of this Player carry over.
        using var process = Process.Start(start);
        process.StandardInput.Write(script);
        // Closing standard input ends the script; the whole output is then read before waiting,
        // which avoids a full output pipe blocking the process.
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        // A run gets two minutes; the word Exception anywhere in the output fails the test.
        Assert.True(process.WaitForExit(120_000));
        Assert.DoesNotContain("Exception", output);
        return output;
    }

    public Dictionary<string, string> Prefs() =>
        JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(DataPath, "PlayerPrefs.json")));

    /// <summary>The output of the last show command in it.</summary>
    public static string LastShow(string output) => output[output.LastIndexOf("> show", StringComparison.Ordinal)..];

    /// <summary>
    /// Picks the first map type, map and section, then waits a frame for the garage.
    /// </summary>
    public const string ToCampaignGarage = @"
click MainMenu.ShowMapTypes 0
click MainMenu.ShowMaps 0
click MainMenu.ShowMapSections 0
click MainMenu.SelectMapSection 0
frames 1
";

    /// <summary>From the menu to a finished campaign race on the first section, with the ghost setting Your.</summary>
    public static string Race(bool firstRace) => ToCampaignGarage + @"
click Garage.SelectCar
frames 1
click MainMenu.CarGhost.Change 1
frames 1
" + (firstRace ? "click ConfirmDialog.OnCancel\n" : "") + @"
frames 3
input Vertical 1
frames 1100
input Vertical 0
";

    /// <summary>
    /// Every sign-up uses the password secret1 and birth date 2001-02-03, which later scripts rely
    /// on when they sign in or reset the password.
    /// </summary>
    public static string SignUp(string email, string nick) => $@"
click SignInWindow.OpenSignUpWindow
set SignUpWindow.nick.Text {nick}
set SignUpWindow.resetPasswordFields.email.Text {email}
set SignUpWindow.resetPasswordFields.password.Text secret1
set SignUpWindow.resetPasswordFields.confirmPassword.Text secret1
set SignUpWindow.resetPasswordFields.birthDate.Text 2001-02-03
click SignUpWindow.SignUp
frames 2
";
}
