/*
 * Builds the troop stats table from a loaded hashtable whose "headers" list names the columns and
 * whose other entries are rows keyed by internal id. BuildDB finds each column's index once, reads
 * every row through those indexes into a Unit_StatisticsInfo, and resolves the troop class through
 * the lookup table. PushData then stores the row under its internal id and its string ID, and also
 * registers it with ConfigManager. The lookups read those two dictionaries: by internal id, by
 * string ID, by type and tier, by the building that unlocks a troop, or by the building that
 * trains it. BuildDB must run before any lookup, since both dictionaries start empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Troop table (unit_stats): each row is one troop or trap type with its class, tier, stats, costs
/// and the building level that unlocks it (requirement id = building type, value = level).
/// </summary>
public class ConfigUnit_Statistics
{
    /// <summary>
    /// Keyed by internal id; dicByUniqueId maps the string ID to that key.
    /// </summary>
    private Dictionary<int, Unit_StatisticsInfo> datas = new Dictionary<int, Unit_StatisticsInfo>();
    /// <summary>
    /// Maps string ID to internal id. PushData fills it only for rows that also went into datas, so
    /// every value here is a key of datas.
    /// </summary>
    private Dictionary<string, int> dicByUniqueId = new Dictionary<string, int>();

    /// <summary>
    /// Expects res to be a Hashtable holding a "headers" ArrayList; if either is missing, it logs
    /// an error and returns without adding rows, so the table stays as it was.
    /// </summary>
    public void BuildDB(object res)
    {
        Hashtable datasObj = res as Hashtable;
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
        // Columns are located by header name, so the column order in the file can change without
        // touching the row reads below.
        int iId = ConfigManager.GetIndex(header, "id");
        int iTroop_Class_ID = ConfigManager.GetIndex(header, "troop_class_id");
        int iType = ConfigManager.GetIndex(header, "type");
        int iTroop_Tier = ConfigManager.GetIndex(header, "troop_tier");
        int iPower = ConfigManager.GetIndex(header, "power");
        int iStrength_1 = ConfigManager.GetIndex(header, "strength_1");
        int iStrength_2 = ConfigManager.GetIndex(header, "strength_2");
        int iWeakness_1 = ConfigManager.GetIndex(header, "weakness_1");
        int iWeakness_2 = ConfigManager.GetIndex(header, "weakness_2");
        int iAttack_Level = ConfigManager.GetIndex(header, "attack_level");
        int iDefense_Level = ConfigManager.GetIndex(header, "defense_level");
        int iHealth_Level = ConfigManager.GetIndex(header, "health_level");
        int iSpeed_Level = ConfigManager.GetIndex(header, "speed_level");
        int iDamage_Type = ConfigManager.GetIndex(header, "damage_type");
        int iImage = ConfigManager.GetIndex(header, "image");
        int iRequirement_ID_1 = ConfigManager.GetIndex(header, "requirement_id_1");
        int iRequirement_ID_2 = ConfigManager.GetIndex(header, "requirement_id_2");
        int iRequirement_Value_1 = ConfigManager.GetIndex(header, "requirement_value_1");
        int iRequirement_Value_2 = ConfigManager.GetIndex(header, "requirement_value_2");
        int iFood = ConfigManager.GetIndex(header, "food");
        int iWood = ConfigManager.GetIndex(header, "wood");
        int iOre = ConfigManager.GetIndex(header, "ore");
        int iSilver = ConfigManager.GetIndex(header, "silver");
        int iUpkeep = ConfigManager.GetIndex(header, "upkeep");
        int iTraining_Time = ConfigManager.GetIndex(header, "training_time");
        int iHeal_Food = ConfigManager.GetIndex(header, "heal_food");
        int iHeal_Wood = ConfigManager.GetIndex(header, "heal_wood");
        int iHeal_Ore = ConfigManager.GetIndex(header, "heal_ore");
        int iHeal_Honor = ConfigManager.GetIndex(header, "heal_honor");
        int iHeal_Silver = ConfigManager.GetIndex(header, "heal_silver");
        int iHeal_Time = ConfigManager.GetIndex(header, "heal_time");
        int iHealth = ConfigManager.GetIndex(header, "health");
        int iAttack = ConfigManager.GetIndex(header, "attack");
        int iDefense = ConfigManager.GetIndex(header, "defense");
        int iGatherCapacity = ConfigManager.GetIndex(header, "gather_capacity");
        int iSpeed = ConfigManager.GetIndex(header, "speed");
        int iAttackType = ConfigManager.GetIndex(header, "attack_type");
        int iDefenseType = ConfigManager.GetIndex(header, "defense_type");
        int iFromBuildingType = ConfigManager.GetIndex(header, "from_building_type");
        int iPriority = ConfigManager.GetIndex(header, "priority");
        int imGold = ConfigManager.GetIndex(header, "gold");
        int iBuildSpeed = ConfigManager.GetIndex(header, "build_speed");

        // The header row is dropped from the caller's table so the loop sees data rows only.
        datasObj.Remove("headers");
        // Keys that don't parse as an int are skipped without a log, and so are rows that aren't
        // ArrayLists; a key "1001" gives internal id 1001, while a key "meta" is ignored.
        foreach (object itemKey in datasObj.Keys)
        {
            int internalId;
            if (!Int32.TryParse(itemKey.ToString(), out internalId))
            {
                continue;
            }
            ArrayList item = datasObj[itemKey] as ArrayList;
            if (item == null)
                continue;

            string troopClassId = ConfigManager.GetString(item, iTroop_Class_ID);
            // The troop class is a lookup row; its internal id is 0 when the lookup has no such row.
            LookupInfo troopClass = ConfigManager.inst.DB_Lookup.GetData(troopClassId);
            // The constructor takes the internal id, the string ID from the "id" column and the
            // troop class's lookup internal id; the class string itself is also kept in
            // Troop_Class_ID below.
            Unit_StatisticsInfo data = new Unit_StatisticsInfo(internalId, ConfigManager.GetString(item, iId), troopClass == null ? 0 : troopClass.InternalID);
            data.Troop_Class_ID = ConfigManager.GetString(item, iTroop_Class_ID);
            data.Type = ConfigManager.GetString(item, iType);
            data.Troop_Tier = ConfigManager.GetInt(item, iTroop_Tier);
            data.Power = ConfigManager.GetInt(item, iPower);
            data.Strength_1 = ConfigManager.GetString(item, iStrength_1);
            data.Strength_2 = ConfigManager.GetString(item, iStrength_2);
            data.Weakness_1 = ConfigManager.GetString(item, iWeakness_1);
            data.Weakness_2 = ConfigManager.GetString(item, iWeakness_2);
            data.Attack_Level = ConfigManager.GetInt(item, iAttack_Level);
            data.Defense_Level = ConfigManager.GetInt(item, iDefense_Level);
            data.Health_Level = ConfigManager.GetInt(item, iHealth_Level);
            data.Speed_Level = ConfigManager.GetInt(item, iSpeed_Level);
            data.Damage_Type = ConfigManager.GetString(item, iDamage_Type);
            data.Image = ConfigManager.GetString(item, iImage);
            data.Requirement_ID_1 = ConfigManager.GetString(item, iRequirement_ID_1);
            data.Requirement_ID_2 = ConfigManager.GetString(item, iRequirement_ID_2);
            // Requirement values are read as doubles; GetUnitsUnlockedByBuilding casts the first
            // one to int, so 5.0 matches level 5, and so does 5.7, because the cast truncates.
            data.Requirement_Value_1 = ConfigManager.GetDouble(item, iRequirement_Value_1);
            data.Requirement_Value_2 = ConfigManager.GetDouble(item, iRequirement_Value_2);
            data.Food = ConfigManager.GetInt(item, iFood);
            data.Wood = ConfigManager.GetInt(item, iWood);
            data.Ore = ConfigManager.GetInt(item, iOre);
            data.Silver = ConfigManager.GetInt(item, iSilver);
            // Upkeep, Speed and mGold are read as floats, while the costs, times and combat stats
            // are read as ints.
            data.Upkeep = ConfigManager.GetFloat(item, iUpkeep);
            data.Training_Time = ConfigManager.GetInt(item, iTraining_Time);
            data.Heal_Food = ConfigManager.GetInt(item, iHeal_Food);
            data.Heal_Wood = ConfigManager.GetInt(item, iHeal_Wood);
            data.Heal_Ore = ConfigManager.GetInt(item, iHeal_Ore);
            data.Heal_Honor = ConfigManager.GetInt(item, iHeal_Honor);
            data.Heal_Silver = ConfigManager.GetInt(item, iHeal_Silver);
            data.Heal_Time = ConfigManager.GetInt(item, iHeal_Time);
            data.Health = ConfigManager.GetInt(item, iHealth);
            data.Attack = ConfigManager.GetInt(item, iAttack);
            data.Defense = ConfigManager.GetInt(item, iDefense);
            data.GatherCapacity = ConfigManager.GetInt(item, iGatherCapacity);
            data.Speed = ConfigManager.GetFloat(item, iSpeed);
            data.AttackType = ConfigManager.GetString(item, iAttackType);
            data.DefenseType = ConfigManager.GetString(item, iDefenseType);
            data.FromBuildingType = ConfigManager.GetString(item, iFromBuildingType);
            data.Priority = ConfigManager.GetInt(item, iPriority);
            data.mGold = ConfigManager.GetFloat(item, imGold);
            data.BuildSpeed = ConfigManager.GetInt(item, iBuildSpeed);

            // Keys "7" and "07" both parse to 7, and rows arrive in Hashtable key order, which
            // doesn't follow the file; which of two such rows PushData keeps is therefore not
            // fixed.
            PushData(data);
        }
    }

    /// <summary>
    /// The first row of an internal id wins, and a repeated string ID keeps its first row.
    /// </summary>
    private void PushData(Unit_StatisticsInfo data)
    {
        // An internal id that is already present, from an earlier row or an earlier BuildDB, keeps
        // its existing entry, and the new row is dropped without a log.
        if (!datas.ContainsKey(data.internalId))
        {
            datas.Add(data.internalId, data);
            // When the string ID is already mapped, the row is still stored by internal id, but
            // GetData(string) keeps returning the earlier row.
            if (!dicByUniqueId.ContainsKey(data.ID))
            {
                dicByUniqueId.Add(data.ID, data.internalId);
            }
            // Only rows that entered datas are handed to ConfigManager.AddData.
            ConfigManager.inst.AddData(data.internalId, data);
        }
    }

    /// <summary>
    /// Returns null for an unknown id, including before BuildDB has filled the table.
    /// </summary>
    public Unit_StatisticsInfo GetData(int internalId)
    {
        Unit_StatisticsInfo data = null;
        datas.TryGetValue(internalId, out data);
        return data;
    }

    /// <summary>
    /// A null or unknown ID returns null. The indexer on datas can't miss here, because
    /// dicByUniqueId only holds ids that PushData also put in datas.
    /// </summary>
    public Unit_StatisticsInfo GetData(string uniqueId)
    {
        int internalId;
        if (uniqueId == null || !dicByUniqueId.TryGetValue(uniqueId, out internalId))
            return null;
        return datas[internalId];
    }

    /// <summary>
    /// The troop of this class (Type: "infantry", "ranged", ...) at this tier, or null.
    /// </summary>
    public Unit_StatisticsInfo GetData(string type, int tier)
    {
        // This is a linear scan over every troop; if several rows share a type and tier, the first
        // one met in dictionary order is returned.
        foreach (Unit_StatisticsInfo info in datas.Values)
        {
            if (info.Type == type && info.Troop_Tier == tier)
                return info;
        }
        return null;
    }

    /// <summary>
    /// The troops that a building of this type unlocks at exactly this level, by internal id.
    /// </summary>
    public List<Unit_StatisticsInfo> GetUnitsUnlockedByBuilding(string buildingType, int level)
    {
        List<Unit_StatisticsInfo> result = new List<Unit_StatisticsInfo>();
        foreach (Unit_StatisticsInfo info in datas.Values)
        {
            // Requirement 1 names the building's config row (BarracksManager.IsUnitUnlocked reads its type).
            BuildingInfo building = string.IsNullOrEmpty(info.Requirement_ID_1) ? null : ConfigManager.inst.DB_Building.GetData(int.Parse(info.Requirement_ID_1));
            // A troop matches only when its building row exists, the row's Type equals
            // buildingType, and the truncated requirement value equals level exactly. A
            // requirement of 10 matches level 10 but not 11, so the list holds the troops that
            // first become available at that level, not every troop available there.
            if (building != null && building.Type == buildingType && (int)info.Requirement_Value_1 == level)
            {
                result.Add(info);
            }
        }
        // Sorting by internal id gives callers a fixed order, whatever order the dictionary
        // yields.
        result.Sort((a, b) => a.internalId.CompareTo(b.internalId));
        return result;
    }

    /// <summary>
    /// The troops trained in buildings of this type (FromBuildingType), by internal id.
    /// </summary>
    public List<Unit_StatisticsInfo> GetAllUnitStaticsticsInfosByBuildingType(string buildingType)
    {
        List<Unit_StatisticsInfo> result = new List<Unit_StatisticsInfo>();
        foreach (Unit_StatisticsInfo info in datas.Values)
        {
            // This is an exact, case-sensitive string comparison; a null FromBuildingType matches
            // only a null buildingType.
            if (info.FromBuildingType == buildingType)
                result.Add(info);
        }
        result.Sort((a, b) => a.internalId.CompareTo(b.internalId));
        return result;
    }
}
