using Common.Server.Web;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Account
{
    public class LoadingWindow : Window, IConnectionController
    {
        public override Attribute Attributes => Attribute.doNotEnableInteractable | Attribute.drawComponents;
        public Text text;

        public void CloseConnectionStatus() => Quit();

        public void ThrowConnectionError(string error) => Toast.Show(error);

        public void UpdateConnectionStatus(float progress) => text.text = $"Loading {Mathf.Round(progress * 100)}%";
    }
}
