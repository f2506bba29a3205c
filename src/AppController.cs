/*
 * Keeps one root object alive across scene loads and prepares the saved state before anything else
 * uses it. On the first run it creates the progress and preference profiles and the ghost folders;
 * on later runs it loads them. Start signs the player in, registers the store products and polls
 * once a second for a gamepad, switching the saved control scheme between joystick and keyboard as
 * a pad appears or disappears. On quit it stores daily rewards and car customisation, then
 * increments the run counter, which ends FirstRun.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppController : MonoBehaviour
{
    public const string gameName = "Tofu";

    public static bool FirstRun => RunId == 0;

    public static int RunId => Storage.Get(IntCell.RunId);

    public static byte Version => Storage.Get(ByteCell.AppVersion);

    public static string Date => DateTime.Now.ToString("yyyy-MM-dd");

    void Awake()
    {
        Time.timeScale = Engine.timeScale;
        Time.fixedDeltaTime = Engine.fixedDeltaTime;

        if (FirstRun)
        {
            // Preference.CreateProfile calls Load itself, so both branches end with the
            // preferences in memory.
            Progress.CreateProfile();
            Preference.CreateProfile();
            Storage.CreateStructure();
            Storage.CreatePath("CarGhost/BuildIn");
            Storage.CreatePath("CarGhost/Your");
        }
        else
        {
            Progress.Load();
            Preference.Load();
        }

        Region.SetMeasure();
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        VoxelAccount.TrySignIn();
        StartCoroutine(SearchGamepad());

        // The store sells the buyable skins by name and all skins at once.
        var products = new System.Collections.Generic.List<string> { "unlockallskins" };
        // Only skins that pass IsSkinBuyable become products, and the product id is the skin's
        // Name, which PurchasedSkins later compares with purchased product ids.
        foreach (CarInfo car in Library.stock.cars)
            for (int skinId = 0; skinId < car.skins.Length; skinId++)
                if (Progress.IsSkinBuyable(skinId))
                    products.Add(car.skins[skinId].Name);
        AppShop.Initialize(products.ToArray());
    }

    void OnApplicationQuit()
    {
        // Open web requests are dropped before the final values are written to Storage.
        Common.Server.Web.WebServer.main.AbortAllConnections();

        Storage.Set(ByteCell.LeftDailyRewards, Progress.leftDailyRewards);
        Preference.SaveCarCustomisation();

        // RunId only grows here, so the next launch is a first run until one session reaches this
        // callback.
        Storage.Increment(IntCell.RunId);
        Storage.Set(ByteCell.AppVersion, Engine.appVersion);
    }

    public bool IsGamepadAvailable()
    {
        string[] names = Input.GetJoystickNames();
        // Only the first joystick slot is checked, and a blank name there counts as no gamepad.
        return names.Length > 0 && !string.IsNullOrWhiteSpace(names[0]);
    }

    public void DetectGamepad()
    {
        // Detection never overrides a steering wheel choice.
        if (Preference.control == Preference.Control.SteeringWheel)
            return;

        if (Preference.control == Preference.Control.Joystick)
        {
            if (!IsGamepadAvailable())
                TryChangeControls(Preference.Control.Keyboard);
        }
        else
        {
            if (IsGamepadAvailable())
                TryChangeControls(Preference.Control.Joystick);
        }
    }

    IEnumerator SearchGamepad()
    {
        WaitForSeconds wait = new WaitForSeconds(1);

        while (true)
        {
            yield return wait;
            DetectGamepad();
        }
    }

    void TryChangeControls(Preference.Control control)
    {
        Preference.Save(control);

        // The choice is saved first; in the Game scene the car's control is then restarted so the
        // new scheme applies at once.
        if (Scene.current == SceneName.Game)
            Library.controller.control.Begin(null, Library.car);
    }
}
