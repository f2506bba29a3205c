/*
 * A static facade over the one instance stored in Awake, so every static call needs that instance
 * to exist first. HideAndWait hides the system cursor and starts a coroutine that polls the mouse
 * position every 0.1 seconds, showing the cursor again once it moves. Hide and Show clear
 * waitForMovement, which makes a running poll stop at its next check without showing the cursor.
 */
using UnityEngine;
using System.Collections;

public class CursorController : MonoBehaviour {
    #region Attributes

    private static CursorController _this;
    
    private bool waitForMovement = false;

    #endregion

    #region Events

    private void Awake() {
        _this = this;
    }

    #endregion
    
    #region Methods

    public static void Hide() {
        Cursor.visible = false;
        _this.waitForMovement = false;
    }

    public static void HideAndWait() {
        Hide();

        if (!_this.waitForMovement) {
            _this.StartCoroutine(_this.WaitForMovement());
        }
    }

    public static void Show() {
        Cursor.visible = true;
        _this.waitForMovement = false;
    }

    #endregion

    #region Coroutines

    private IEnumerator WaitForMovement() {
        waitForMovement = true;

        var wait = new WaitForSeconds(0.1f);
        var oldPosition = Input.mousePosition;

        while (waitForMovement && oldPosition == Input.mousePosition) {
            yield return wait;
        }

        if (waitForMovement) {
            CursorController.Show();
        }
    }

    #endregion
}
