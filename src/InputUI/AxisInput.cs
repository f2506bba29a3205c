/*
 * Lets keyboard or gamepad axes drive a uGUI page as if it were a mouse. Each frame the
 * AxisController instances turn raw axes into discrete steps, and Update moves a cursor over a
 * grid built from the page's raycast-target Images. The selected Image is sent synthetic pointer
 * enter, exit and click events. SetGrid rebuilds the grid at the end of a frame and blocks input
 * while it runs. When switching pages, the cursor position is saved per page in history and
 * restored on return.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace InputUI {
    public class AxisInput : MonoBehaviour {
        /// <summary>
        /// Holds the cursor position of each page that was left; an entry is removed when its page
        /// is shown again, and WipeHistory clears all entries.
        /// </summary>
        readonly Dictionary<GameObject, Activity> history = new Dictionary<GameObject, Activity>();
        /// <summary>
        /// secondClickDelay is the wait before the first repeat of a held input and nextClickDelay
        /// the wait between later repeats; nextClickDelay also acts as the dead zone for non-button
        /// axes.
        /// </summary>
        const float secondClickDelay = 0.6f, nextClickDelay = 0.3f;
        /// <summary>
        /// blockade is true while SetGrid runs so that Update ignores input; emptyPage is true when
        /// the last rebuild found no raycast-target images.
        /// </summary>
        bool blockade, emptyPage;
        int currentX, currentY;
        /// <summary>
        /// Indexed grid[row][column], with row 0 the highest world y and columns ordered left to
        /// right; rows can differ in length.
        /// </summary>
        Image[][] grid;
        int rowsAmount;
        Image selectedImage;
        AxisController horizontal, vertical, submit, cancel;
        Action onCancel;

        public void Begin(EventController eventController) {
            horizontal = new AxisController(eventController.horizontal, false);
            vertical = new AxisController(eventController.vertical, false);
            submit = new AxisController(eventController.submit, true);
            cancel = new AxisController(eventController.cancel, true);
        }

        /// <summary>
        /// Horizontal wins over vertical and submit over cancel within one frame, but a move and a
        /// submit can both fire in the same frame.
        /// </summary>
        private void Update() {
            if (blockade) return;

            if (horizontal.HasInput()) HorizontalAxis();
            else if (vertical.HasInput()) VerticalAxis();

            if (submit.HasInput()) Submit();
            else if (cancel.HasInput()) Cancel();
        }

        /// <summary>
        /// On an empty page the whole EventController is disabled instead of selecting anything;
        /// otherwise exit goes to the old image before enter goes to the new one.
        /// </summary>
        void SelectImage(int x, int y) {
            if (emptyPage) {
                EventController.Disable();
                return;
            }

            OnPointerExit();
            selectedImage = grid[y][x];
            OnPointerEnter();

            currentX = x;
            currentY = y;
        }

        /// <summary>
        /// Changes the selection without sending pointer events; if the image is not in the grid,
        /// the coordinates keep their old values.
        /// </summary>
        void SelectImage(Image image) {
            selectedImage = image;
            FindPosition(image, ref currentX, ref currentY);
        }

        /// <summary>
        /// A step past either end of the row is dropped without wrapping, but the cursor is hidden
        /// even then.
        /// </summary>
        void HorizontalAxis() {
            int x = currentX;
            x += horizontal.GetInput();

            CursorController.HideAndWait();
            if (IsOutOfX(x, currentY)) return;

            SelectImage(x, currentY);
        }

        void VerticalAxis() {
            int y = currentY;
            // Subtracted because a positive vertical step means up, and row 0 is the top row.
            y -= vertical.GetInput();
            CursorController.HideAndWait();

            if (IsOutOfY(y)) {
                return;
            }

            int x = currentX;

            // Clamps the column to the target row: with currentX 4 and a target row of three
            // images, x drops to 2; rows are never empty, so this stops at 0 at the latest.
            while (IsOutOfX(x, y)) {
                x--;
            }

            SelectImage(x, y);
        }

        /// <summary>
        /// UIEffect.MouseInput reads false only while the callback runs and is set to true
        /// afterwards whatever it was before.
        /// </summary>
        void Cancel() {
            UIEffect.MouseInput = false;
            onCancel?.Invoke();
            UIEffect.MouseInput = true;
        }

        /// <summary>
        /// Needs selectedImage to be non-null; the event goes straight to that GameObject through
        /// ExecuteEvents rather than through a raycast.
        /// </summary>
        void InvokeEvent<T>(ExecuteEvents.EventFunction<T> pointerHandler) where T : IEventSystemHandler {
            UIEffect.MouseInput = false;
            ExecuteEvents.Execute(selectedImage.gameObject, new PointerEventData(EventSystem.current), pointerHandler);
            UIEffect.MouseInput = true;
        }

        void OnPointerEnter() {
            InvokeEvent(ExecuteEvents.pointerEnterHandler);
        }

        void OnPointerExit() {
            // Skips the exit event on the first selection, when nothing was selected yet.
            if (selectedImage) {
                InvokeEvent(ExecuteEvents.pointerExitHandler);
            }
        }

        void Submit() {
            InvokeEvent(ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// Only one action is kept, and each call replaces the previous one.
        /// </summary>
        public void OnCancel(Action action) {
            onCancel = action;
        }

        /// <summary>
        /// The old page is saved only if it has no entry yet, so its first saved position wins; a
        /// page seen for the first time starts at 0,0.
        /// </summary>
        public void SwitchPage(GameObject oldPage, GameObject newPage) {
            if (history.TryGetValue(newPage, out Activity activity)) {
                history.Remove(newPage);
                activity.Restore(this);
            } else {
                if (oldPage && !history.ContainsKey(oldPage)) {
                    history.Add(oldPage, new Activity(this));
                }

                currentX = currentY = 0;
            }

            UpdatePage(newPage);
        }

        public void SwitchImage(Image image) {
            SelectImage(image);
        }

        public void UpdatePage(GameObject page) {
            StartCoroutine(SetGrid(page));
        }

        void FindPosition(Image image, ref int x, ref int y) {
            for (int row = 0; row < rowsAmount; row++) {
                for (int column = 0; column < grid[row].Length; column++) {
                    if (image == grid[row][column]) {
                        x = column;
                        y = row;
                        return;
                    }
                }
            }
        }

        bool IsOutOfX(int x, int y) {
            return x < 0 || x >= grid[y].Length;
        }

        bool IsOutOfY(int y) {
            return y < 0 || y >= rowsAmount;
        }

        /// <summary>
        /// Resumes after the frame is rendered, then gives up if the page is gone or is no longer
        /// the current one.
        /// </summary>
        IEnumerator SetGrid(GameObject gameObject) {
            blockade = true;
            yield return new WaitForEndOfFrame();

            if (!gameObject || !EventController.IsCurrentPage(gameObject)) {
                yield break;
            }

            // Only active children, including the page itself, are returned, and only those marked
            // as raycast targets become cells.
            var components = gameObject.GetComponentsInChildren<Image>();
            int length = components.Length;
            var cells = new List<Cell>(length);

            for (int i = 0; i < length; i++) {
                var image = components[i];

                if (image.raycastTarget) {
                    cells.Add(new Cell(image));
                }
            }

            // Sorted top to bottom, then left to right, by integer position: y values 200, 200 and
            // 150 give row 0 with two images and row 1 with one.
            var sortedCells = cells.OrderByDescending(o => o.posY).ThenBy(o => o.posX).ToArray();
            length = sortedCells.Length;
            var newCells = new List<List<Cell>>();
            int row = -1, previousY = int.MinValue;
            List<Cell> cellsRow = null;

            for (int i = 0; i < length; i++) {
                var cell = sortedCells[i];
                var y = cell.posY;

                // A new row starts each time the integer y changes, so images with equal y share a
                // row.
                if (y != previousY) {
                    cellsRow = new List<Cell>();
                    newCells.Add(cellsRow);
                    row++;
                }

                cellsRow.Add(cell);
                previousY = y;
            }

            // With no cells, row stays -1 and rowsAmount becomes 0.
            rowsAmount = row + 1;
            grid = new Image[rowsAmount][];

            for (int y = 0; y < rowsAmount; y++) {
                grid[y] = newCells[y].Select(o => o.image).ToArray();
            }

            emptyPage = length == 0;
            // A restored position is kept inside the rebuilt grid, e.g. row 3 of a two-row page
            // becomes row 1.
            if (!emptyPage) {
                currentY = Math.Min(currentY, rowsAmount - 1);
                currentX = Math.Min(currentX, grid[currentY].Length - 1);
            }
            // On an empty page this disables the controller instead of selecting.
            SelectImage(currentX, currentY);
            blockade = false;
        }

        int SetGridCoordinates(List<Cell> cells, Func<Cell, int> getValue, Action<Cell, int> setValue, int length) {
            cells = cells.OrderBy(o => getValue(o)).ToList();
            int rowId = -1, previousY = int.MinValue;

            for (int i = 0; i < length; i++) {
                var cell = cells[i];
                var y = getValue(cell);

                if (y != previousY) {
                    rowId++;
                }

                setValue(cell, rowId);
                previousY = y;
            }

            return rowId + 1;
        }

        public void WipeHistory() {
            history.Clear();
        }

        /// <summary>
        /// Snapshot of an image's world position, converted to integers by ToVector2Int and used
        /// only for sorting into rows.
        /// </summary>
        class Cell {
            public readonly int posX, posY;
            public readonly Image image;

            public Cell(Image image) {
                var vector2Int = ((Vector2)image.transform.position).ToVector2Int();
                posX = vector2Int.x;
                posY = vector2Int.y;
                this.image = image;
            }
        }

        class Coordinate {
            public readonly int x, y;

            public Coordinate(int x, int y) {
                this.x = x;
                this.y = y;
            }


            public override string ToString() {
                return string.Format("Coordinates: ({0}, {1})", x, y);
            }
        }

        /// <summary>
        /// Stores a page's cursor position; SetGrid later clamps the restored value to the rebuilt
        /// grid.
        /// </summary>
        class Activity {
            public readonly Coordinate coordinate;

            public Activity(AxisInput axisInput) {
                coordinate = new Coordinate(axisInput.currentX, axisInput.currentY);
            }

            public void Restore(AxisInput axisInput) {
                axisInput.currentX = coordinate.x;
                axisInput.currentY = coordinate.y;
            }

            public override string ToString() {
                return coordinate.ToString();
            }
        }

        /// <summary>
        /// Turns one named input axis into discrete steps that auto-repeat while held; a button
        /// ignores the dead zone.
        /// </summary>
        class AxisController {
            readonly string name;
            readonly bool button;
            float delay;
            int oldValue, clickId;

            public AxisController(string name, bool button) {
                this.name = name;
                this.button = button;
            }

            public int GetInput() {
                return oldValue;
            }

            /// <summary>
            /// Release, meaning sign 0, resets the delay and repeat count; time is unscaled, so
            /// repeats keep going while Time.timeScale is zero.
            /// </summary>
            public bool HasInput() {
                float value = Input.GetAxisRaw(name);
                int sign = value.ToSign();

                if (sign == 0) {
                    delay = clickId = 0;
                    return false;
                }

                delay -= Time.unscaledDeltaTime;

                // && binds before ||, so input is held back while the delay runs in the same
                // direction, or always when an axis value's magnitude is below 0.3; a new
                // direction fires at once.
                if (delay > 0 && oldValue == sign || !button && value * sign < nextClickDelay) {
                    return false;
                }

                // Holding gives fires at 0 s, 0.6 s, 0.9 s, 1.2 s and so on: the first repeat
                // waits 0.6 s and the later ones 0.3 s.
                delay = clickId++ == 0 ? secondClickDelay : nextClickDelay;
                oldValue = sign;
                return true;
            }
        }
    }
}
