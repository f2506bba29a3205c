/*
 * Overlay that registers itself as BlockerController.main on Awake and starts hidden. Begin shows
 * it for a windows controller, SetWindow reparents a popup under it, and Return closes that popup
 * through the stored controller.
 */
using UnityEngine;

public class BlockerWindow : MonoBehaviour {
    public Transform transform;
    public GameObject gameObject;
    private Window window; 
    private WindowsController windowsController;

    private void Awake() {
        BlockerController.main = new BlockerController(this);
        gameObject.SetActive(false);
    }

    public void Return() {
        windowsController.Close(window);
    }

    public void Begin(WindowsController windowsController) {
        this.windowsController = windowsController;
        gameObject.SetActive(true);
    }

    public void SetWindow(Window window) {
        this.window = window;
        window.transform.SetParent(transform);
    }

    public void End() {
        this.windowsController = null;
        gameObject.SetActive(false);
    }
}
