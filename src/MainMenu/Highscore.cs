/*
 * Highscore window for the current map. On open, it requests the table through the game's or the
 * menu's connection-status UI. When the player is signed in and has played the map, the request
 * also submits their record. The response fills ten rows, which are created on the first show, and
 * highlights the row whose name matches the signed-in nick.
 */
using Common;
using Common.Account;
using Common.Server.Web;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	public class Highscore : Window
    {
        [Header("Highscore")]
        public Transform container;
        public GameObject row, returnField;
        private bool highscoreTableLoaded;

        protected override void OnOpen()
        {
            Func<IConnectionController> openConnectionStatus;
            // In game, the connection status comes from Library.ui; in the menu, it comes from
            // Menu.
            if (IsGame)
                openConnectionStatus = Library.ui.OpenConnectionStatus;
            else
                openConnectionStatus = Menu.OpenConnectionStatus;

            Request request = new Request(openConnectionStatus)
            {
                onComplete = Show
            };

            Progress.Map map = Info.Map;
            // A record is submitted only when one can exist for this account; otherwise the table
            // is only read.
            if (VoxelAccount.isSignedIn && map.IsPlayed)
                ServerHelper.SetAndGetHighscore(request, Info.MapId, map.Record);
            else
                ServerHelper.GetHighscore(request, Info.MapId);
            
            // The return field is only switched on here and is never switched off, so in the menu
            // it stays in its prefab state.
            if (IsGame)
                returnField.SetActive(true);
        }

        private void Show(Response response)
        {
            // Ten rows are instantiated once; later opens rewrite the same rows instead of adding
            // more.
            if (!highscoreTableLoaded)
            {
                for (int i = 0; i < 10; i++)
                    Instantiate(row, container);

                highscoreTableLoaded = true;
            }

            Write(response);
        }

        private void Write(Response response)
        {
            Parser parser = response.Parser;
            bool isLoggedIn = VoxelAccount.isSignedIn;

            // Rows are read from children 1 to 10, so child 0 is skipped and the ten created rows
            // must follow it.
            for (int position = 1; position <= 10; position++)
            {
                TableRowScore rowScore = container.GetChild(position).GetComponent<TableRowScore>();
                // Each row consumes three reads in order: the place, the time and then the rest of
                // the line as the name.
                rowScore.place.text = parser.Paragraph;
                string time = parser.Paragraph;
                // An empty time leaves the cell blank; otherwise it is parsed as an int score and
                // formatted by Timer.ConvertScoreToMinutes.
                if (!string.IsNullOrEmpty(time))
                    rowScore.time.text = Timer.ConvertScoreToMinutes(int.Parse(time));
                else
                    rowScore.time.text = "";

                // Taking the rest of the line lets names contain spaces, and the name is compared
                // exactly with the signed-in nick.
                string name = parser.GetTheRestOfLine();
                rowScore.name.text = name;
                // Outside the game, rows that aren't the player's are reset to white to clear
                // an earlier highlight, also after logging out.
                if (isLoggedIn && name == VoxelAccount.nick)
                    rowScore.Background.color = UIEffect.effect.selectionColor.image;
                else if (!IsGame)
                    rowScore.Background.color = Color.white;
            }
        }
    }
}
