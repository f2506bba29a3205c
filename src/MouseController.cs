/*
 * Mouse input source: each Update samples the mouse position into one MousePointer, so its Delta
 * is the movement since the last Update, and passes it to the input controller.
 */
using UnityEngine;

public class MouseController : PointerController {
    private MousePointer mousePointer;

    public override Pointer MainPointer => mousePointer;


    public MouseController(IInputController inputController) : base(inputController) {
        mousePointer = new MousePointer(Input.mousePosition);
    }
        

    public override void Update() {
        mousePointer.Update(Input.mousePosition);
        inputController.Point(mousePointer);
    }
}
