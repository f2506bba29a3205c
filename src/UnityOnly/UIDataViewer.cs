/*
 * Each frame raycasts the UI at the mouse position and writes the sizeDelta of the first hit into
 * a child Text. The text is blank when nothing is hit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityOnly {
    public class UIDataViewer : MonoBehaviour {
        Text text;

        void Start() {
            text = GetComponentInChildren<Text>();
        }

        void Update() {
            var pointerEventData = new PointerEventData(EventSystem.current) {
                position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
            };
            var raycastResults = new System.Collections.Generic.List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, raycastResults);
            string textValue = "";

            // RaycastAll returns its results sorted, so index 0 is the frontmost hit; the cast
            // assumes the hit object has a RectTransform.
            if (raycastResults.Count > 0) {
                var raycastResult = raycastResults[0];
                var size = ((RectTransform)raycastResult.gameObject.transform).sizeDelta;
                textValue += "X: " + size.x + "\t\tY: " + size.y;
            }

            text.text = textValue;
        }
    }
}
