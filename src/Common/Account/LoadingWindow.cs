/*
 * Acts as the status display for a request: it shows percentage progress, closes itself when the
 * request finishes and shows connection errors as toasts.
 */
using Common.Server.Web;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Account
{
    public class LoadingWindow : Window, IConnectionController
    {
        public override Attribute Attributes => Attribute.doNotEnableInteractable | Attribute.drawComponents;
        public Text text;

        public void CloseConnectionStatus()
        {
            // A click on the blocker may have closed the window already.
            if (IsOpen) Quit();
        }

        public void ThrowConnectionError(string error) => Toast.Show(error);

        /// <summary>
        /// After rounding, a progress of 0.456 becomes "Loading 46%".
        /// </summary>
        public void UpdateConnectionStatus(float progress) => text.text = $"Loading {Mathf.Round(progress * 100)}%";
    }
}
