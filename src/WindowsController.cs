/*
 * Keeps a chain of windows in which lastWindow is the top and each window's owner is the one below
 * it. Prefabs are instantiated into container once and reused through leftWindows unless the
 * window is Destroyable. Popups go through the BlockerController. A fullscreen controller suspends
 * the window below on open and resumes it on close, and callbacks and open and close events fire
 * along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WindowsController {
    public readonly Transform container;
    public readonly object controller;

    public bool IsAlmostEmpty => !IsReturnable;
    public bool IsEmpty => !lastWindow;
    public bool IsReturnable => lastWindow && lastWindow.owner;

    [Obsolete]
    public Window LastWindow => lastWindow;

    /// <summary>
    /// Maps each prefab to its live instance, so repeated Create calls reopen the same window.
    /// </summary>
    private readonly Dictionary<GameObject, Window> leftWindows = new Dictionary<GameObject, Window>();
    private readonly BlockerController blockerController;
    private readonly bool fullscreen;
    private Window lastWindow;
    private Events events = new Events();
    private readonly Dictionary<Window, Callback> callbacks = new Dictionary<Window, Callback>();
    private GameObject returnObject;

    public WindowsController(object controller, Transform container, BlockerController blockerController) {
        this.controller = controller;
        this.container = container;
        this.blockerController = blockerController;
    }

    public WindowsController(object controller, Transform container, BlockerController blockerController, bool fullscreen) 
        : this (controller, container, blockerController) {
        this.fullscreen = fullscreen;
    }


    /// <summary>
    /// The stored callback runs with the value before the window is closed.
    /// </summary>
    public void InvokeCallback(Window window, object value) {
        callbacks.GetAndRemove(window)(value);
        Close(window);
    }

    /// <summary>
    /// The current top becomes the new window's owner; for example, opening B over A sets B.owner
    /// to A and lastWindow to B.
    /// </summary>
    public T Open<T>(T window) where T : Window {
        Window owner = lastWindow;
        lastWindow = window;

        if (fullscreen && owner)
            Suspend(owner);

        if (window.Popup)
            blockerController.AddBlocker(this, window);

        window.Open(this, owner);

        events.onOpen?.Invoke(window);
        return window;
    }

    private void Resume(Window window) {
        window.Resume();
        events.onOpen?.Invoke(window);
    }

    public Window Create(GameObject gameObject) {
        return Open(GetOrCreate(gameObject));
    }

    public T Create<T>(GameObject gameObject) where T : Window {
        return Open((T)GetOrCreate(gameObject));
    }

    public void Create(GameObject gameObject, Callback callback) {
        // Dictionary.Add throws if this window already has a pending callback.
        callbacks.Add(Create(gameObject), callback);
    }

    private Window GetOrCreate(GameObject gameObject) {
        if (leftWindows.ContainsKey(gameObject)) {
            return leftWindows[gameObject];
        } else {
            Window window = UnityEngine.Object.Instantiate(gameObject, container).GetComponent<Window>();
            leftWindows.Add(gameObject, window);
            // The owner given here is the current top; Open sets the owner again when the window
            // is shown.
            window.Create(this, lastWindow);
            return window;
        }
    }

    public void SetEvents(Events events) {
        this.events = events;
    }

    /// <summary>
    /// The top moves back to the owner before the hooks and events run, so onClose listeners
    /// already see the owner as the top.
    /// </summary>
    public void Close(Window window) {
        lastWindow = window.owner;
        window.Close();
        TryDestroyWindow(window);

        if (window.Popup)
            blockerController.DisableBlocker();
        
        callbacks.Remove(window);
        events.onClose?.Invoke(window);

        // window.owner is still set after closing, so in fullscreen mode the window below is
        // reactivated.
        if (fullscreen && window.owner)
            Resume(window.owner);
    }

    public void CloseAllPrevious(Window window) {
        // Closes the given window and then each owner below it, emptying the chain from that point
        // down.
        while (window) {
            Close(window);
            window = window.owner;
        }
    }

    public void CloseLastOne() {
        if (lastWindow.IsCancellable) {
            Window owner = lastWindow.owner;
            Close(lastWindow);
            lastWindow = owner;
        }
    }

    public void TryCloseLastOne() {
        if (lastWindow) {
            CloseLastOne();
        }
    }

    public void CloseStackedWindows() {
        // Closes from the top until the remaining window has no owner, which leaves the root
        // window open.
        while (lastWindow.owner) {
            Close(lastWindow);
        }
    }

    public void Return() {
        if (IsReturnable) 
            CloseLastOne();
    }

    private void DestroyWindow(Window window) {
        // Finds the window by value; First throws if it is not among the created windows.
        KeyValuePair<GameObject, Window> pair = leftWindows.First(kvp => kvp.Value == window);
        leftWindows.Remove(pair.Key);
        UnityEngine.Object.Destroy(window.GameObject);
    }

    private void TryDestroyWindow(Window window) {
        if (window.Destroyable)
            DestroyWindow(window);
    }

    private void Suspend(Window window) {
        window.Suspend();
    }

    public void Replace(Window oldWindow, Window newWindow) {
        Close(oldWindow);
        Open(newWindow);
    }
    public void Replace(Window oldWindow, GameObject newWindow) {
        Close(oldWindow);
        Create(newWindow);
    }
    public void ReplaceLastOne(GameObject window) {
        Replace(lastWindow, window);
    }
    public void ReplaceLastOne(Window window) {
        Replace(lastWindow, window);
    }

    public void Dispose() {
        // Destroys the object of every instantiated window but leaves the dictionary entries in
        // place.
        leftWindows.Keys.ForEach(key => UnityEngine.Object.Destroy(leftWindows[key].GameObject));
    }


    public delegate void Callback(object value);

    public class Settings {

    }

    public class Events {
        public Action<Window> onOpen;
        public Action<Window> onClose;
    }

}
