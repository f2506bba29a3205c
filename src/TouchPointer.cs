/*
 * Pointer backed by a copied Touch that the owner refreshes through Update. Every state is read
 * from that stored touch's phase. The start position is taken from the touch passed to the
 * constructor.
 */
using UnityEngine;

public class TouchPointer : Pointer {
    private Touch touch;

    public TouchPointer(Touch touch) : base(touch.position) {
        this.touch = touch;
    }

    public void Update(Touch touch) {
        this.touch = touch;
    }


    public override Vector2 Position => touch.position;
    public override Vector2 Delta => touch.deltaPosition;

    public override bool IsClicked => touch.phase == TouchPhase.Ended;
    public override bool IsDown => touch.phase == TouchPhase.Began;
    public override bool IsUp => touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
    public override bool IsPressed => touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;
}
