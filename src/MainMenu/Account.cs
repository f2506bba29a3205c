/*
 * Shows the player's account panel with nick, level and an experience bar, and at the end of a map
 * plays every pending award into that bar one after another. ShowAccount fills the header from the
 * given Exp, picks the in-game or menu layout and, on map end, calls ReceiveAwards. That starts a
 * coroutine on the UI controller, which adds each award to exp, animates the bar from the old
 * progress to the new one and plays the level-up effect when a level is gained. HideAccount clears
 * the pending awards and sets loop to false, which ends the running coroutine after its current
 * pause.
 */
using System.Collections;
using Common.Server.Web;
using InputUI;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
    public class Account : Window
    {
        public GameObject gameContainer;
        public GameObject menuContainer;
        private Exp exp;
        [Header("Account")]
        public Image expBar;
        public Text accountLevel;
        public Text accountName;
        public AudioClip newLevelAudio;
        [Header("Award")]
        public Transform awardsContainer;
        public GameObject awardObject;
        [Header("Highscore")]
        public GameObject highscorePage;
        public GameObject highscoreObject;
        /// <summary>
        /// Shared with the award coroutine as its stop signal: ReceiveAwards sets it to true before
        /// starting, and HideAccount sets it to false.
        /// </summary>
        private bool loop = true;

        private UI.UI UI => windowsController.controller as UI.UI;

        protected override void OnClose()
        {
            if (IsGame)
                HideAccount();
        }

        public void Continue()
        {
            Quit();

            // Quit runs in every case, but the record is sent only for a signed-in player in a
            // game that is not free ride.
            if (IsGame && VoxelAccount.isSignedIn && !Info.freeRide)
                ServerHelper.SetHighscore(new Request(), Info.MapId, Info.Map.Record);
        }

        public void HideAccount()
        {
            Info.awards.Clear();
            awardsContainer.DestroyAllChildren();
            loop = false;
        }

        private void SetNextLevel(int level)
        {
            accountLevel.GetComponent<Animation>().Play();
            Library.sound.Play(newLevelAudio);
            UpdateLevel(level);
        }

        #region Show
        public void ShowAccount(bool mapEnd, Exp exp)
        {
            accountName.text = VoxelAccount.nick;
            this.exp = exp;
            UpdateExp();
            gameContainer.SetActive(mapEnd);
            menuContainer.SetActive(!mapEnd);

            if (mapEnd) {
                highscoreObject.SetActive(!Info.freeRide);
                ReceiveAwards();
            }
        }

        private void UpdateLevel(int level)
        {
            accountLevel.text = level.ToString();
        }

        private void UpdateExp()
        {
            UpdateLevel(exp.level);
            UpdateExpBar(exp.Progress);
        }
        #endregion

        #region ExpBar
        private void UpdateExpBar(float progress)
        {
            expBar.fillAmount = progress;
        }
        #endregion

        #region ReceiveAwards
        public void ReceiveAwards()
        {
            // With no awards no coroutine is started, so the bar keeps the value set by
            // ShowAccount.
            var amount = Info.awards.Count;

            if (amount == 0)
                return;

            loop = true;
            UI.StartCoroutine(ReceiveAwards(amount));
        }

        IEnumerator ReceiveAwards(int amount)
        {
            // The count is fixed when the coroutine starts, so awards added to Info.awards later
            // are not played.
            for (int i = 0; i < amount; i++) {
                var award = Info.awards[i];
                var start = exp.Progress;

                if (exp.Add(award.value))
                    SetNextLevel(exp.level);

                var end = exp.Progress;
                var statistics = Instantiate(awardObject, awardsContainer).GetComponentsInChildren<Text>();
                statistics[0].text = award.text;
                statistics[1].text = "+" + award.value + " EXP";
                var progress = 0f;

                while (loop && progress < 1f) {
                    // Progress grows by 2 per second, so one award's sweep takes about half a
                    // second; e.g. with start 0.2 and end 0.6, progress 0.5 shows 0.4.
                    progress += Time.deltaTime * 2f;
                    UpdateExpBar(Mathf.Lerp(start, end, progress));
                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForSeconds(.5f);

                // Checked after the pause so that after HideAccount has cleared Info.awards the
                // loop exits instead of reading the next, now missing, award.
                if (!loop)
                    break;
            }
        }
        #endregion

        public void LoadHighscore() => windowsController.ReplaceLastOne(highscorePage);

        public void Logout()
        {
            VoxelAccount.LogOut();
            Quit();
        }
    }
}
