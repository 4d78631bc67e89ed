/*
 * Loads a second quest table into QuestGroupMainInfo records, using the same columns and steps as
 * ConfigQuest. The one difference in loading is that "quests_group_id" is not read, so groupId
 * stays 0. Each row whose key parses as an integer is stored by internal ID with a string-ID side
 * map, and each stored record is also registered with ConfigManager.inst. Unlike ConfigQuest, a
 * lookup by internal ID has no fallback to another table.
 */
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Adds no members; it only gives this table its own record type while reusing every QuestInfo
/// field.
/// </summary>
public class QuestGroupMainInfo : QuestInfo{}


public class ConfigQuestGroupMain
{
	/// <summary>
	/// Main store keyed by internal ID and public, so callers can reach it directly.
	/// </summary>
	public Dictionary<int, QuestGroupMainInfo> datas;
	
	Dictionary<string, int> dicByUniqueId;
	public ConfigQuestGroupMain()
	{
		// Both maps are created here and never set to null, which is why Clear can call Clear on
		// them without null checks.
		datas = new Dictionary<int, QuestGroupMainInfo>();
		dicByUniqueId = new Dictionary<string, int>();
	}
	
	public void BuildDB(System.Object res)
	{
		Hashtable table = res as Hashtable;
		if (null == table)
		{
			D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
			return;
		}
		
		
		ArrayList headers = table["headers"] as ArrayList;
		if (null == headers)
		{
			D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
			return;
		}
		int id_index = ConfigManager.GetIndex(headers, "id");
		int type_index = ConfigManager.GetIndex(headers, "type");
		int priority_index = ConfigManager.GetIndex(headers, "priority");
		int image_index = ConfigManager.GetIndex(headers, "image");
		int category_index = ConfigManager.GetIndex(headers, "category");
		int quality_index = ConfigManager.GetIndex(headers, "quality");
		int fp_payout_index = ConfigManager.GetIndex(headers,"food_payout");
		int wp_payout_index = ConfigManager.GetIndex(headers,"wood_payout");
		int op_payout_index = ConfigManager.GetIndex(headers,"ore_payout");
		int sp_payout_index = ConfigManager.GetIndex(headers,"silver_payout");
		int gold_index = ConfigManager.GetIndex(headers,"gold");
		int reward_id_1_index = ConfigManager.GetIndex(headers, "reward_id_1");
		int reward_id_2_index = ConfigManager.GetIndex(headers, "reward_id_2");
		int reward_qty_1_index = ConfigManager.GetIndex(headers, "reward_value_1");
		int reward_qty_2_index = ConfigManager.GetIndex(headers, "reward_value_2");
		int hero_xp_payout_index = ConfigManager.GetIndex(headers, "player_xp");
		int visible_index = ConfigManager.GetIndex(headers, "visible");
		// name_index and loc_name_index both read "loc_name_id", so Name and Loc_Name get the same
		// text.
		int name_index = ConfigManager.GetIndex(headers, "loc_name_id");

		//诸侯战
		int power_index = ConfigManager.GetIndex(headers, "power");
		int normalChance_index = ConfigManager.GetIndex(headers, "normal_chance");
		int refreshChance_index = ConfigManager.GetIndex(headers, "refresh_chance");


		int dailyStreak_index = ConfigManager.GetIndex(headers, "daily_streak");
		
		int linkHudId_index = ConfigManager.GetIndex(headers, "goto_id");
		
		int formula_index = ConfigManager.GetIndex(headers, "formula");
		int value_index = ConfigManager.GetIndex(headers, "value");
		int loc_name_index = ConfigManager.GetIndex(headers, "loc_name_id");
		int loc_desc_index = ConfigManager.GetIndex(headers, "loc_description_id");
		
		// The headers entry is removed from the caller's table so the loop sees only data rows.
		table.Remove("headers");
		foreach (System.Object json in table.Keys)
		{
			// A fresh record is made per key before validation; a skipped key just discards it.
			QuestGroupMainInfo info = new QuestGroupMainInfo();
			// The row key, parsed as an integer, becomes the internal ID; keys that are not
			// integers are skipped silently.
			if (!int.TryParse(json.ToString(), out info.internalId))
			{
				continue;
			}
			ArrayList val = table[json] as ArrayList;
			if (null == val)
			{
				continue;
			}
			info.ID = ConfigManager.GetString(val, id_index);
			info.Type = ConfigManager.GetInt(val, type_index);
			info.Priority = ConfigManager.GetInt(val, priority_index);
			info.Image = ConfigManager.GetString(val, image_index);
			info.Category = ConfigManager.GetString(val, category_index);
			info.Quality = ConfigManager.GetInt(val, quality_index);
			info.DailyStreak = ConfigManager.GetInt(val, dailyStreak_index);
			info.Formula = ConfigManager.GetString(val, formula_index);
			info.Value = ConfigManager.GetInt(val, value_index);
			
			info.Food_Payout = ConfigManager.GetInt(val, fp_payout_index);
			info.Wood_Payout = ConfigManager.GetInt(val, wp_payout_index);
			info.Ore_Payout = ConfigManager.GetInt(val, op_payout_index);
			info.Silver_Payout = ConfigManager.GetInt(val, sp_payout_index);
			info.Reward_ID_1 = ConfigManager.GetInt(val, reward_id_1_index);
			info.Reward_ID_2 = ConfigManager.GetInt(val, reward_id_2_index);
			info.Reward_Value_1 = ConfigManager.GetInt(val, reward_qty_1_index);
			info.Reward_Value_2 = ConfigManager.GetInt(val, reward_qty_2_index);
			info.Hero_XP = ConfigManager.GetInt(val, hero_xp_payout_index);
			info.Visible = ConfigManager.GetBool(val, visible_index);
			info.Name = ConfigManager.GetString(val, name_index);
			info.Gold_PayOut = ConfigManager.GetInt(val, gold_index);
			info.power = ConfigManager.GetInt(val, power_index);
			info.normalChance = ConfigManager.GetDouble(val, normalChance_index);
			info.refreshChance = ConfigManager.GetDouble(val, refreshChance_index);
			info.LinkHudId = ConfigManager.GetInt(val, linkHudId_index);
			info.Loc_Name = ConfigManager.GetString(val, loc_name_index);
			info.Loc_Desc = ConfigManager.GetString(val, loc_desc_index);
			// PushData keeps only the first record per internal ID, so a duplicate row is lost
			// here.
			PushData(info.internalId, info.ID, info);
		}
	}
	
