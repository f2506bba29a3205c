/*
 * When ScreenUtils.RatioAs16x9 is below 1, this makes the CanvasScaler on this object match width
 * only.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenScaler : MonoBehaviour {
    #region Events

    private void Awake() {
        if (ScreenUtils.RatioAs16x9 < 1f) {
            transform.GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }
    }

    #endregion
}
