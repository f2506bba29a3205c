/*
 * Gives static access to a single instance and its AxisInput, both found in Awake, where Begin is
 * also called. Disable deactivates the object, which stops AxisInput, and clears the current page
 * and history; Enable turns it back on. Lock disables AxisInput and makes page and image switches
 * no-ops until Unlock, which replays SwitchPage with the given page. Suspend and Resume toggle
 * AxisInput without touching the lock.
 */
using System;
using UnityEngine;

namespace InputUI {
    public class EventController : MonoBehaviour {
        /// <summary>
        /// Mirrors whether this GameObject is active, and is set only by Enable(bool).
        /// </summary>
        public static bool active = true;
        static EventController _this;
        public static AxisInput axisInput;
        public static bool locked = false;

        [Header("Axis")]
        public string horizontal = "Horizontal";
        public string vertical = "Vertical";
        public string submit = "Submit";
        public string cancel = "Return";
        GameObject currentPage;

        void Awake() {
            axisInput = GetComponent<AxisInput>();
            axisInput.Begin(this);
            _this = this;
        }

        public static void Disable() {
            if (!active) return;

            // Clearing currentPage makes any pending SetGrid rebuild stop early.
            _this.currentPage = null;
            axisInput.WipeHistory();
            Enable(false);
            CursorController.Hide();
        }

        public static void Enable() {
            if (active) return;

            Enable(true);
            CursorController.Show();
        }

        public static void Resume() {
            axisInput.enabled = true;
        }

        public static void Suspend() {
            axisInput.enabled = false;
        }

        static void Enable(bool value) {
            _this.gameObject.SetActive(value);
            active = value;
        }

        public static void Lock() {
            if (locked) return;

            Lock(true);
            CursorController.Show();
        }

        static void Lock(bool value) {
            locked = value;
            axisInput.enabled = !value;
        }

        public static void Unlock(GameObject currentPage) {
            if (!locked) return;

            Lock(false);
            SwitchPage(currentPage);
        }

        public static void OnCancel(Action action) {
            axisInput.OnCancel(action);
        }

        /// <summary>
        /// Enables the controller even while locked, but a locked call does not record the page;
        /// currentPage changes only after AxisInput has used it as the old page.
        /// </summary>
        public static void SwitchPage(GameObject page) {
            Enable();
            if (locked) return;

            axisInput.SwitchPage(_this.currentPage, page);
            _this.currentPage = page;
        }

        public static void SwitchImage(UnityEngine.UI.Image image) {
            if (!locked) {
                axisInput.SwitchImage(image);
            }
        }

        public static void UpdatePage() {
            if (!locked) {
                axisInput.UpdatePage(_this.currentPage);
            }
        }

        /// <summary>
        /// Used by AxisInput.SetGrid to drop rebuilds for pages that are no longer shown.
        /// </summary>
        public static bool IsCurrentPage(GameObject gameObject) {
            return gameObject == _this.currentPage;
        }
    }
}
