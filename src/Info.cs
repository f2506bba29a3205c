/*
 * Holds the current map selection (map, type and section) as static state and derives ids, display
 * names and lookups from it into the stock library and saved progress. GetNextMap moves to the
 * next section first and only moves to the next map, resetting the section and refreshing the car,
 * after the last section. Awards collected during a run are gathered in a shared list for the
 * summary.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Info
{
    private const int maxSection = Engine.Map.sectionAmount;
    private const int maxMaps = Engine.Map.amount;

    public static int map;
    public static int mapType;
    public static int mapSection;

    public static bool freeRide;


    public static List<Award> awards = new List<Award>();

    public static CarInfo carInfo;

    public static bool IsDownhill => mapType == 0;
    public static bool IsLastSection => mapSection + 1 == maxSection;
    public static bool IsNight => LandInfo.night;

    /// <summary>
    /// Each map takes 2*maxSection ids (two types), each type maxSection, plus one so ids start at
    /// 1; with sectionAmount 3, map 1, type 1, section 2 gives 6+3+2+1 = 12.
    /// </summary>
    public static int MapId => map*maxSection*2 + mapType*maxSection + mapSection + 1;
    /// <summary>
    /// The type is not part of this id, so both types of one section share a scene.
    /// </summary>
    public static int MapSceneId => map* maxSection + mapSection + 2;

    public static Progress.Map Map => Progress.Maps[mapType, map, mapSection];
    public static LandInfo LandInfo => Library.stock.SelectedMap.landInfo;
    public static MapInfo.Section Section => Library.stock.SelectedMap.SelectedType.SelectedSection;
    public static string MapName => Library.stock.SelectedMap.name + GetMapTypeName() + GetMapSectionName();
    
    public static bool IsNextMapExists() => !IsLastSection || map + 1 < maxMaps;
    public static void GetNextMap()
    {
        // The map type is kept as it is when advancing.
        if (!IsLastSection) mapSection++;
        else if (map + 1 < maxMaps)
        {
            mapSection = 0;
            map++;
            SetSelectedMapCarInfo();
        }
    }
    public static void SetSelectedMapCarInfo() => carInfo = Library.stock.SelectedMap.SelectedType.car;


    static string GetMapTypeName() => mapType == 0 ? "D" : "U";
    static string GetMapSectionName() => mapSection switch
    {
        0 => "A",
        1 => "B",
        2 => "C",
        _ => "F"
    };
}
