/*
 * Configures the shared static map data for the event map. It activates only the player's current
 * world, sets the asset folder and ground type, registers the ground prefab route and loads the
 * default and master tilesets.
 */
using UnityEngine;

public static class PitMapData {
	public static DynamicMapData MapData = new DynamicMapData();

	public static void Initialize()
	{
        var worldId = PlayerData.inst.playerCityData.current_world_id;
		LoadKingdom (worldId);

		MapData.LoadAssetPath = "TextAsset/Pit/";
		MapData.KingdomGround = "GROUND_VOLCANO";
		PrefabManagerEx.Instance.AddRouteMapping ("GROUND_VOLCANO", "Prefab/Kingdom/Map/GROUND_VOLCANO");
		MapData.LoadDefault (MapData.LoadAssetPath + "default_tileset");
		MapData.LoadTileSet (MapData.LoadAssetPath + "master_tileset", "Prefab/Pit/", worldId);
	}

	public static void LoadKingdom(int worldId)
	{
		MapData.ActiveKingdoms.Clear ();

		// The loop runs exactly once, so worldId 7 activates only kingdom 7 with a second argument
		// of 0.
		for (int i = worldId; i <= worldId; ++i) {
			MapData.ActiveKingdoms.Add (i, new ActiveKingdom (i, 0));
		}
	}
}
