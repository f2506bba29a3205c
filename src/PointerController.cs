/// <summary>
/// Base for input sources that expose a main pointer, are polled through Update and keep an input
/// controller to pass pointers to.
/// </summary>
public abstract class PointerController {
    protected readonly IInputController inputController;

    public abstract Pointer MainPointer { get; }


    protected PointerController(IInputController inputController) {
        this.inputController = inputController;
    }

    public abstract void Update();
}
