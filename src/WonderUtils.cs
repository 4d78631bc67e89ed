/*
 * Static helpers for the wonder and its four towers. They match map locations against fixed
 * coordinates, map tower ids to localized names and prefab names, and send server requests.
 * Capacity results come back through a callback, and treasury data opens a popup.
 */
using System.Collections;
using DB;

public static class WonderUtils
{
	static System.Action<bool, object> cqa;

	static readonly Coordinate WONDER = new Coordinate(0, 640, 1274),
							   TOWER1 = new Coordinate(0, 640, 1270),
							   TOWER2 = new Coordinate(0, 648, 1278),
							   TOWER3 = new Coordinate(0, 640, 1286),
							   TOWER4 = new Coordinate(0, 632, 1278);

	public static bool IsWonder(Coordinate location)
	{
		// Only X and Y are compared, so K is ignored and the matching spot in any kingdom counts.
		return location.X == WONDER.X && location.Y == WONDER.Y;
	}

	public static Coordinate GetWonderLocation()
	{
		return WONDER;
	}

	public static bool IsWonderTower(Coordinate location)
	{
		return (location.X == TOWER1.X && location.Y == TOWER1.Y ||
				location.X == TOWER2.X && location.Y == TOWER2.Y ||
				location.X == TOWER3.X && location.Y == TOWER3.Y ||
				location.X == TOWER4.X && location.Y == TOWER4.Y);
	}

	public static long GetWonderTowerID(Coordinate location)
	{
		// Returns 1 to 4 in the order of the tower fields and 0 for any other location, the value
		// WonderStatePopup treats as the wonder itself.
		if(location.X == TOWER1.X && location.Y == TOWER1.Y)
			return 1;

		if(location.X == TOWER2.X && location.Y == TOWER2.Y)
			return 2;

		if(location.X == TOWER3.X && location.Y == TOWER3.Y)
			return 3;

		if(location.X == TOWER4.X && location.Y == TOWER4.Y)
			return 4;

		return 0;
	}

	/// <summary>
	/// 加载圣地的最大行军队列
	/// </summary>
	public static    void LoadWonderMaxTroopCount(int kingdomId, System.Action<long> callback)
	{
		Hashtable ht = new Hashtable();
		ht.Add("kingdom_id", kingdomId);

		RequestManager.inst.SendRequest( "wonder:loadWonderData", ht, delegate(bool ret, object data) {
			// On failure the callback is never called; on success marchCount stays 0 unless the
			// response is a Hashtable, from which UpdateData reads the capacity key.
			if(ret == true)
			{
				long marchCount = 0;
				Hashtable tg = data as Hashtable;
				if(tg != null)
				{
					DB.DatabaseTools.UpdateData(tg, "capacity", ref marchCount);
				}

				if(callback != null)
					callback(marchCount);
			}
		}, true);		
	}

	/// <summary>
	/// 下发图腾的最大行军队列
	/// </summary>
	public static    void LoadWonderTowerMaxTroopCount(int kingdomId, long towerId, System.Action<long> callback)
	{
		Hashtable ht = new Hashtable();
		ht.Add("kingdom_id", kingdomId);
		ht.Add("tower_id", towerId);

		RequestManager.inst.SendRequest( "wonder:loadWonderTowerData", ht, delegate(bool ret, object data) {
			// Handled the same way as the wonder request, with tower_id added.
			if(ret == true)
			{
				long marchCount = 0;
				Hashtable tg = data as Hashtable;
				if(tg != null)
				{
					DB.DatabaseTools.UpdateData(tg, "capacity", ref marchCount);
				}

				if(callback != null)
					callback(marchCount);
			}
		}
		, true);		
	}

	/// <summary>
	/// 获取图腾的名子
	/// </summary>
	public static    string GetWonderTowerName(int towerId)
	{
		// Ids 1 to 4 map to a localization key, so 2 reads throne_miniwonder_2_name; any other id
		// gives an empty string.
		if(towerId >= 1 && towerId <= 4)
			return Utils.XLAT("throne_miniwonder_" + towerId + "_name");
		
		return string.Empty;
	}

	public static    string GetWonderTowerPrefabName(int towerId)
	{
		switch(towerId)
		{
		case 1:
			return "tower_northern01_01";
			
		case 2:
			return "tower_northern01_02";
			
		case 3:
			return "tower_northern02_01";
			
		case 4:
			return "tower_northern02_02";
			
		// Unknown ids fall back to the first tower's prefab.
		default:
			return "tower_northern01_01";
		}
	}

	public static void ShowKingdomTreasury(int kingdomId)
	{
		Hashtable ht = new Hashtable();
		ht.Add("kingdom_id", kingdomId);
		RequestManager.inst.SendRequest("king:loadTreasuryHouseData", ht, (bool success, object orgData) => {
			// Nothing opens when the request fails; the raw response is handed to the popup as a
			// Hashtable.
			if(success == false)
				return;

			UIManager.inst.OpenPopup("Wonder/KingdomTreasuryPopup",new KingdomTreasuryPopup.Parameter(){
				kingdomTreasuryData = orgData as Hashtable
			});
		},true);
	}
}
