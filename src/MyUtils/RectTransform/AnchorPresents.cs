/*
 * Two named anchor presets with explicit values.
 */
using UnityEngine;

namespace MyUtils.RectTransform
{
    public enum AnchorPresents
    {
        LeftTop = 8,
        CenterTop = 9
    }
}
