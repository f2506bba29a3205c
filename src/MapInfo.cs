using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Map Info")]
public class MapInfo : ScriptableObject
{
    public LandInfo landInfo;

    /// <summary>
    /// One preview per section.
    /// </summary>
    public Sprite[] previews;

    /// <summary>
    /// One entry per map type: downhill, then uphill.
    /// </summary>
    public MapType[] types;

    public MapType SelectedType => types[Info.mapType];

    [Serializable]
    public class MapType
    {
        public CarInfo car;
        public Section[] sections;

        public Section SelectedSection => sections[Info.mapSection];
    }

    [Serializable]
    public class Section
    {
        /// <summary>
        /// Bronze, silver, gold and platinum times as scores; lower is better.
        /// </summary>
        public int[] times;
    }
}
