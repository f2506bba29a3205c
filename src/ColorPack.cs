/*
 * Defines an asset holding three colors, each black by default, for painting a car.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Color Pack")]
public class ColorPack : ScriptableObject
{
    [Header("Colors")]
    public Color primary = Color.black;
    public Color secondary = Color.black;
    public Color tertiary = Color.black;
}