	public Dictionary<int, QuestGroupMainInfo>.ValueCollection Values { get { return datas.Values; } }
	
	private void PushData(int internalId, string uniqueId, QuestGroupMainInfo data)
	{
		// The first record for an internal ID wins; later ones are neither stored nor registered
		// with ConfigManager.
		if (!datas.ContainsKey(internalId))
		{
			datas.Add(internalId, data);
			// When string IDs repeat, the side map keeps the first internal ID.
			if(!dicByUniqueId.ContainsKey(uniqueId))
			{
				dicByUniqueId.Add(uniqueId, internalId);
			}
			ConfigManager.inst.AddData(internalId, data);
		}
		
	}
	
	public void Clear()
	{
		// Empties the maps but keeps the objects, so BuildDB can refill them.
		datas.Clear();
		dicByUniqueId.Clear();
	}
	
	public QuestGroupMainInfo GetData(int internalId)
	{
		// Returns null when the ID is not in this table; there is no alliance quest fallback here.
		if(datas.ContainsKey( internalId))
			return datas[internalId];		
		return null;
	}
	
	public QuestGroupMainInfo GetData(string uniqueId)
	{
		// Unknown string IDs return null.
		if (!dicByUniqueId.ContainsKey(uniqueId))
		{
			return null;
		}
		return datas[dicByUniqueId[uniqueId]];
	}
	
}
