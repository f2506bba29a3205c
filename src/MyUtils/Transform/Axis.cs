/*
 * Axis selector; the garage passes X to TransformUtils.SetAxis to move the platform.
 */
using UnityEngine;

namespace MyUtils.Transform
{
    public enum Axis
    {
        X,
        Y,
        Z
    }
}
