/*
 * An IPage for a bare GameObject with no page component. Its lifecycle calls do nothing, and Wipe
 * comes from destroy, which is true unless set false through the bool constructor.
 */
using UnityEngine;

public class PurePage : IPage {
    public GameObject gameObject;

    public readonly bool destroy = true;

    public PurePage(GameObject gameObject) {
        this.gameObject = gameObject;
    }

    public PurePage(bool destroy) {
        this.destroy = destroy;
    }

    public GameObject GameObject => gameObject;

    public bool Wipe => destroy;

    public void Begin(PageController controller, bool created) { }

    public void End() { }

    public void Resume() { }

    public void Suspend() { }
}
