/*
 * Base for UI windows driven by a WindowsController. Create runs when the controller instantiates
 * the prefab. Open, Suspend, Resume and Close toggle the game object and call the matching virtual
 * hook. Quit hands closing back to the controller. Each window stores the window that was on top
 * before it as its owner.
 */
using System;
using UnityEngine;

public abstract class Window : MonoBehaviour {
    public enum Attribute {
        /// <summary>
        /// doNotEnableInteractable and drawComponents both include the Popup bit, so either one
        /// makes Popup true.
        /// </summary>
        None, Popup = 1, NonCancellable = 2, doNotEnableInteractable = Popup | 4, drawComponents = Popup | 8
    }

    [HideInInspector]
    public Window owner;
    protected WindowsController windowsController;

    public virtual bool Destroyable => false;
    public GameObject GameObject => gameObject;
    public Transform Transform => transform;
    public WindowsController WindowsController => windowsController;
    public virtual Attribute Attributes => Attribute.None;

    public bool IsCancellable => !Attributes.HasFlag(Attribute.NonCancellable);
    public bool Popup => Attributes.HasFlag(Attribute.Popup);
    public virtual bool IsOpen => GameObject.activeSelf;


    public void Quit() {
        windowsController.Close(this);
    }

    public void Quit(object callbackData) {
        windowsController.InvokeCallback(this, callbackData);
    }

    public void Create(WindowsController windowsController, Window owner) {
        this.windowsController = windowsController;
        this.owner = owner;
        OnCreate();
    }

    public void Open(WindowsController windowsController, Window owner) {
        this.windowsController = windowsController;
        this.owner = owner;
        GameObject.SetActive(true);
        OnOpen();
    }

    /// <summary>
    /// On suspend and close the hook runs while the object is still active; on open and resume it
    /// runs after the object is activated.
    /// </summary>
    public void Suspend() {
        OnSuspend();
        GameObject.SetActive(false);
    }

    public void Resume() {
        GameObject.SetActive(true);
        OnResume();
    }

    public void Close() {
        OnClose();        
        GameObject.SetActive(false);
    }


    protected virtual void OnOpen() {}
    protected virtual void OnCreate() {}
    protected virtual void OnSuspend() {}
    protected virtual void OnResume() {}
    protected virtual void OnClose() {}
}
