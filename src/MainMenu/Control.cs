/*
 * Lets the player choose the input control, showing one sprite for each choice. On creation the
 * grid cells are resized and the tiles of touch controls are destroyed. Choosing a touch control
 * locks the UI event controller, and any other choice unlocks it for the current window before the
 * choice is saved.
 */
using InputUI;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
    public class Control : Option
    {
        public Sprite[] sprites;
        public Image image;

        protected override int CurrentId => (int)Preference.control;

        public override bool ReturnAfterChange => true;

        protected override void OnCreate()
        {
            base.OnCreate();
            var container = OptionsContainer;
            // The cells become 384 by 384 before the touch tiles are removed.
            UIEffect.effect.ChangeGridCellSize(container.GetComponent<GridLayoutGroup>(), tiles, new Vector2(384, 384));

            EnumUtils.GetAsIEnumerable<Preference.Control>()
                .ForEach(control => { if (IsTouch(control)) DestroyTile(control); });
        }

        public override void OnSelect(int id) => image.sprite = sprites[id];

        protected override void OnChange(int id)
        {
            var control = (Preference.Control) id;

            if (IsTouch(control))
                EventController.Lock();
            else
                EventController.Unlock(Menu.GetCurrentWindow());

            Preference.Save(control);
        }

        public void OnPointerEnter(Tile tile)
        {
            tile.OnPointerEnter();
            OnSelect(tile.GetIndex(tiles));
        }

        /// <summary>
        /// Any control other than Joystick, Keyboard or SteeringWheel counts as touch, including
        /// enum values added later.
        /// </summary>
        public static bool IsTouch(Preference.Control control) => control != Preference.Control.Joystick && control != Preference.Control.Keyboard && control != Preference.Control.SteeringWheel;

        /// <summary>
        /// Tiles are indexed by the enum's integer value, so the tile order must match the enum
        /// order.
        /// </summary>
        private void DestroyTile(Preference.Control control) => Destroy(tiles[(int) control].gameObject);
    }
}
