/*
 * Pointer backed by the mouse: position history comes from Update calls, while button states are
 * read live from Input for button 0.
 */
using UnityEngine;

public class MousePointer : Pointer {
    private Vector2 position, oldPosition;

    public MousePointer(Vector2 start) : base(start) {
        position = oldPosition = start;
    }

    public void Update(Vector2 position) {
        oldPosition = this.position;
        this.position = position;
    }


    public override Vector2 Position => position;
    public override Vector2 Delta => position - oldPosition;

    /// <summary>
    /// A click is reported on the frame the button is released.
    /// </summary>
    public override bool IsClicked => IsUp;
    public override bool IsDown => Input.GetMouseButtonDown(0);
    public override bool IsUp => Input.GetMouseButtonUp(0);
    public override bool IsPressed => Input.GetMouseButton(0);
}
