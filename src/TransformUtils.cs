/*
 * Helpers that set one local-position coordinate and destroy a transform's child objects.
 */
using UnityEngine;

public static class TransformUtils
{
    /// <summary>
    /// Sets one coordinate of the local position.
    /// </summary>
    public static void SetAxis(Transform transform, MyUtils.Transform.Axis axis, float value)
    {
        // Vector3 is a struct, so the code edits a copy and assigns it back; setting
        // localPosition.x directly is not allowed.
        Vector3 position = transform.localPosition;
        if (axis == MyUtils.Transform.Axis.X) position.x = value;
        else if (axis == MyUtils.Transform.Axis.Y) position.y = value;
        else position.z = value;
        transform.localPosition = position;
    }

    public static void DestroyAllChildren(this Transform transform)
    {
        foreach (Transform child in transform)
            Object.Destroy(child.gameObject);
    }
}
