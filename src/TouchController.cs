/*
 * Each frame, Unity touches are turned into TouchPointer objects, and each one is passed to the
 * input controller through Point. touchPointers is treated as lined up with Input.GetTouch
 * indices. A touch that begins, or an index past the list's end, gets a new pointer inserted at
 * that index; otherwise the pointer already there is updated. Pointers whose touch ended or was
 * canceled are still reported this frame and removed at the start of the next Update.
 */
using UnityEngine;

using System.Collections.Generic;

public class TouchController : PointerController {
    #region Properties

    private int touchesAmount = 0;

    /// <summary>
    /// This throws ArgumentOutOfRangeException while no pointer exists.
    /// </summary>
    public override Pointer MainPointer => touchPointers[0];

    #endregion

    #region Lists

    private readonly List<TouchPointer> touchPointers = new();
    private readonly List<TouchPointer> touchPointersToRemove = new();

    #endregion

    #region Constructors

    public TouchController(IInputController inputController) : base(inputController) { }

    #endregion

    #region Methods

    public override void Update() {
        RemoveTouchPointers();

        int touchCount = Input.touchCount;

        for (int i = 0; i < touchCount; i++) {
            TouchPointer touchPointer;
            Touch touch = Input.GetTouch(i);
            var touchPhase = touch.phase;

            if (touchPhase == TouchPhase.Began || touchPointers.Count <= i) {
                touchPointer = NewTouchPointer(i, touch);
            } else {
                touchPointer = touchPointers[i];
                touchPointer.Update(touch);
            }

            if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled) {
                touchPointersToRemove.Add(touchPointer);
            }

            inputController.Point(touchPointer);
        }
    }

    private TouchPointer NewTouchPointer(int id, Touch touch) {
        var touchPointer = new TouchPointer(touch);
        touchPointers.Insert(id, touchPointer);
        touchesAmount++;
        return touchPointer;
    }

    private void RemoveTouchPointers() {
        for (int i = 0; i < touchPointersToRemove.Count; i++) {
            TouchPointer touchPointer = touchPointersToRemove[i];
            touchPointers.Remove(touchPointer);
            touchesAmount--;
        }
        touchPointersToRemove.Clear();
    }

    #endregion
}
