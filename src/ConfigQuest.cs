/*
 * Defines the quest record QuestInfo and the table that loads quest rows from a hashtable made of
 * a "headers" list plus data rows. BuildDB finds every column position once, then handles each row
 * whose key parses as an integer. It fills a new QuestInfo and passes it to PushData, which stores
 * it by internal ID, maps its string ID and registers it with ConfigManager.inst. A lookup by
 * internal ID falls back to ConfigManager.inst.DB_AllianceQuest when the quest is not in this
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestInfo
{
    public enum Cat
    {
        Build = 0,     //buil
        March,       //attk
        Train,       //tran
        Research,      //reac
        Daily,      //dily
        Alliance,    //alla
        PVE,      //pve
        PVP,      //pvp
        Resource,   //rsrc
        /// <summary>
        /// COUNT follows the last real category, so its value is 9, the number of categories; code
        /// can use it to size arrays or bound loops.
        /// </summary>
        COUNT
    }

	public enum RequirementType
	{
		event_building_built,
		pve,
		event_unit_trained,
		timer,
		player,
		resource,
		alliance,
		event_research_finished,
		daily,
		alliance_point,
		daily_point,
		event_march,
		event_alliance_joined,
		event_unit_killed,
		event_pve,
	}

	/// <summary>
	/// One requirement entry pairs a requirement kind with a target ID and a required amount.
	/// </summary>
	public class Requirement
	{
		public QuestInfo.RequirementType Requirement_Type;
		public string Requirement_ID;
		public int Requirement_Value;
	}
	
	/// <summary>
	/// Taken from the row's table key rather than a column; see the TryParse in BuildDB.
	/// </summary>
	public int internalId;
	public string ID;
	public int Type;
	public int Priority;
	public string Prerequisite;
	public string Image;
	public string Category;
	public int Quality;
	public List<Requirement> requirements;
	public int Food_Payout;
	public int Wood_Payout;
	public int Ore_Payout;
	public int Silver_Payout;
	public int Gold_PayOut;
	public int Reward_ID_1;
	public int Reward_ID_2;
	public int Reward_Value_1;
	public int Reward_Value_2;
	public int DailyStreak;
	public bool Visible;
	public string Name;
	public string Brief;		//描述
	public string Description;
	public int LinkHudId;

	public int power;
	public double normalChance;
	public double refreshChance;

	public string Formula;
	public int Value;

	public string Loc_Name;
	public string Loc_Desc;
	public int groupId;

    //诸侯战
    public int Hero_XP;
    public int Honor;
    public int Alliance_XP;
    public int Alliance_Fund;
    public int Duration_Time;
}

public class ConfigQuest
{
	/// <summary>
	/// Main store keyed by internal ID; it is public, so callers can read or change it directly.
	/// </summary>
	public Dictionary<int, QuestInfo> datas;
	
	/// <summary>
	/// Maps string ID to internal ID; GetData(string) resolves through it into datas.
	/// </summary>
	Dictionary<string, int> dicByUniqueId;
	public ConfigQuest()
	{
		datas = new Dictionary<int, QuestInfo>();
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
		// Each index is resolved once from the headers, so every row below is read by column
		// position.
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
		// name_index and loc_name_index below both read "loc_name_id", so Name and Loc_Name always
		// hold the same text.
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
		int groupId_index = ConfigManager.GetIndex(headers, "quests_group_id");

		// The headers entry is removed from the caller's table so the key loop sees only data
		// rows.
		table.Remove("headers");
		foreach (System.Object json in table.Keys)
		{
			// A fresh record is made for each key before the key is checked, so a skipped key just
			// discards it.
			QuestInfo info = new QuestInfo();
			// TryParse writes the parsed key straight into info.internalId; keys that are not
			// integers are skipped.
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
			// Hero_XP is filled from the "player_xp" column.
			info.Hero_XP = ConfigManager.GetInt(val, hero_xp_payout_index);
			info.Visible = ConfigManager.GetBool(val, visible_index);
			info.Name = ConfigManager.GetString(val, name_index);
			info.Gold_PayOut = ConfigManager.GetInt(val, gold_index);
			info.power = ConfigManager.GetInt(val, power_index);
			info.normalChance = ConfigManager.GetDouble(val, normalChance_index);
			info.refreshChance = ConfigManager.GetDouble(val, refreshChance_index);
			// LinkHudId is filled from the "goto_id" column.
			info.LinkHudId = ConfigManager.GetInt(val, linkHudId_index);
			info.Loc_Name = ConfigManager.GetString(val, loc_name_index);
			info.Loc_Desc = ConfigManager.GetString(val, loc_desc_index);
			info.groupId = ConfigManager.GetInt(val, groupId_index);
			// Nothing is stored unless PushData accepts the record; a duplicate internal ID is
			// dropped there.
			PushData(info.internalId, info.ID, info);
		}
	}
	
	public Dictionary<int, QuestInfo>.ValueCollection Values { get { return datas.Values; } }

	private void PushData(int internalId, string uniqueId, QuestInfo data)
	{
		// The first row for an internal ID wins; a later duplicate is neither stored nor
		// registered with ConfigManager.
		if (!datas.ContainsKey(internalId))
		{
			datas.Add(internalId, data);
			// If two quests share a string ID, the string lookup keeps the first internal ID.
			if(!dicByUniqueId.ContainsKey(uniqueId))
			{
				dicByUniqueId.Add(uniqueId, internalId);
			}
			ConfigManager.inst.AddData(internalId, data);
		}
		
	}

	public void Clear()
	{
		if(datas != null)
			datas.Clear();
		if(dicByUniqueId != null)
			dicByUniqueId.Clear();
	}
	
	/// <summary>
	/// This table is checked first; only an internal ID missing here is looked up in the alliance
	/// quest table, and null is returned if neither has it.
	/// </summary>
	public QuestInfo GetData(int internalId)
	{
		if(datas.ContainsKey( internalId))
			return datas[internalId];
		else if( ConfigManager.inst.DB_AllianceQuest.Contains(internalId))
		{
			return ConfigManager.inst.DB_AllianceQuest.GetQuestInfo(internalId);
		}
		return null;
	}

	public QuestInfo GetData(string uniqueId)
	{
		// Unknown string IDs return null; unlike the int overload, there is no alliance quest
		// fallback here.
		if (!dicByUniqueId.ContainsKey(uniqueId))
		{
			return null;
		}
		return datas[dicByUniqueId[uniqueId]];
	}

}
