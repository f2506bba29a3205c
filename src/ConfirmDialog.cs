/*
 * Yes/no dialog filled from a Data object that holds a title, a description and two callbacks.
 * Each button handler first closes the window through Quit and only then runs the matching
 * callback. A callback that opens another window therefore does so after this one has closed.
 */
using System;
using UnityEngine.UI;

public class ConfirmDialog : Window {
    public Text titleText, descriptionText;

    private Data data;

    public void SetAction(Data data) {
        this.titleText.text = data.title;
        this.descriptionText.text = data.description;
        this.data = data;
    }

    public void OnConfirm() {
        Quit();
        data.onConfirm();
    }

    public void OnCancel() {
        Quit();
        data.onCancel();
    }


    public class Data {
        public readonly string title;
        public readonly string description;
        public readonly Action onConfirm;
        public readonly Action onCancel;

        public Data(string title, string description, Action onConfirm, Action onCancel) {
            this.title = title;
            this.description = description;
            this.onConfirm = onConfirm;
            this.onCancel = onCancel;
        }
    }
}
