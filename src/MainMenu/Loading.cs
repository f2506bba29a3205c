/*
 * Loading window that shows progress as a rounded percentage, so 0.456 becomes 45.6, which rounds
 * to "Loading... 46%".
 */
using Common.Server.Web;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
    public class Loading : Window
    {
        [Header("Requirement")]
        public Text text;

        public void UpdateStatus(float progress)
        {
            text.text = "Loading... " + Mathf.Round(progress * 100) + "%";
        }
    }
}
