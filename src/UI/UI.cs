using System.Collections;
using Common.Server.Web;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The game scene's pages (the HUD, with the pause page above it) and its windows (summary,
    /// account, highscore and loading). The menu loads once the last window closes.
    /// </summary>
    public class UI : PageController
    {
        [Header("HUD")]
        public GameObject hudPage;
        public Text speedText, timeText;
        public Image damageBar;
        [Header("Pause")]
        public GameObject pausePage;
        [Header("Windows")]
        public Transform windowsContainer;
        public GameObject summaryWindow, accountWindow, loadingWindow;
        private WindowsController windowsController;
        private bool leaving;

        private void Awake()
        {
            Library.ui = this;
            BeginPageController(hudPage);
        }

        private void Start()
        {
            windowsController = new WindowsController(this, windowsContainer, BlockerController.main);
            windowsController.SetEvents(new WindowsController.Events { onClose = window => StartCoroutine(LoadMenuWhenClosed()) });
        }

        public void RunUpdate()
        {
            speedText.text = Region.GetMeasure(Library.car.Speed);
            timeText.text = Library.controller.timer.GetTimeInMinutes().ToString();

            if (Input.GetKeyDown(KeyCode.Escape))
                Library.controller.Pause();
        }

        public void UpdateDamage(float damage) => damageBar.fillAmount = damage;

        public void ShowMenu() => CreatePurePage(pausePage);

        public void ShowSummary() => windowsController.Create(summaryWindow);

        public void ShowAccount(Exp exp)
        {
            // The account screen takes the summary's place, so closing it leaves no window.
            windowsController.TryCloseLastOne();
            windowsController.Create<MainMenu.Account>(accountWindow).ShowAccount(true, exp);
        }

        public IConnectionController OpenConnectionStatus() => windowsController.Create<Common.Account.LoadingWindow>(loadingWindow);

        /// <summary>
        /// Runs at the end of the frame, so a window replaced by another does not count as closed.
        /// </summary>
        private IEnumerator LoadMenuWhenClosed()
        {
            yield return new WaitForEndOfFrame();

            if (windowsController.IsEmpty && !leaving)
                LoadMenu();
        }

        private void LoadMenu()
        {
            leaving = true;
            Scene.Load(SceneName.Menu);
        }

        /// <summary>
        /// The pause page's quit.
        /// </summary>
        public void Quit()
        {
            Library.controller.OnQuit();
            LoadMenu();
        }

        public void NextSection()
        {
            if (!Info.IsNextMapExists() || !Progress.IsNextMapUnlocked())
                return;

            leaving = true;
            windowsController.TryCloseLastOne();
            Info.GetNextMap();
            Scene.Load(SceneName.Game);
        }
    }
}
