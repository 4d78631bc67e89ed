/*
 * Loads tile statistics rows into Tile_StatisticsInfo records. The input hashtable's "headers"
 * entry gives column positions, and every other entry is a row keyed by its numeric internal id.
 * Records are kept by internal id and by string ID, and each newly added one is registered with
 * ConfigManager.inst. Both GetData overloads resolve to the same records and return null when the
 * key is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Tile_StatisticsInfo
{
	public int internalId;
	public string ID;
	public string Tile_ID;
	public string Tile_Name_LOC_ID;
	public string Tile_Description_LOC_ID;
	public string Tile_Image_ID;
	public int Level;
	public string Resource_Type;
	public int Amount_Stored;
	public float Gathering_Rate;
	public string Reward_ID_1;
	public string Reward_ID_2;
	public string Reward_ID_3;
	public string Reward_ID_4;
	public string Reward_ID_5;
	public string Reward_ID_6;
	public string Reward_ID_7;
	public string Reward_ID_8;
	public string Reward_ID_9;

}

public class ConfigTile_Statistics
{
	/// <summary>
	/// Public, so callers can read it directly. Rows enter only through PushData.
	/// </summary>
	public Dictionary<int, Tile_StatisticsInfo> datas;
	/// <summary>
	/// Maps the string ID to the internal id, and from there to datas.
	/// </summary>
	private Dictionary<string, int> dicByUniqueId;

	public ConfigTile_Statistics()
	{
		datas = new Dictionary<int, Tile_StatisticsInfo>();
		dicByUniqueId = new Dictionary<string, int>();
	}

	public void BuildDB(object res)
	{
		Hashtable datasObj = res as Hashtable;
		// A missing or wrong-typed input or header is logged and ends the load with nothing added.
		if (datasObj == null)
		{
			D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
			return;
		}
		ArrayList header = datasObj["headers"] as ArrayList;
		if (header == null)
		{
			D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
			return;
		}
		int iId = ConfigManager.GetIndex(header, "id");
		int iTile_id = ConfigManager.GetIndex(header, "tile_id");
		int iTile_Name_LOC_ID = ConfigManager.GetIndex(header, "loc_name_id");
		int iTile_Description_LOC_ID = ConfigManager.GetIndex(header, "loc_description_id");
		int iTile_Image_ID = ConfigManager.GetIndex(header, "image");
		int iLevel = ConfigManager.GetIndex(header, "level");
		int iResource_Type = ConfigManager.GetIndex(header, "resource_type");
		int iAmount_Stored = ConfigManager.GetIndex(header, "amount_stored");
		int iGathering_Rate = ConfigManager.GetIndex(header, "gather_rate");
		int iReward_ID_1 = ConfigManager.GetIndex(header, "reward_id_1");
		int iReward_ID_2 = ConfigManager.GetIndex(header, "reward_id_2");
		int iReward_ID_3 = ConfigManager.GetIndex(header, "reward_id_3");
		int iReward_ID_4 = ConfigManager.GetIndex(header, "reward_id_4");
		int iReward_ID_5 = ConfigManager.GetIndex(header, "reward_id_5");
		int iReward_ID_6 = ConfigManager.GetIndex(header, "reward_id_6");
		int iReward_ID_7 = ConfigManager.GetIndex(header, "reward_id_7");
		int iReward_ID_8 = ConfigManager.GetIndex(header, "reward_id_8");
		int iReward_ID_9 = ConfigManager.GetIndex(header, "reward_id_9");

		// Removed before enumeration, because changing the hashtable inside the foreach would
		// throw.
		datasObj.Remove("headers");
		foreach (object itemKey in datasObj.Keys)
		{
			Tile_StatisticsInfo data = new Tile_StatisticsInfo();
			// TryParse writes straight into the new record's internalId. A key that does not parse
			// discards the record.
			if (!Int32.TryParse(itemKey.ToString(), out data.internalId))
			{
				continue;
			}

			ArrayList item = datasObj[itemKey] as ArrayList;
			if (item == null)
				continue;

			data.ID = ConfigManager.GetString(item, iId);
			data.Tile_ID = ConfigManager.GetString(item, iTile_id);
			data.Tile_Name_LOC_ID = ConfigManager.GetString(item, iTile_Name_LOC_ID);
			data.Tile_Description_LOC_ID = ConfigManager.GetString(item, iTile_Description_LOC_ID);
			data.Tile_Image_ID = ConfigManager.GetString(item, iTile_Image_ID);
			data.Level = ConfigManager.GetInt(item, iLevel);
			data.Resource_Type = ConfigManager.GetString(item, iResource_Type);
			data.Amount_Stored = ConfigManager.GetInt(item, iAmount_Stored);
			// Read as a float, while Amount_Stored and Level are ints.
			data.Gathering_Rate = ConfigManager.GetFloat(item, iGathering_Rate);
			// All nine reward columns are copied as strings, empty slots included.
			data.Reward_ID_1 = ConfigManager.GetString(item, iReward_ID_1);
			data.Reward_ID_2 = ConfigManager.GetString(item, iReward_ID_2);
			data.Reward_ID_3 = ConfigManager.GetString(item, iReward_ID_3);
			data.Reward_ID_4 = ConfigManager.GetString(item, iReward_ID_4);
			data.Reward_ID_5 = ConfigManager.GetString(item, iReward_ID_5);
			data.Reward_ID_6 = ConfigManager.GetString(item, iReward_ID_6);
			data.Reward_ID_7 = ConfigManager.GetString(item, iReward_ID_7);
			data.Reward_ID_8 = ConfigManager.GetString(item, iReward_ID_8);
			data.Reward_ID_9 = ConfigManager.GetString(item, iReward_ID_9);

			PushData(data.internalId, data.ID, data);
		}
	}

	public Dictionary<int, Tile_StatisticsInfo>.ValueCollection Values { get { return datas.Values; } }

	private void PushData(int internalId, string uniqueId, Tile_StatisticsInfo data)
	{
		// The first record for an internal id wins, and later duplicates are not registered. A
		// repeated string ID keeps its first internal id.
		if (!datas.ContainsKey(internalId))
		{
			datas.Add(internalId, data);
			if (!dicByUniqueId.ContainsKey(uniqueId))
			{
				dicByUniqueId.Add(uniqueId, internalId);
			}
			ConfigManager.inst.AddData(internalId, data);
		}
	}

	/// <summary>
	/// Both maps stay allocated for reuse by a later BuildDB.
	/// </summary>
	public void Clear()
	{
		if (datas != null)
		{
			datas.Clear();
		}
		if (dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
		}
	}

	public Tile_StatisticsInfo GetData(int internalId)
	{
		if (datas.ContainsKey(internalId))
		{
			return datas[internalId];
		}

		return null;
	}

	public Tile_StatisticsInfo GetData(string uniqueId)
	{
		if (!dicByUniqueId.ContainsKey(uniqueId))
			return null;

		// PushData only maps a string ID after storing its record, so the lookup through datas is
		// expected to find it.
		return datas[dicByUniqueId[uniqueId]];
	}
}
