/*
 * One color swatch in the garage row. Its id is its sibling index, and SetColor tints both images
 * and then shows or hides the swatch according to its lock state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu.GarageWindow
{
    public class CarColor : MonoBehaviour
    {
        [Header("State")]
        public bool locked;
        [Header("Requirement")]
        public Image primaryImage;
        public Image secondaryImage;
        public Image frameImage;
        public new Transform transform;
        public GameObject gameObject;

        public int GetId()
        {
            return transform.GetSiblingIndex();
        }

        public void SetColor(ColorPack color, bool unlock)
        {
            primaryImage.color = color.primary;
            secondaryImage.color = color.secondary;
            SetState(unlock);
        }

        private void SetState(bool unlocked)
        {
            // Returns early when the swatch is already in the requested state; otherwise it
            // records the state, and a locked swatch is deactivated rather than dimmed.
            if(locked == !unlocked) {
                return;
            }
            locked = !unlocked;
            gameObject.SetActive(unlocked);
        }
    }
}
