/*
 * Tracks nested popups shown over one shared blocker. Each AddBlocker pushes the current popup
 * onto a stack and moves the new one under the blocker. Each DisableBlocker moves the top popup
 * back to its controller's container and brings back the previous one.
 */
using System.Collections.Generic;

public class BlockerController {
    public static BlockerController main;

    private readonly BlockerWindow blocker;
    private Window lastWindow;
    private int coversAmount;
    private readonly Stack<Window> windows = new Stack<Window>();

    public BlockerController(BlockerWindow blocker) {
        this.blocker = blocker;
    }

    public void AddBlocker(WindowsController windowsController, Window window) {
        if (lastWindow) {
            windows.Push(lastWindow);
        } else {
            blocker.Begin(windowsController);
        }
        coversAmount++;
        EnableBlocker(window);
    }

    public void EnableBlocker(Window window) {
        blocker.SetWindow(window);
        lastWindow = window;
    }

    public void DisableBlocker() {
        RemoveBlocker(lastWindow);

        // coversAmount counts open popups; when it reaches zero no popup is left, so the blocker
        // is hidden and lastWindow is cleared.
        if (--coversAmount > 0) {
            EnableBlocker(windows.Pop());
        } else {
            blocker.gameObject.SetActive(false);
            lastWindow = null;
        }
    }

    private void RemoveBlocker(Window window) {
        window.transform.SetParent(window.WindowsController.container);
    }
}
