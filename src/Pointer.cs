/*
 * Base for mouse and touch pointers; it converts pixel coordinates into fractions of the screen
 * size and raycasts from the main camera through the current position.
 */
using UnityEngine;

public abstract class Pointer {
    protected readonly Vector2 start;

    public abstract Vector2 Position { get; }
    public abstract Vector2 Delta { get; }

    public abstract bool IsClicked { get; }
    public abstract bool IsDown { get; }
    public abstract bool IsUp { get; }
    public abstract bool IsPressed { get; }


    public Pointer(Vector2 start) {
        this.start = start;
    }


    public float StartX => GetX(start.x);
    public float StartY => GetY(start.y);
    /// <summary>
    /// Uses the normalized start X; for example, a start x of 300 on a 1000-pixel-wide screen gives
    /// 0.3, which counts as the left half.
    /// </summary>
    public bool StartOnLeftHalf => StartX < 0.5f;
    public bool StartOnRightHalf => StartX >= 0.5f;
    public float X => GetX(Position.x);
    public float Y => GetY(Position.y);
    public float DeltaX => GetX(Delta.x);
    public float DeltaY => GetY(Delta.y);

    protected float GetX(float value) => value / Screen.width;
    protected float GetY(float value) => value / Screen.height;


    public Vector3 ToWorldPosition() {
        // Returns Vector3.zero, the default, when the ray hits no collider.
        return GetHit(out RaycastHit hit) ? hit.point : default;
    }

    public bool GetHit(out RaycastHit hit) {
        Ray ray = Camera.main.ScreenPointToRay(Position);

        if (Physics.Raycast(ray, out hit)) {
            return true;
        }

        return false;
    }

    public Transform GetPointedObject() {
        return GetHit(out RaycastHit hit) ? hit.transform : null;
    }
}
