/*
 * Message window whose text is set directly; visibility means its own GameObject is active,
 * whatever the state of its parents.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
    public class Communique : Window
    {
        [Header("Requirement")]
        public Text text;

        public void SetMessage(string message) => text.text = message;

        public bool IsVisible() => gameObject.activeSelf;
    }
}
