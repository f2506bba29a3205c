/*
 * Builds every scene in code and registers each builder with SceneManager. The menu and game
 * builders both start from Canvas, which adds the canvas, the event and cursor objects and the
 * click blocker. They then create the scene's components, assign the references between them, make
 * prefabs for windows opened later, and finish with FillSelfFields. Scene windows are nodes
 * switched off until opened, while prefab windows live in Host.prefabs and are reached through
 * controller fields. Buttons name their handlers as strings with fixed arguments, such as a mode
 * index or a true or false direction.
 */
using System;
using System.Linq;
using Common.Account;
using InputUI;
using MainMenu;
using MainMenu.GarageWindow;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host;
using Object = UnityEngine.Object;

/// <summary>
/// The scenes, built in code as Unity would load them: the menu (build index 0), the game (1), the
/// map sections (from 2, Info.MapSceneId) and the studio, loaded by name.
/// </summary>
static class Scenes
{
    public static void Register()
    {
        // Menu and Game are added first and the map sections after them, in the order the build
        // indices are given out.
        SceneManager.AddScene("Menu", Menu);
        SceneManager.AddScene("Game", Game);
        // 9 maps by 4 sections, matching the nine map names and four sections A to D made in
        // Assets. Scenes run from Map00 to Map83, map-major, so the sections of one map are
        // adjacent.
        for (int map = 0; map < 9; map++)
            for (int section = 0; section < 4; section++)
                SceneManager.AddScene($"Map{map}{section}", Map);
        // Studio is registered by name only, so it is reached through "load Studio".
        SceneManager.AddNamedScene("Studio", Studio);
    }

    static Transform Canvas()
    {
        var canvas = Node("Canvas");
        canvas.transform.localPosition = new Vector3(960, 540);
        canvas.Add<CanvasScaler>();
        canvas.Add<ScreenScaler>();
        // The event controller and the cursor are parentless plain objects, outside the canvas.
        var events = Node("EventController", null, false);
        events.Add<EventController>();
        events.Add<AxisInput>();
        Node("Cursor", null, false).Add<CursorController>();
        // The blocker is the canvas's first child, so it sits at y 0, and clicking it calls Return
        // on its own BlockerWindow.
        var blocker = Node("Blocker", canvas.transform);
        blocker.Add<Image>().sprite = Assets.Sprite("blocker");
        On(blocker, EventTriggerType.PointerClick, blocker.Add<BlockerWindow>(), "Return");
        return canvas.transform;
    }

