/*
 * Runs the main menu scene through a WindowsController. The player moves from map type to map to
 * map section, and then through the garage, an optional car-ghost window and a one-time tutorial
 * prompt before the game scene loads. mapSelectionGoal, set from the chosen map type, decides
 * whether choosing a section leads to highscores or to play, and which overlay is drawn over each
 * tile. AddFields puts medal counts or time records over the enabled tiles and stores them by grid
 * name, so that the close event can destroy them. The class also acts as the connection status
 * controller, showing the loading window, its progress and any errors.
 */
using System.Collections.Generic;
using Common.Account;
using Common.Server;
using Common.Server.Web;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
    public class MainMenu : MonoBehaviour, IConnectionController
    {
        /// <summary>
        /// ShowMapTypes casts the tile id to this enum, so the order must stay Camapign, Highscore,
        /// FreeRide to match ids 0, 1 and 2.
        /// </summary>
        public enum MapSelectionGoal { Camapign, Highscore, FreeRide }
        [Header("State")]
        public MapSelectionGoal mapSelectionGoal;
        [Header("Requirement")]
        public GameObject appController;
        public Transform canvas;
        public GameObject returnObject;
        public Window mainWindow;
        public Text dailyRewardsText;
        public AppShopController appShopController;
        private WindowsController windowsController;
        [Header("Communique")]
        public Communique communiqueWindow;
        [Header("Highscore")]
        public Window highscoreWindow;
        [Header("Map")]
        public Tile[] maps;
        public GridLayoutGroup mapsGroup;
        [Header("MapType")]
        public Tile[] mapTypes;
        public GridLayoutGroup mapTypesGroup;
        [Header("MapSection")]
        public Tile[] mapSections;
        public GridLayoutGroup mapSectionsGroup;
        public Image mapPreview;
        [Header("Medal")]
        public GameObject medalContainer;
        public GameObject medalObject;
        public Sprite[] medalImages;
        [Header("Medals")]
        public GameObject medalsContainer;
        /// <summary>
        /// Overlay objects added by AddFields, keyed by grid group name so they can be destroyed
        /// when the window holding that grid closes.
        /// </summary>
        private Dictionary<string, GameObject[]> fields = new Dictionary<string, GameObject[]>();
        [Header("Options")]
        public Window optionsWindow;
        /// <summary>
        /// Null unless SetPointerController has installed a mouse controller; Update advances it
        /// every frame while it is set.
        /// </summary>
        private PointerController pointerController;
        [Header("Server")]
        public Loading loadingWindow;
        [Header("Special Window")]
        public GameObject accountWindow;
        public GameObject confirmDialogWindow;
        public Gameplay gameplayWindow;
        public GameObject garageWindow;
        public GraphicSettings graphicWindow;
        public GameObject loginWindow;
        public GameObject loadSaveDialogWindow;
        public GameObject shopWindow;
        public GameObject signInWindow;
        [Header("Time Record")]
        public GameObject timeRecordContainer;

        /// <summary>
        /// The cast is unchecked, so asking for a type the last window does not have throws
        /// InvalidCastException.
        /// </summary>
        public T GetLastWindow<T>() where T : Window => (T) windowsController.LastWindow;

        #region Start
        private void Start()
        {
            appShopController = new AppShopController(this);

            // Set-up for the first scene only; when the menu is loaded again, the else branch
            // further down rebuilds the selection chain from Info instead.
            if (Scene.IsFirstScene) {
                Instantiate(appController);

                if (Control.IsTouch(Preference.control))
                    InputUI.EventController.Lock();

                RequirementLevelAssigner.Assign(Library.stock.cars);
                Music.EnableMusic();
                Quality.Set();
            }

            windowsController = new WindowsController(this, canvas, BlockerController.main, true);

            // Every opened window becomes the input page and sets whether the return button shows;
            // every closed window has its tile overlays destroyed.
            windowsController.SetEvents(new WindowsController.Events {
                onOpen = (window) => {
                    InputUI.EventController.SwitchPage(window.GameObject);
                    returnObject.SetActive(windowsController.IsReturnable);
                },
                onClose = (window) => {
                    DestroyWindowFields(window.GameObject);
                }
            });

            windowsController.Open(mainWindow);

            if (Scene.IsFirstScene) {
                // Login is offered only when no account exists and the run id is below 2.
                if (!VoxelAccount.Exists && AppController.RunId < 2)
                    ShowLoginWindow();

                // The remaining reward count is loaded before SetLeftDailyRewards works from the
                // last-played time and calls back to refresh the label.
                Progress.leftDailyRewards = Storage.Get(ByteCell.LeftDailyRewards);
                Progress.SetLeftDailyRewards(Storage.Get(StringCell.LastPlayed), UpdateDailyRewards);
            } else {
                // Info.freeRide maps back to goal 2 (FreeRide) or 0 (campaign), so a highscore
                // goal is not restored here.
                ShowMapTypes(Info.freeRide ? 2 : 0);
                ShowMaps(Info.mapType);
                ShowMapSections(Info.map);
            }

            InputUI.EventController.OnCancel(Return);

            UpdateDailyRewards();
            FPSLimit.Set30();
            AdsController.OnBeginLevel();
        }
        #endregion

        #region Update
        void Update()
        {
            // While the event controller is locked, as set for touch controls, Escape and joystick
            // button 1 are read directly to go back.
            if (InputUI.EventController.locked) {
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
                    Return();
            }

            if (pointerController != null)
                pointerController.Update();
        }
        #endregion

        #region Show
        public void ShowCommunique(string text) => windowsController.Open(communiqueWindow).SetMessage(text);

        public void ShowInfo() => ShowCommunique("Hi!\nWe have bad news. All old accounts have been lost. Please create a new one.\n\nSorry for the trouble!");

        public void LoadHighscore() => windowsController.Open(highscoreWindow);
        #endregion

        #region LoadMap
        private void LoadMap()
        {
            ShowCommunique("Loading");
            // Input is disabled so that no menu action fires while the game scene loads.
            InputUI.EventController.Disable();
            FPSLimit.Set();
            Scene.Load(SceneName.Game);
        }
        #endregion

        #region Map
        public void ShowMaps(int mapType)
        {
            Info.mapType = mapType;
            WindowShow(mapsGroup.GetComponent<Window>());
            // Map type 0 leaves the preview upright and type 1 turns it by 180 degrees.
            mapPreview.transform.rotation = Quaternion.Euler(0, 0, 180 * mapType);
            SetMapsAvailability();

            // Only the campaign shows medal totals; each map's total sums all of its sections.
            if (mapSelectionGoal == MapSelectionGoal.Camapign) {
                AddFields(mapsGroup, maps, medalsContainer, (g, i) => {
                    var medals = PrepareCountMedals();
                    CountMedals(medals, mapType, i);
                    WriteMedals(medals, g);
                });
            }
        }

        private void SetMapsAvailability()
        {
            // Only the first Engine.Map.amount tiles are checked. A tile changes only when its
            // lock state differs from its enabled state, and a locked tile gets the 512x256
            // placeholder image.
            var size = Engine.Map.amount;
            var photo = UIEffect.effect.GetImage("512x256");

            for (int id = 0; id < size; id++) {
                var tile = maps[id];
                var state = Progress.IsMapUnlocked(Info.mapType, id);

                if (state != tile.Enabled) {
                    tile.ChangeImage(state ? Library.stock.maps[id].landInfo.photo : photo);
                    tile.ChangeState(state);
                }
            }
        }
        #endregion

        #region MapType
        public void ShowMapTypes(int id)
        {
            WindowShow(mapTypesGroup.GetComponent<Window>());
            // Free ride is derived from the goal before any map is chosen, and later steps read it
            // from Info.
            mapSelectionGoal = (MapSelectionGoal)id;
            Info.freeRide = mapSelectionGoal == MapSelectionGoal.FreeRide;

            if (mapSelectionGoal == MapSelectionGoal.Camapign) {
                AddFields(mapTypesGroup, mapTypes, medalsContainer, (g, i) => {
                    var medals = PrepareCountMedals();
                    CountMedals(medals, i);
                    WriteMedals(medals, g);
                });
            }
        }
        #endregion

        #region MapSection
        public void OnMapSectionEnter(Tile tile)
        {
            tile.OnPointerEnter();

            if (mapSelectionGoal == MapSelectionGoal.Highscore)
                return;

            // In highscore mode hovering does not pick a section; SelectMapSection sets it on
            // click.
            Info.mapSection = tile.GetIndex(mapSections);
            mapPreview.sprite = Library.stock.SelectedMap.previews[Info.mapSection];
        }

        public void SelectMapSection(int mapSection)
        {
            Info.mapSection = mapSection;

            if (mapSelectionGoal == MapSelectionGoal.Highscore) {
                LoadHighscore();
                return;
            }

            ShowGarageWindow();
            // The garage's return handler continues forward instead of going back. In campaign,
            // with carGhost at or above Your, it opens the ghost window, whose own handler
            // finishes the choice; otherwise it finishes at once. Returning false stops
            // CompleteAction from also calling Return.
            GetLastWindow<Window>().onReturn = () => {
                // The ghost window is offered only in campaign with a setting at or above Your.
                if (mapSelectionGoal == MapSelectionGoal.Camapign && Preference.carGhost >= Preference.CarGhost.Your) {
                    GetGameplay().ShowCarGhostWindow();
                    GetLastWindow<Window>().onReturn = () => {
                        ShowMapTypeSelectionCompleted();
                        return false;
                    };
                    return false;
                }

                ShowMapTypeSelectionCompleted();
                return false;
            };
        }

        public void ShowMapSections(int map)
        {
            Info.map = map;
            // The view is rebuilt before the window opens, so the tiles already have the mode's
            // size and the preview has its first sprite.
            UpdateMapSectionsView();
            WindowShow(mapSectionsGroup.transform.parent.GetComponent<Window>());

            // Free ride gets no overlay on its sections.
            if (mapSelectionGoal == MapSelectionGoal.Highscore)
                AddFields(mapSectionsGroup, mapSections, timeRecordContainer, WriteTimeRecord);
            else if (mapSelectionGoal == MapSelectionGoal.Camapign)
                AddFields(mapSectionsGroup, mapSections, medalContainer, ShowMedal);
        }

        private void UpdateMapSectionsView()
        {
            var showHighscore = mapSelectionGoal == MapSelectionGoal.Highscore;

            // Hovering the first section makes it the default and sets the preview sprite.
            if (!showHighscore)
                OnMapSectionEnter(mapSections[0]);

            // The preview is enabled exactly when the play layout is active, so it equals
            // showHighscore only when the layout must switch; otherwise nothing is rebuilt.
            if (mapPreview.enabled != showHighscore)
                return;

            var size = new Vector2(768, 0);
            int position;
            GridLayoutGroup.Axis startAxis;

            // The highscore layout uses 768x384 cells laid horizontally at x 0 with no preview;
            // the play layout uses 768x128 cells in a column moved to x -416, beside the preview.
            if (showHighscore) {
                size.y = 384;
                position = 0;
                startAxis = GridLayoutGroup.Axis.Horizontal;
                mapPreview.enabled = false;
            } else {
                size.y = 128;
                position = -416;
                startAxis = GridLayoutGroup.Axis.Vertical;
                mapPreview.enabled = true;
            }

            // The cell size also names the placeholder image, e.g. "768x384".
            var file = size.x + "x" + size.y;
            var photo = UIEffect.effect.GetImage(file);

            foreach (var tile in mapSections)
                tile.UpdateSize(size, file, photo);

            mapSectionsGroup.transform.localPosition = new Vector3(position, 0);
            mapSectionsGroup.startAxis = startAxis;
            mapSectionsGroup.cellSize = size;
        }

        private void ShowMedal(GameObject gameObject, int id)
        {
            var parent = gameObject.transform;
            // ToInt gives how many medals the section earned, and that many leading sprites are
            // shown, so medalImages needs at least that many entries.
            var medalSize = Progress.Maps[Info.mapType, Info.map, id].medal.ToInt();

            for (var medalId = 0; medalId < medalSize; medalId++)
                Instantiate(medalObject, parent).GetComponent<Image>().sprite = medalImages[medalId];
        }

        private void CountMedals(int[] result, int mapType)
        {
            for (var mapId = 0; mapId < Engine.Map.amount; mapId++)
                CountMedals(result, mapType, mapId);
        }

        private void CountMedals(int[] result, int mapType, int mapId)
        {
            for (var section = 0; section < Engine.Map.sectionAmount; section++)
                CountMedals(result, mapType, mapId, section);
        }

        /// <summary>
        /// Adds the section's medal array into result element by element, so every call that shares
        /// one array adds to the same totals.
        /// </summary>
        private void CountMedals(int[] result, int mapType, int mapId, int section) => ArrayUtils.SumValues(result, Progress.Maps[mapType, mapId, section].medal.ToArray());

        private int[] PrepareCountMedals() => new int[Engine.medalsAmount];

        private void WriteMedals(int[] result, GameObject gameObject)
        {
            var texts = gameObject.GetComponentsInChildren<Text>();
            // The texts are filled in reverse; e.g. with three texts and totals {5, 2, 1} they
            // read 1, 2, 5 from first to last, so result needs at least as many entries as there
            // are texts.
            for (int i = texts.Length - 1, r = 0; i >= 0; i--, r++)
                texts[i].text = result[r].ToString();
        }
        #endregion

        #region Options
        public void ShowOptions() => WindowShow(optionsWindow);
        #endregion

        #region PointerController
        public void RemovePointerController() => pointerController = null;

        public void SetPointerController(IInputController inputController) => pointerController = new MouseController(inputController);
        #endregion

        #region Connection

        #region IConnectionController
        public IConnectionController OpenConnectionStatus()
        {
            windowsController.Open(loadingWindow);
            // Returning itself lets the caller send progress, errors and the close through this
            // same object.
            return this;
        }

        /// <summary>
        /// Closes the last window, which should be the loading window opened by
        /// OpenConnectionStatus.
        /// </summary>
        public void CloseConnectionStatus() => windowsController.CloseLastOne();

        public void ThrowConnectionError(string error) => ShowCommunique(error);

        public void UpdateConnectionStatus(float progress) => loadingWindow.UpdateStatus(progress);
        #endregion

        #endregion

        #region Show

        #region Special Window
        public Gameplay GetGameplay()
        {
            // These are shared scene objects, so each is bound to this controller before it is
            // handed out.
            gameplayWindow.SetWindowsController(windowsController);
            return gameplayWindow;
        }

        public GraphicSettings GetGraphicSettings()
        {
            graphicWindow.SetWindowsController(windowsController);
            return graphicWindow;
        }

        public void CreateWindow(GameObject gameObject) => windowsController.Create(gameObject);

        public static void DestroyWindow(Window window)
        {
            // The window is closed before its object is destroyed, so close handling still runs.
            window.Close();
            Destroy(window.gameObject);
        }
        #endregion

        #region Account
        public void ShowAccountWindow(bool mapEnd)
        {
            // From the menu, a player who is not signed in is sent to login with input suspended,
            // and closing the login resumes it; at the end of a map the account is shown without
            // this check.
            if (!mapEnd && !VoxelAccount.isSignedIn) {
                InputUI.EventController.Suspend();
                ShowLoginWindow();
                return;
            }

            windowsController.Create<Account>(accountWindow)
                .ShowAccount(mapEnd, Exp.Get());
        }
        #endregion

        #region LoadSaveDialog
        public void ShowLoadSaveDialog(Parser parser) => windowsController.Create<LoadSaveDialog>(loadSaveDialogWindow).SetParser(parser);
        #endregion

        #region ConfirmDialog
        public void ShowConfirmDialog(ConfirmDialog.Data data) => windowsController.Create<ConfirmDialog>(confirmDialogWindow).SetAction(data);
        #endregion

        #region Gameplay
        public void ShowGameplayWindow() => CreateWindow(gameplayWindow.gameObject);
        #endregion

        #region Garage
        public void ShowGarageWindow() => CreateWindow(garageWindow);
        #endregion

        #region Graphic
        public void ShowGraphicWindow() => CreateWindow(graphicWindow.gameObject);
        #endregion

        #region Login
        /// <summary>
        /// Login gets its own WindowsController on the same canvas, separate from the menu's
        /// windowsController.
        /// </summary>
        public void ShowLoginWindow() => new WindowsController(this, canvas, BlockerController.main)
                .Create<SignInWindow>(signInWindow).accountHelper.SetOnClose(InputUI.EventController.Resume);
        #endregion

        #region Shop
        public void ShowShop(GarageWindow.SkinChooser garage) => windowsController.Create<Shop>(shopWindow).SetGarage(garage);
        #endregion

        #region FillSlots
        private void AddFields(GridLayoutGroup gridGroup, Tile[] tiles, GameObject field, System.Action<GameObject, int> action)
        {
            // Each overlay is offset from the tile's origin by half a cell minus 16 on each axis;
            // e.g. 256x256 cells put it at (112, -112).
            var size = gridGroup.cellSize / 2;
            var startPosition = new Vector3(size.x - 16, -size.y + 16);
            var fields = new GameObject[tiles.Length];

            for (int i = 0; i < tiles.Length; i++) {
                var tile = tiles[i];

                // A disabled tile gets no overlay and leaves a null entry in the stored array.
                if (tile.Enabled) {
                    var gameObject = Instantiate(field, tile.transform);
                    fields[i] = gameObject;

                    gameObject.transform.localPosition = startPosition;
                    action.Invoke(gameObject, i);
                }
            }

            // Dictionary.Add throws if the grid name is already present, so the earlier overlays
            // for that grid must have been removed by DestroyWindowFields when its window closed.
            this.fields.Add(gridGroup.name, fields);
        }

        private void DestroyWindowFields(GameObject window)
        {
            // The overlays are kept under the name of the grid that the window holds.
            var name = window.GetComponentInChildren<GridLayoutGroup>(true)?.name;

            // A window with no grid, or whose grid has no stored overlays, is left alone.
            if (name == null || !fields.TryGetValue(name, out var windowFields))
                return;

            foreach (var field in windowFields)
                Destroy(field);

            fields.Remove(name);
        }

        public void WriteTimeRecord(GameObject gameObject, int id)
        {
            var map = Progress.Maps[Info.mapType, Info.map, id];

            // A section that has never been played keeps no record overlay; its entry in the
            // stored array still points to the destroyed object.
            if (map.IsPlayed) {
                gameObject.GetComponentInChildren<Text>().text = map.RecordAsString;
                return;
            }

            Destroy(gameObject);
        }
        #endregion

        #region WindowsController
        public GameObject GetCurrentWindow() => windowsController.LastWindow.GameObject;

        public void WindowShow(Window window) => windowsController.Open(window);

        public void Return() => windowsController.Return();

        public void CompleteAction(Window window)
        {
            // Return runs unless the window's onReturn handler returns false; with no handler it
            // always runs.
            if (window.onReturn?.Invoke() ?? true)
                Return();
        }
        #endregion

        #endregion

        #region DailyRewards
        public void UpdateDailyRewards() => dailyRewardsText.text = "Daily rewards: " + Progress.leftDailyRewards;
        #endregion

        #region Map
        private void ShowMapTypeSelectionCompleted()
        {
            // The tutorial prompt is shown only once, because the flag is set right after the
            // dialog opens; LoadMap is the dialog's second action, and the first opens the
            // tutorial video page.
            if (Storage.Get(BoolCell.VideoTutorialShown)) {
                LoadMap();
                return;
            }

            var data = new ConfirmDialog.Data(
                    "Tutorial",
                    "Would you like to watch a video tutorial?\n(Available anytime on youtube and highly recommended)",
                    () => Application.OpenURL("https://video.example/tutorial"),
                    LoadMap
                );

            ShowConfirmDialog(data);
            Storage.Set(BoolCell.VideoTutorialShown, true);
        }
        #endregion

        #region Application
        public void Quit() => Application.Quit();
        #endregion
    }
}
