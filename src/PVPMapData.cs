using UnityEngine;
using System.Collections;
using Debug = DebugEx;

public static class PVPMapData
{
    public const string UploadTileset = "master_tileset.json";
    public const string MARCH_LAYER_NAME = "March";
    public const int MARCH_PATH_SORTING_ORDER = 29998;
    public const int MARCH_TROOPS_SORTING_ORDER = 29999;
    public const int UI_SORTING_ORDER = 30000;

    /// <summary>
    /// Player kingdom area values.
    /// </summary>
    public static DynamicMapData MapData = new DynamicMapData();

    /// <summary>
    /// Actually, this value is MaxId.
    /// </summary>
    public static int KingdomCount = 0;

    /// <summary>
    /// Sets some kind of data relate to world map.
    /// </summary>
    public static void Initialize()
    {
        MapData.LoadAssetPath = "TextAsset/Kingdom/";
		MapData.KingdomGround = "GROUND_GREEN";
        PrefabManagerEx.Instance.AddRouteMapping("GROUND_GREEN", "Prefab/Kingdom/Map/GROUND_GREEN");
        MapData.LoadDefault("TextAsset/Kingdom/default_tileset");
        // KingdomCount is still 0 unless LoadKingdom ran first, so call order decides the value
        // passed here.
        MapData.LoadTileSet("TextAsset/Kingdom/master_tileset", "Prefab/Tiles/", KingdomCount, 0);
	}

	/// <summary>
	/// Loads the kingdom.
	/// </summary>
	/// <param name="orgData">Org data.</param>
	public static void LoadKingdom(object orgData)
	{
        // The list is cleared before the input is validated. Malformed data leaves no active
        // kingdoms, and KingdomCount keeps its previous value.
        MapData.ActiveKingdoms.Clear();
		var dict = orgData as Hashtable;
		if (dict == null) return;
		var arrData = dict["list"] as ArrayList;
		if (arrData == null) return;
        // Actually, KingdomCount will be MaxID.
        KingdomCount = int.MinValue;
		for (int i = 0; i < arrData.Count; i++)
		{
			var data = new ActiveKingdom();
			if (data.Decode(arrData[i]))
            {
                MapData.ActiveKingdoms.Add(data.WorldID, data);
                // Actually, KingdomCount will be MaxID.
                KingdomCount = System.Math.Max(KingdomCount, data.WorldID);
            }
		}
	}
}