    static void Menu()
    {
        var canvas = Canvas();
        var stock = Node("Stock", null, false).Add<Stock>();
        // The stock takes the arrays built by Assets.Create, so the assets must exist before this
        // scene is built.
        stock.cars = Assets.cars;
        stock.maps = Assets.maps;
        Node("Ads", null, false).Add<AdsController>();
        var effect = Node("UIEffect", null, false).Add<UIEffect>();
        effect.selectionColor = TileColor(new Color(1, 0.8f, 0.2f), Color.black);
        // Each name gives one tile image pair: the sprite itself for exit and the same name plus "
        // (highlighted)" for enter.
        effect.tileImagesArray = new[] { "tile", "512x256", "768x128", "768x384", "384x384" }
            .Select(name => new UIEffect.TileImage { exit = Assets.Sprite(name), enter = Assets.Sprite(name + " (highlighted)") }).ToArray();

        var menu = Node("MainMenu", null, false).Add<MainMenu.MainMenu>();
        menu.canvas = canvas;
        menu.appController = AppControllerPrefab();
        // Added after the blocker, this button stacks below it on the canvas.
        menu.returnObject = Button(canvas, "Return", menu, "Return");

        menu.mainWindow = SceneWindow<MainMenu.Window>("MainWindow", canvas);
        var main = menu.mainWindow.transform;
        menu.dailyRewardsText = Label(main, "DailyRewards");
        // The three modes call the same handler with the index 0, 1 or 2.
        Button(main, "Campaign", menu, "ShowMapTypes", 0);
        Button(main, "Highscore", menu, "ShowMapTypes", 1);
        Button(main, "Free ride", menu, "ShowMapTypes", 2);
        Button(main, "Options", menu, "ShowOptions");
        Button(main, "Account", menu, "ShowAccountWindow", false);
        Button(main, "Info", menu, "ShowInfo");
        Button(main, "Quit", menu, "Quit");

        menu.communiqueWindow = SceneWindow<Communique>("Communique", canvas);
        menu.communiqueWindow.text = Label(menu.communiqueWindow.transform, "Message");
        Button(menu.communiqueWindow.transform, "OK", menu.communiqueWindow, "Quit");
        menu.loadingWindow = SceneWindow<Loading>("Loading", canvas);
        menu.loadingWindow.text = Label(menu.loadingWindow.transform, "Status");
        menu.highscoreWindow = HighscoreTable(SceneWindow<Highscore>("Highscore", canvas));

        // A window grid with two columns, hidden until ShowMapTypes opens it; each tile passes its
        // position to ShowMaps.
        menu.mapTypesGroup = Grid("MapTypes", canvas, 2, true);
        menu.mapTypes = new[] { "Downhill", "Uphill" }.Select((name, i) => MakeTile(menu.mapTypesGroup.transform, name, Assets.Sprite("tile"), menu, "ShowMaps", i)).ToArray();
        menu.mapsGroup = Grid("Maps", canvas, 3, true);
        // One tile per map in the order of Assets.maps, showing the map's photo, so the index
        // passed to ShowMapSections is the map's position in that array.
        menu.maps = Assets.maps.Select((map, i) => MakeTile(menu.mapsGroup.transform, map.name, map.landInfo.photo, menu, "ShowMapSections", i)).ToArray();
        // The sections' window holds its grid.
        var sections = SceneWindow<MainMenu.Window>("MapSections", canvas).transform;
        menu.mapPreview = Picture(sections, "Preview");
        // Not a window grid: it stays active inside the hidden sections window and has a single
        // column.
        menu.mapSectionsGroup = Grid("Sections", sections, 1, false).GetComponent<GridLayoutGroup>();
        menu.mapSections = "ABCD".Select((name, i) =>
        {
            var tile = MakeTile(menu.mapSectionsGroup.transform, "Section " + name, Assets.Sprite("768x128"), menu, "SelectMapSection", i);
            // This replaces the PointerEnter entry MakeTile gave the tile, so hovering a section
            // calls the menu with the tile instead of the tile's own handler.
            On(tile.gameObject, EventTriggerType.PointerEnter, menu, "OnMapSectionEnter", tile);
            return tile;
        }).ToArray();

        menu.medalContainer = Prefab("Medals");
        menu.medalObject = Prefab("Medal");
        menu.medalObject.Add<Image>().raycastTarget = false;
        // Medal sprites run from Bronze up to Platinum, while the sum labels below are created
        // from Platinum down.
        menu.medalImages = new[] { "Bronze", "Silver", "Gold", "Platinum" }.Select(Assets.Sprite).ToArray();
        menu.medalsContainer = Prefab("MedalSums");
        foreach (var medal in new[] { "Platinum", "Gold", "Silver", "Bronze" })
            Label(menu.medalsContainer.transform, medal);
        menu.timeRecordContainer = Prefab("TimeRecord");
        Label(menu.timeRecordContainer.transform, "Time");

        menu.optionsWindow = SceneWindow<MainMenu.Window>("Options", canvas);
        var options = menu.optionsWindow.transform;
        Button(options, "Gameplay", menu, "ShowGameplayWindow");
        Button(options, "Graphics", menu, "ShowGraphicWindow");
        // The option window is built at once as a prefab and passed as the argument, so this
        // button calls CreateWindow with that prefab.
        Button(options, "Measure unit", menu, "CreateWindow", Option<MeasureUnit>("MeasureUnit", "KM/h", "MPH"));
        Button(options, "Blur", menu, "CreateWindow", Option<MainMenu.Blur>("Blur", "Disabled", "Weak", "Strong"));
        Button(options, "Screen resolution", menu, "CreateWindow", Option<ScreenResolution>("ScreenResolution", "Full", "30%", "45%", "60%"));

        menu.gameplayWindow = Prefab("Gameplay").Add<Gameplay>();
        var gameplay = menu.gameplayWindow;
        gameplay.brakingAssistanceWindow = Option<MainMenu.BrakingAssistance>("BrakingAssistance", "Disabled", "Enabled");
        gameplay.cameraWindow = Option<MainMenu.Camera>("Camera", "Behind", "Bonnet", "Bumper");
        // Tiles take the enum's names, so tile i calls Change(i) for the name in position i of the
        // order GetNames returns.
        gameplay.carGhostWindow = Option<MainMenu.CarGhost>("CarGhost", Enum.GetNames(typeof(Preference.CarGhost)));
        gameplay.controlsWindow = Option<MainMenu.Control>("Controls", Enum.GetNames(typeof(Preference.Control)));
        gameplay.musicWindow = Option<Music>("Music", "Disabled", "Enabled");
        var control = gameplay.controlsWindow.GetComponent<MainMenu.Control>();
        control.sprites = Enum.GetNames(typeof(Preference.Control)).Select(name => Assets.Sprite("Control" + name)).ToArray();
        control.image = Picture(control.transform, "Scheme");
        // The search includes inactive children, so every option tile under the prefab gets its
        // PointerEnter replaced with the control's handler, which receives the tile.
        foreach (var tile in control.GetComponentsInChildren<Tile>(true))
            On(tile.gameObject, EventTriggerType.PointerEnter, control, "OnPointerEnter", tile);
        foreach (var (label, method) in new[] { ("Braking assistance", "ShowBrakingAssistanceWindow"), ("Camera", "ShowCameraWindow"), ("Ghost", "ShowCarGhostWindow"), ("Controls", "ShowControlsWindow"), ("Music", "ShowMusicWindow") })
            Button(gameplay.transform, label, gameplay, method);
        menu.graphicWindow = Prefab("Graphics").Add<GraphicSettings>();
        menu.graphicWindow.fpsLimitWindow = Option<FPSLimit>("FPSLimit", "Off", "On");
        menu.graphicWindow.qualityWindow = Option<Quality>("Quality", "Low", "Medium", "High");
        Button(menu.graphicWindow.transform, "FPS limit", menu.graphicWindow, "ShowFPSLimitWindow");
        Button(menu.graphicWindow.transform, "Quality", menu.graphicWindow, "ShowQualityWindow");

        // Passing null leaves out the Next section button, which is used only in races.
        menu.accountWindow = AccountPrefab("Account", null);
        menu.confirmDialogWindow = ConfirmDialogPrefab();
        menu.garageWindow = GaragePrefab();
        menu.shopWindow = ShopPrefab();
        menu.signInWindow = SignInPrefab();
        menu.loadSaveDialogWindow = Prefab("LoadSaveDialog");
        var dialog = menu.loadSaveDialogWindow.Add<LoadSaveDialog>();
        Label(dialog.transform, "Question", "The server holds progress for this account. Load it?");
        Button(dialog.transform, "Load", dialog, "LoadSave");
        Button(dialog.transform, "Keep local", dialog, "KeepLocalSave");

        var accountMenu = Node("AccountMenu", canvas).Add<AccountMenu>();
        // The account menu is started by AccountMenuStart a frame after loading, not during
        // building.
        accountMenu.gameObject.Add<AccountMenuStart>();
        accountMenu.gameObject.Add<Image>();
        accountMenu.text = Label(accountMenu.transform, "Label");
        accountMenu.signInWindow = menu.signInWindow;
        accountMenu.menuItems = Prefab("AccountMenuItems");
        // The Log out button targets an AccountMenuItems component added to the items prefab in
        // the same statement.
        Button(accountMenu.menuItems.transform, "Log out", accountMenu.menuItems.Add<AccountMenuItems>(), "LogOut");
        On(accountMenu.gameObject, EventTriggerType.PointerClick, accountMenu, "OnClick");
        // Runs after all the prefabs above are made, so their null gameObject and transform fields
        // are filled as well.
        FillSelfFields();
    }

