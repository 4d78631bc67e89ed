/*
 * Loads the alliance quest table from a hashtable made of a "headers" list plus one row list per
 * internal-id key. BuildDB finds each column's index once, then builds an AllianceQuestInfo from
 * each row using those indexes. PushData stores the first row for each id both in this table and
 * in ConfigManager's shared store. Get and GetQuestInfo return null for unknown ids.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance quest table. Its rows are quests (AllianceQuestInfo is a QuestInfo), read by column
/// name as ConfigQuest reads the quest table, plus the alliance columns: duration, honor, alliance
/// experience and fund. ConfigQuest.GetData falls back to this table for ids it does not hold.
/// </summary>
public class ConfigAllianceQuest
{
    /// <summary>
    /// Created up front, so Get and Contains work even if BuildDB never ran.
    /// </summary>
    private Dictionary<int, AllianceQuestInfo> datas = new Dictionary<int, AllianceQuestInfo>();

    public void BuildDB(object res)
    {
        Hashtable table = res as Hashtable;
        // A missing table or header row is logged, and nothing is loaded.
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
        // Column positions are found once by name and reused for every row.
        int id_index = ConfigManager.GetIndex(headers, "id");
        int priority_index = ConfigManager.GetIndex(headers, "priority");
        int image_index = ConfigManager.GetIndex(headers, "image");
        int category_index = ConfigManager.GetIndex(headers, "category");
        int quality_index = ConfigManager.GetIndex(headers, "quality");
        int fp_payout_index = ConfigManager.GetIndex(headers, "food_payout");
        int wp_payout_index = ConfigManager.GetIndex(headers, "wood_payout");
        int op_payout_index = ConfigManager.GetIndex(headers, "ore_payout");
        int sp_payout_index = ConfigManager.GetIndex(headers, "silver_payout");
        int gold_index = ConfigManager.GetIndex(headers, "gold");
        int reward_id_1_index = ConfigManager.GetIndex(headers, "reward_id_1");
        int reward_id_2_index = ConfigManager.GetIndex(headers, "reward_id_2");
        int reward_qty_1_index = ConfigManager.GetIndex(headers, "reward_value_1");
        int reward_qty_2_index = ConfigManager.GetIndex(headers, "reward_value_2");
        int hero_xp_payout_index = ConfigManager.GetIndex(headers, "player_xp");
        int name_index = ConfigManager.GetIndex(headers, "loc_name_id");
        int loc_desc_index = ConfigManager.GetIndex(headers, "loc_description_id");
        int power_index = ConfigManager.GetIndex(headers, "power");
        int honor_index = ConfigManager.GetIndex(headers, "honor");
        int alliance_xp_index = ConfigManager.GetIndex(headers, "alliance_xp");
        int alliance_fund_index = ConfigManager.GetIndex(headers, "alliance_fund");
        int duration_index = ConfigManager.GetIndex(headers, "duration_time");

        // The header row is dropped from the caller's table so the loop sees data rows only.
        table.Remove("headers");
        // Row keys are internal ids as text; keys that are not numeric are skipped.
        foreach (object key in table.Keys)
        {
            AllianceQuestInfo info = new AllianceQuestInfo();
            // TryParse writes straight into info.internalId; on failure the object is thrown away.
            if (!int.TryParse(key.ToString(), out info.internalId))
            {
                continue;
            }
            ArrayList val = table[key] as ArrayList;
            // Rows that are not lists are skipped.
            if (null == val)
            {
                continue;
            }
            info.ID = ConfigManager.GetString(val, id_index);
            info.Priority = ConfigManager.GetInt(val, priority_index);
            info.Image = ConfigManager.GetString(val, image_index);
            info.Category = ConfigManager.GetString(val, category_index);
            info.Quality = ConfigManager.GetInt(val, quality_index);
            info.Food_Payout = ConfigManager.GetInt(val, fp_payout_index);
            info.Wood_Payout = ConfigManager.GetInt(val, wp_payout_index);
            info.Ore_Payout = ConfigManager.GetInt(val, op_payout_index);
            info.Silver_Payout = ConfigManager.GetInt(val, sp_payout_index);
            info.Gold_PayOut = ConfigManager.GetInt(val, gold_index);
            info.Reward_ID_1 = ConfigManager.GetInt(val, reward_id_1_index);
            info.Reward_ID_2 = ConfigManager.GetInt(val, reward_id_2_index);
            info.Reward_Value_1 = ConfigManager.GetInt(val, reward_qty_1_index);
            info.Reward_Value_2 = ConfigManager.GetInt(val, reward_qty_2_index);
            info.Hero_XP = ConfigManager.GetInt(val, hero_xp_payout_index);
            info.Name = ConfigManager.GetString(val, name_index);
            // Loc_Name copies the same loc_name_id value as Name.
            info.Loc_Name = info.Name;
            info.Loc_Desc = ConfigManager.GetString(val, loc_desc_index);
            info.power = ConfigManager.GetInt(val, power_index);
            info.Honor = ConfigManager.GetInt(val, honor_index);
            info.Alliance_XP = ConfigManager.GetInt(val, alliance_xp_index);
            info.Alliance_Fund = ConfigManager.GetInt(val, alliance_fund_index);
            info.Duration_Time = ConfigManager.GetInt(val, duration_index);
            PushData(info);
        }
    }

    /// <summary>
    /// The first row of an internal id wins.
    /// </summary>
    private void PushData(AllianceQuestInfo info)
    {
        // Repeated ids are dropped from both stores, so this table and ConfigManager keep the same
        // row.
        if (!datas.ContainsKey(info.internalId))
        {
            datas.Add(info.internalId, info);
            ConfigManager.inst.AddData(info.internalId, info);
        }
    }

    public bool Contains(int internalId)
    {
        return datas.ContainsKey(internalId);
    }

    public AllianceQuestInfo Get(int internalId)
    {
        AllianceQuestInfo info = null;
        datas.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// Returns the row as its base QuestInfo, or null when the id is absent.
    /// </summary>
    public QuestInfo GetQuestInfo(int internalId)
    {
        return Get(internalId);
    }
}
