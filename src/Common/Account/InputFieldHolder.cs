/*
 * Wraps an input field with a message line that goes back to its default message each time the
 * object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Common.Account
{
    public class InputFieldHolder : MonoBehaviour
    {
        public string defaultMessage;
        public InputField inputField;
        public Text messageText;
        public string Text { get => inputField.text; set => inputField.text = value; }

        private void OnEnable() => ShowDefaultMessage();

        public void ShowDefaultMessage() => ShowMessage(defaultMessage);

        public void ShowMessage(string message, bool error = false)
        {
            // Non-error messages take the colour of the first Text found on this object or its
            // children.
            messageText.color = error ? Color.red : GetComponentInChildren<Text>().color;
            messageText.text = message;
        }
    }
}