    static Tile.Color TileColor(Color image, Color text)
    {
        // The instance is created without running any constructor, and its two colours are then
        // assigned directly.
        var color = (Tile.Color)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Tile.Color));
        color.image = image;
        color.text = text;
        return color;
    }

    /// <summary>A grid of tiles; a window grid is hidden until opened.</summary>
    static GridLayoutGroup Grid(string name, Transform parent, int columns, bool window)
    {
        var go = Node(name, parent);
        if (window)
        {
            // A window grid is switched off before its Window component is added.
            go.SetActive(false);
            go.Add<MainMenu.Window>();
        }
        var grid = go.Add<GridLayoutGroup>();
        grid.cellSize = new Vector2(512, 256);
        grid.constraintCount = columns;
        return grid;
    }

    static GameObject AppControllerPrefab()
    {
        var app = Prefab("AppController", false);
        app.Add<AppController>();
        var sound = app.Add<SoundController>();
        var source = Prefab("AudioSource", false);
        source.Add<AudioSource>();
        // SoundController's fields are set by name through reflection, private ones included. The
        // AudioSource prefab is separate from the AudioSource added to the app object itself.
        Set(sound, "audioSourceObject", source);
        Set(sound, "audioSource", app.Add<AudioSource>());
        Set(sound, "click", Assets.Clip("Click", 0.1f));
        Set(sound, "menuMusic", Assets.Clip("MenuMusic", 120));
        // Three music clips, Music1 to Music3, each with length 120.
        Set(sound, "musics", Enumerable.Range(1, 3).Select(i => Assets.Clip("Music" + i, 120)).ToArray());
        app.Add<Common.Server.Web.WebServer>();
        var toast = Node("Toast", app.transform).Add<Toast>();
        toast.canvasGroup = toast.gameObject.Add<CanvasGroup>();
        // The toast starts fully transparent, so Show prints it with alpha 0.00.
        toast.canvasGroup.alpha = 0;
        toast.text = Label(toast.transform, "Message");
        return app;
    }

    /// <summary>An option window: its tiles under "Options", in the order of the option's values.</summary>
    static GameObject Option<T>(string name, params string[] labels) where T : Option
    {
        var window = Prefab(name);
        var option = window.Add<T>();
        var tiles = Node("Options", window.transform);
        tiles.Add<GridLayoutGroup>().cellSize = new Vector2(256, 256);
        for (int i = 0; i < labels.Length; i++)
            MakeTile(tiles.transform, labels[i], Assets.Sprite("tile"), option, "Change", i);
        return window;
    }

    static Highscore HighscoreTable(Highscore highscore)
    {
        highscore.container = Node("Table", highscore.transform).transform;
        // The header is the table's first row; rows made from the Row prefab follow it.
        Label(highscore.container, "Header", "Place  Time  Name");
        highscore.row = Prefab("Row");
        var row = highscore.row.Add<TableRowScore>();
        row.gameObject.Add<Image>().raycastTarget = false;
        row.place = Label(row.transform, "Place");
        row.time = Label(row.transform, "Time");
        row.name = Label(row.transform, "Name");
        highscore.returnField = Button(highscore.transform, "Back", highscore, "Quit");
        // The Back button starts hidden.
        highscore.returnField.SetActive(false);
        return highscore;
    }

    /// <summary>The account window; in a race it offers the next section through the game's UI.</summary>
    static GameObject AccountPrefab(string name, UI.UI ui)
    {
        var window = Prefab(name);
        var account = window.Add<MainMenu.Account>();
        account.accountName = Label(window.transform, "Nick");
        account.accountLevel = Label(window.transform, "Level");
        account.accountLevel.gameObject.Add<Animation>();
        account.expBar = Picture(window.transform, "Exp");
        account.newLevelAudio = Assets.Clip("NewLevel");
        account.awardsContainer = Node("Awards", window.transform).transform;
        account.awardObject = Prefab("Award");
        Label(account.awardObject.transform, "Title");
        Label(account.awardObject.transform, "Value");
        account.gameContainer = Node("Race", window.transform);
        Button(account.gameContainer.transform, "Continue", account, "Continue");
        account.highscoreObject = Button(account.gameContainer.transform, "Highscore", account, "LoadHighscore");
        if (ui != null)
            Button(account.gameContainer.transform, "Next section", ui, "NextSection");
        account.menuContainer = Node("Menu", window.transform);
        Button(account.menuContainer.transform, "Log out", account, "Logout");
        Button(account.menuContainer.transform, "Close", account, "Quit");
        // The prefab name is built from the window name, giving AccountHighscore in the menu and
        // GameAccountHighscore in the game, so the two highscore pages get separate entries.
        var highscore = Prefab(name + "Highscore");
        HighscoreTable(highscore.Add<Highscore>());
        account.highscorePage = highscore;
        return window;
    }

    static GameObject ConfirmDialogPrefab()
    {
        var dialog = Prefab("ConfirmDialog").Add<ConfirmDialog>();
        dialog.titleText = Label(dialog.transform, "Title");
        dialog.descriptionText = Label(dialog.transform, "Description");
        Button(dialog.transform, "Yes", dialog, "OnConfirm");
        Button(dialog.transform, "No", dialog, "OnCancel");
        return dialog.gameObject;
    }

    static GameObject GaragePrefab()
    {
        var window = Prefab("Garage");
        var garage = window.Add<Garage>();
        var t = garage.transform;
        garage.nameText = Label(t, "Name");
        garage.maxSpeedText = Label(t, "MaxSpeed");
        garage.accelerationText = Label(t, "Acceleration");
        garage.motorText = Label(t, "Motor");
        garage.drivetrainText = Label(t, "Drivetrain");
        // The false and true arguments make the same Change handler step back or forward.
        Button(t, "Previous", garage, "Change", false);
        Button(t, "Next", garage, "Change", true);
        var action = Button(t, "Skins", garage, "ShowSkinSelectionWindow");
        // The garage keeps the Skins button's label text as its action button.
        garage.button = new MainMenu.GarageWindow.Button { text = action.GetComponentInChildren<Text>() };
        garage.selectButton = Button(t, "Select", garage, "SelectCar");
        // The Select button starts hidden.
        garage.selectButton.SetActive(false);
        garage.stock = new MainMenu.GarageWindow.Stock
        {
            platformPrefab = Prefab("Platform", false),
            carColorHolderParent = Node("Colors", t).transform,
            carColorHolderPrefab = ColorHolderPrefab()
        };

        garage.skinSelectionWindow = Prefab("SkinSelection");
        var selection = garage.skinSelectionWindow.Add<SkinSelection>();
        Button(garage.skinSelectionWindow.transform, "Previous skin", selection, "Change", false);
        Button(garage.skinSelectionWindow.transform, "Next skin", selection, "Change", true);
        var set = Button(garage.skinSelectionWindow.transform, "Set skin", selection, "SetSkin");
        selection.button = new MainMenu.GarageWindow.Button { text = set.GetComponentInChildren<Text>() };
        return window;
    }

    static GameObject ColorHolderPrefab()
    {
        var holder = Prefab("ColorHolder").Add<CarColorHolder>();
        // The cast holds because Node makes UI objects by default, and those carry a
        // RectTransform.
        holder.colorsContainer = (RectTransform)Node("Swatches", holder.transform).transform;
        var swatch = Node("Swatch", holder.colorsContainer);
        var color = swatch.Add<CarColor>();
        color.frameImage = swatch.Add<Image>();
        color.primaryImage = Picture(swatch.transform, "Primary");
        color.secondaryImage = Picture(swatch.transform, "Secondary");
        // The holder has one swatch, and clicking it passes that swatch to ColorCar.
        On(swatch, EventTriggerType.PointerClick, holder, "ColorCar", color);
        holder.availableColors = new[] { color };
        return holder.gameObject;
    }

    static GameObject ShopPrefab()
    {
        var window = Prefab("Shop");
        var shop = window.Add<Shop>();
        shop.descriptionObject = Label(shop.transform, "Description", "Buy this skin, or every skin at once.").gameObject;
        // The button order is Buy skin, Buy all skins, Restore purchases.
        shop.buttons = new[] { Button(shop.transform, "Buy skin", shop, "BuySkin"), Button(shop.transform, "Buy all skins", shop, "BuyAllSkins"), Button(shop.transform, "Restore purchases", shop, "RestorePurchases") };
        return window;
    }

    static GameObject SignInPrefab()
    {
        // One loading window is shared by the helpers of the sign-in, sign-up and reset windows.
        var loading = Prefab("AccountLoading").Add<LoadingWindow>();
        loading.text = Label(loading.transform, "Status");

        var signIn = Prefab("SignIn").Add<SignInWindow>();
        signIn.accountHelper = signIn.gameObject.Add<AccountHelper>();
        signIn.accountHelper.loadingWindow = loading.gameObject;
        signIn.email = Field(signIn.transform, "Email", "Your email");
        signIn.password = Field(signIn.transform, "Password", "Your password");
        Button(signIn.transform, "Sign in", signIn, "SignIn");
        Button(signIn.transform, "Sign up", signIn, "OpenSignUpWindow");
        Button(signIn.transform, "Reset password", signIn, "OpenResetPasswordWindow");
        Button(signIn.transform, "Close", signIn, "Quit");

        var signUp = Prefab("SignUp").Add<SignUpWindow>();
        signUp.accountHelper = signUp.gameObject.Add<AccountHelper>();
        signUp.accountHelper.loadingWindow = loading.gameObject;
        signUp.nick = Field(signUp.transform, "Nick", "Shown in the highscores");
        signUp.resetPasswordFields = Fields(signUp.transform);
        Button(signUp.transform, "Sign up", signUp, "SignUp");
        Button(signUp.transform, "Close", signUp, "Quit");
        // The sign-up and reset windows are prefabs reached only through these fields of the
        // sign-in window.
        signIn.singUpWindow = signUp.gameObject;

        var reset = Prefab("ResetPassword").Add<ResetPasswordWindow>();
        reset.accountHelper = reset.gameObject.Add<AccountHelper>();
        reset.accountHelper.loadingWindow = loading.gameObject;
        reset.resetPasswordFields = Fields(reset.transform);
        Button(reset.transform, "Reset password", reset, "ResetPassword");
        Button(reset.transform, "Close", reset, "Quit");
        signIn.resetPasswordWindow = reset.gameObject;
        return signIn.gameObject;
    }

    /// <summary>
    /// Each call builds four new fields under the given parent.
    /// </summary>
    static ResetPasswordFields Fields(Transform parent) => new ResetPasswordFields
    {
        email = Field(parent, "Email", "Your email"),
        password = Field(parent, "Password", "At least 6 characters"),
        confirmPassword = Field(parent, "Confirm password", "The password again"),
        birthDate = Field(parent, "Birth date", "Such as 2000-01-31")
    };

    static void Game()
    {
        var canvas = Canvas();
        // The race steers with the axes, so the game scene's menu navigation starts switched off.
        GameObject.Find("EventController").GetComponent<AxisInput>().enabled = false;
        var ui = Node("UI", null, false).Add<UI.UI>();
        // The canvas serves both as the UI's canvas and as the container its windows open in.
        ui.canvas = ui.windowsContainer = canvas;
        var hud = Node("HUD", canvas);
        ui.hudPage = hud;
        ui.speedText = Label(hud.transform, "Speed");
        ui.timeText = Label(hud.transform, "Time");
        ui.damageBar = Picture(hud.transform, "Damage");
        // The damage bar starts empty, so Show prints it with fill 0.00.
        ui.damageBar.fillAmount = 0;

        var controller = Node("Controller", null, false).Add<Controller>();
        var go = controller.gameObject;
        controller.timer = go.Add<Timer>();
        controller.ghost = go.Add<Ghost>();
        controller.audioController = go.Add<AudioController>();
        controller.control = go.Add<global::Control>();
        // The HUD's Pause button and the pause page's Resume button call the same Pause method.
        Button(hud.transform, "Pause", controller, "Pause");
        ui.pausePage = Prefab("Pause");
        Label(ui.pausePage.transform, "Title", "Pause");
        Button(ui.pausePage.transform, "Resume", controller, "Pause");
        Button(ui.pausePage.transform, "Quit", ui, "Quit");

        var summary = Prefab("Summary").Add<Summary>();
        // Five medal sprites with NoMedal first, one more than the menu's medal images.
        summary.medals = new[] { "NoMedal", "Bronze", "Silver", "Gold", "Platinum" }.Select(Assets.Sprite).ToArray();
        summary.medalImage = Picture(summary.transform, "Medal");
        summary.recordText = Label(summary.transform, "Record");
        summary.timeText = Label(summary.transform, "Time");
        summary.newHighscoreAudio = Assets.Clip("NewRecord");
        Button(summary.transform, "Continue", summary, "End");
        ui.summaryWindow = summary.gameObject;
        ui.accountWindow = AccountPrefab("GameAccount", ui);
        var loading = Prefab("GameLoading").Add<LoadingWindow>();
        loading.text = Label(loading.transform, "Status");
        ui.loadingWindow = loading.gameObject;

        var camera = Node("Camera", null, false);
        // The camera, its controller and the mini map all start disabled.
        camera.Add<UnityEngine.Camera>().enabled = false;
        controller.cameraController = camera.Add<CameraController>();
        controller.cameraController.enabled = false;
        var miniMap = Node("MiniMap", null, false).Add<MiniMap>();
        miniMap.enabled = false;
        miniMap.camera = Node("MiniMapCamera", miniMap.transform, false).transform;

        var start = Node("RaceStart", null, false).Add<RaceStart>();
        start.controller = controller;
        start.miniMap = miniMap;
        CarTemplate(start);
        // This runs after CarTemplate, because CarTemplate is what creates the CarAudio on the
        // car.
        controller.audioController.carAudio = start.carAudio;
        FillSelfFields();
    }

    /// <summary>The car that CarCreator fills with a model: body collider, four wheel colliders and the effects.</summary>
    static void CarTemplate(RaceStart start)
    {
        var root = Node("Car", null, false);
        var template = start.template = root.Add<CarTemplate>();
        // The template's transform is assigned explicitly because FillSelfFields only fills fields
        // that are still null.
        template.transform = root.transform;
        template.car = root.Add<Car>();
        template.car.enabled = false;
        template.rigidbody = root.Add<Rigidbody>();
        // All position and rotation axes of the body start frozen, and the Car component starts
        // disabled.
        template.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        start.carLight = root.Add<CarLight>();
        start.carLight.brakeLights = new Material("BrakeLights");
        start.carLight.reverseLights = new Material("ReverseLights");
        start.carAudio = root.Add<CarAudio>();
        start.carAudio.audioSource = root.Add<AudioSource>();

        template.colliders = Node("Colliders", root.transform, false).transform;
        template.bodyCollider = Node("Body", template.colliders, false).Add<BoxCollider>();
        template.models = Node("Models", root.transform, false).transform;
        template.wheelModels = Node("WheelModels", root.transform, false).transform;
        // Four wheels under Colliders, each with a WheelCollider and an Effects child.
        template.wheels = Enumerable.Range(0, 4).Select(i =>
        {
            var go = Node("WheelCollider" + i, template.colliders, false);
            var wheel = go.Add<Wheel>();
            wheel.collider = go.Add<WheelCollider>();
            wheel.effectsContainer = Node("Effects", go.transform, false).transform;
            return wheel;
        }).ToArray();
        // Parallel to wheels: entry i is the transform of wheel i's collider.
        template.wheelsColliders = template.wheels.Select(w => w.collider.transform).ToArray();
        template.cameraPoint = Node("CameraPoint", root.transform, false).transform;
        template.cameraPoint.localPosition = new Vector3(0, 1.6f, -4.5f);
        template.spotLight = Prefab("SpotLight", false);
        template.tireTrail = Prefab("TireTrail", false);
        template.tireTrail.Add<TrailRenderer>();
        template.smoke = Prefab("Smoke", false);
        template.smoke.Add<ParticleSystem>();
    }

    /// <summary>A straight road between barriers, the start point and the finish trigger.</summary>
    static void Map()
    {
        float length = Assets.trackLength;
        var road = Node("Road", null, false);
        // The road is centred halfway along the track and is 40 longer than it, so with a length
        // of 250 it runs from z -20 to z 270.
        road.transform.localPosition = new Vector3(0, -0.05f, length / 2);
        road.Add<MeshRenderer>().size = new Vector3(12, 0.1f, length + 40);
        foreach (var side in new[] { -1, 1 })
        {
            var barrier = Node(side < 0 ? "BarrierLeft" : "BarrierRight", null, false);
            // Barriers 1 wide centred at x ±6.5 have inner faces at ±6, the edges of the 12 wide
            // road.
            barrier.transform.localPosition = new Vector3(side * 6.5f, 0, length / 2);
            barrier.Add<BoxCollider>().size = new Vector3(1, 2, length + 40);
        }
        // Car.Set adds 90 degrees on X and 180 on Y, so the car stands level facing along the road.
        Node("StartPoint", null, false).transform.localRotation = Quaternion.Euler(-90, 180, 0);
        var finish = Node("Finish", null, false);
        // The finish trigger is centred at z equal to the track length, across the full road
        // width.
        finish.transform.localPosition = new Vector3(0, 0, length);
        var trigger = finish.Add<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(12, 4, 2);
        finish.Add<FinishLine>();
    }

    /// <summary>A car model on a turntable for Studio.PhotoMaker, and UI elements for UnityOnly.UIDataViewer.</summary>
    static void Studio()
    {
        var turntable = Node("Turntable", null, false);
        // The turntable gets a copy of the first car's first skin model.
        Object.Instantiate(Assets.cars[0].skins[0].model.gameObject, turntable.transform);
        Node("PhotoMaker", null, false).Add<Studio.PhotoMaker>();
        var canvas = Node("Canvas");
        var panel = Node("Panel", canvas.transform);
        // Only the panel is positioned here, and its badge is its first child.
        panel.transform.localPosition = new Vector3(960, 540);
        ((RectTransform)panel.transform).sizeDelta = new Vector2(800, 400);
        panel.Add<Image>();
        var badge = Node("Badge", panel.transform);
        ((RectTransform)badge.transform).sizeDelta = new Vector2(200, 100);
        badge.Add<Image>();
        var viewer = Node("UIDataViewer", canvas.transform).Add<UnityOnly.UIDataViewer>();
        Label(viewer.transform, "Size");
    }
}

/// <summary>
/// Begins the menu scene's account menu control, as the player does at each load of the menu: in the
/// second frame, once the stored account has signed in at the game's start.
/// </summary>
class AccountMenuStart : MonoBehaviour
{
    /// <summary>
    /// Yielding null once delays Begin by one frame. The canvas is found by the name "Canvas",
    /// which the menu's Canvas builder gives it.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        yield return null;
        GetComponent<AccountMenu>().Begin(GameObject.Find("Canvas").transform);
    }
}
