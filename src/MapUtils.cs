using UnityEngine;

/// <summary>
/// Helpers shared by the kingdom and pit maps: which world a kingdom id names, the tile prefab
/// names of cities and alliance buildings and their spawn routes, and coordinate text.
/// </summary>
public static class MapUtils
{
    /// <summary>
    /// Pit (abyss) worlds are numbered from here on; kingdoms lie below.
    /// </summary>
    public const int PIT_WORLD_ID_MIN = 10000;

    private const string TILE_PREFAB_PATH = "Prefab/Tiles/";

    /// <summary>
    /// Alliance building types run from 0 to this count less one.
    /// </summary>
    private const int ALLIANCE_BUILDING_TYPE_COUNT = 10;

    private const int CITY_LEVEL_COUNT = 30;

    private static string[] _cityPrefabNames;

    /// <summary>
    /// The city tile prefab of each stronghold level, level 1 first.
    /// </summary>
    public static string[] CityPrefabNames
    {
        get
        {
            if (_cityPrefabNames == null)
            {
                _cityPrefabNames = new string[CITY_LEVEL_COUNT];
                for (int i = 0; i < CITY_LEVEL_COUNT; i++)
                {
                    _cityPrefabNames[i] = "tiles_city_" + (i + 1);
                }
            }
            return _cityPrefabNames;
        }
    }

    public static bool IsPitWorld(int worldId)
    {
        return worldId >= PIT_WORLD_ID_MIN;
    }

    /// <summary>
    /// The map can show the world the player's city stands in, the player's home kingdom and the
    /// kingdoms the server lists (the world map and the mini map go to them), so only their tiles
    /// can be gone to.
    /// </summary>
    public static bool CanGotoTarget(int worldId)
    {
        return worldId == PlayerData.inst.playerCityData.cityLocation.K
            || worldId == PlayerData.inst.userData.world_id
            || PVPMapData.MapData.ActiveKingdoms.ContainsKey(worldId);
    }

    public static string GetAllianceBuildingPrefab(int buildingType)
    {
        return "tiles_alliance_building_" + buildingType;
    }

    /// <summary>
    /// Lets the prefab manager spawn city and alliance building tiles by their bare names.
    /// </summary>
    public static void RegisterRouteMapping()
    {
        string[] cities = CityPrefabNames;
        for (int i = 0; i < cities.Length; i++)
        {
            PrefabManagerEx.Instance.AddRouteMapping(cities[i], TILE_PREFAB_PATH + cities[i]);
        }
        for (int type = 0; type < ALLIANCE_BUILDING_TYPE_COUNT; type++)
        {
            string name = GetAllianceBuildingPrefab(type);
            PrefabManagerEx.Instance.AddRouteMapping(name, TILE_PREFAB_PATH + name);
        }
    }

    /// <summary>
    /// A fresh copy of the prefab at the path, or null when it cannot be loaded.
    /// </summary>
    public static GameObject Instantiate(string path)
    {
        GameObject prefab = AssetManager.Instance.HandyLoad(path, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            return null;
        }
        return Object.Instantiate(prefab) as GameObject;
    }

    public static string GetCoordinateString(int k, int x, int y)
    {
        return string.Format("K:{0} X:{1} Y:{2}", k, x, y);
    }

    public static string GetCoordinateString(string k, string x, string y)
    {
        return string.Format("K:{0} X:{1} Y:{2}", k, x, y);
    }
}
