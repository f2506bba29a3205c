using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Land Info")]
public class LandInfo : ScriptableObject
{
    public bool night;

    /// <summary>
    /// The map tile's image.
    /// </summary>
    public Sprite photo;
}
