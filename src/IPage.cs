/*
 * Lifecycle contract for a page driven by PageController: begin, suspend, resume and end, plus its
 * GameObject.
 */
using UnityEngine;

public interface IPage
{
    void Begin(PageController controller, bool created);
    void Suspend();
    void Resume();
    void End();
    GameObject GameObject { get; }
    bool Wipe { get; }
}
