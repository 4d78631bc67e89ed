/*
 * BuildingInfo holds one parsed building-level row, and its Benefit* getters pass the base build
 * costs through the benefit-calc table. ConfigBuilding wraps ConfigParseEx and finds rows by
 * "type_level" string, by row ID or by internal ID. On first use it caches the max level per type
 * and the level-1 rural and urban lists. Clear resets only those caches.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class BuildingInfo
{
    public const string CITY_ZONE_RURAL = "rural";
    public const string CITY_ZONE_FIXED = "fixed";
    public const string CITY_ZONE_URBAN = "urban";

    public int internalId;

    [Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public string Type;
    [Config(Name = "city_zone")]
    public string City_Zone;
    [Config(Name = "destroyed")]
    public int Destrotyed;
    [Config(Name = "priority")]
    public int Priority;
    [Config(Name = "unique")]
    public int unique;
    /// <summary>
    /// Only a stored value of exactly 1 counts as true; the Benefit_Display getters below follow
    /// the same rule.
    /// </summary>
    public bool Unique
    {
        get { return unique == 1; }
    }
    [Config(Name = "level")]
    public int Building_Lvl;
    [Config(Name = "req_id_1")]
    public string Requirement_ID_1;
    [Config(Name = "req_id_2")]
    public string Requirement_ID_2;
    [Config(Name = "req_id_3")]
    public string Requirement_ID_3;
    [Config(Name = "req_id_4")]
    public string Requirement_ID_4;
    [Config(Name = "req_id_5")]
    public string Requirement_ID_5;
    [Config(Name = "req_value_1")]
    public int Requirement_Value_1;
    [Config(Name = "req_value_2")]
    public int Requirement_Value_2;
    [Config(Name = "req_value_3")]
    public int Requirement_Value_3;
    [Config(Name = "req_value_4")]
    public int Requirement_Value_4;
    [Config(Name = "req_value_5")]
    public int Requirement_Value_5;
    [Config(Name = "food")]
    public double Food;
    [Config(Name = "wood")]
    public double Wood;
    [Config(Name = "ore")]
    public double Ore;
    [Config(Name = "silver")]
    public double Silver;
    [Config(Name = "build_time")]
    public double Build_Time;
    [Config(Name = "benefit_id_1")]
    public string Benefit_ID_1;
    [Config(Name = "benefit_id_2")]
    public string Benefit_ID_2;
    [Config(Name = "benefit_id_3")]
    public string Benefit_ID_3;
    [Config(Name = "benefit_id_4")]
    public string Benefit_ID_4;
    [Config(Name = "benefit_value_1")]
    public double Benefit_Value_1;
    [Config(Name = "benefit_value_2")]
    public double Benefit_Value_2;
    [Config(Name = "benefit_value_3")]
    public double Benefit_Value_3;
    [Config(Name = "benefit_value_4")]
    public double Benefit_Value_4;
    [Config(Name = "benefit_display_1")]
    public int benefit_Display_1;
    public bool Benefit_Display_1
    {
        get { return benefit_Display_1 == 1;}
    }
    [Config(Name = "benefit_display_2")]
    public int benefit_Display_2;
    public bool Benefit_Display_2
    {
        get { return benefit_Display_2 == 1; }
    }
    [Config(Name = "benefit_display_3")]
    public int benefit_Display_3;
    public bool Benefit_Display_3
    {
        get { return benefit_Display_3 == 1; }
    }
    [Config(Name = "benefit_display_4")]
    public int benefit_Display_4;
    public bool Benefit_Display_4
    {
        get { return benefit_Display_4 == 1; }
    }
    /// <summary>
    /// GenerateInHour and Storage are filled from the rural_benefits_1 and rural_benefits_2
    /// columns.
    /// </summary>
    [Config(Name = "rural_benefits_1")]
    public int GenerateInHour;
    [Config(Name = "rural_benefits_2")]
    public int Storage;
    [Config(Name = "collect_min")]
    public int CollectionMin;
    [Config(Name = "speedup_gold")]
    public int SpeedupGold;
    [Config(Name = "hero_xp")]
    public int Hero_XP;
    [Config(Name = "power")]
    public int Power;
    [Config(Name = "image_path")]
    public string Building_ImagePath;
    [Config(Name = "loc_id")]
    public string Building_LOC_ID;

    /// <summary>
    /// Localization keys are built from ID plus a suffix; they do not use Building_LOC_ID.
    /// </summary>
    public string Building_Description_LOC_ID
    {
        get
        {
            return ID + "_description";
        }
    }

    public string Building_NAME_LOC_ID
    {
        get
        {
            return ID + "_name";
        }
    }

    /// <summary>
    /// Runs Wood through the "calc_construct_wood_cost" calc, clamps negatives to 0 and truncates.
    /// For example, a base of 1000 with a result of 850.6 returns 850, and if that calc row is
    /// missing it returns 1000. The other three cost getters work the same way.
    /// </summary>
    public int BenefitWood
    {
        get
        {
            return (int)UnityEngine.Mathf.Max(0, ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)Wood, "calc_construct_wood_cost"));
        }
    }

    public int BenefitFood
    {
        get
        {
            return (int)UnityEngine.Mathf.Max(0, ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)Food, "calc_construct_food_cost"));
        }
    }

    public int BenefitOre
    {
        get
        {
            return (int)UnityEngine.Mathf.Max(0, ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)Ore, "calc_construct_ore_cost"));
        }
    }

    public int BenefitSilver
    {
        get
        {
            return (int)UnityEngine.Mathf.Max(0, ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)Silver, "calc_construct_silver_cost"));
        }
    }
}

public class ConfigBuilding
{
    /// <summary>
    /// Lazy-cache flags set by GetBuildingInfosOfZone and GetMaxLevelByType and reset by Clear.
    /// BuildDB does not reset them, so rebuilding without Clear keeps stale caches.
    /// </summary>
    private bool _zoneBuildingReady = false;
    private bool _maxLevelsReady = false;

    private ConfigParseEx<BuildingInfo> _parse = new ConfigParseEx<BuildingInfo>();
    private List<BuildingInfo> _ruralBuildings = new List<BuildingInfo>();
    private List<BuildingInfo> _urbanBuildings = new List<BuildingInfo>();
    private Dictionary<string, int> _maxLevels = new Dictionary<string, int>();

    public ConfigBuilding()
    { }

    public void BuildDB(object res)
    {
        _parse.Initialize(res as Hashtable);
    }

    /// <summary>
    /// Gets the data of the building
    /// </summary>
    /// <returns>The data.</returns>
    /// <param name="buildName">Build name.</param>
    /// <param name="level">Level of the building.</param>
    public BuildingInfo GetData(string buildName, int level)
    {
        // Row IDs are "{type}_{level}", e.g. ("x", 3) looks up "x_3".
        string key = buildName + "_" + level.ToString();
        return GetData(key);
    }

    public BuildingInfo GetData(string id)
    {
        int internalId = _parse.s2i(id);
        return GetData(internalId);
    }

    public BuildingInfo GetData(int internalId)
    {
        var data = _parse.Get(internalId);
        if (data != null)
        {
            // Writes the internal ID onto the returned row so callers can use it for later
            // GetData(int) lookups.
            data.internalId = internalId;
        }
        return data;
    }

    /// <summary>
    /// Gets the max level of the building by type
    /// </summary>
    /// <returns>The max level.</returns>
    /// <param name="type">Type.</param>
    public int GetMaxLevelByType(string type)
    {
        // The first call scans every row and records the highest Building_Lvl per Type, with a
        // floor of 0. Later calls read only the cache, and a type with no rows throws
        // KeyNotFoundException.
        if (!_maxLevelsReady)
        {
            List<int> ids = _parse.InternalIds;
            for (int i = 0; i < ids.Count; i++)
            {
                int internalId = ids[i];
                BuildingInfo buildingInfo = GetData(internalId);
                int val;
                if (!_maxLevels.TryGetValue(buildingInfo.Type, out val))
                {
                    _maxLevels[buildingInfo.Type] = val = 0;
                }
                if (buildingInfo.Building_Lvl > val)
                {
                    _maxLevels[buildingInfo.Type] = buildingInfo.Building_Lvl;
                }
            }

            _maxLevelsReady = true;
        }
        return _maxLevels[type];
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        // Only the derived caches are reset; the parsed rows in _parse remain available.
        _ruralBuildings.Clear();
        _urbanBuildings.Clear();
        _maxLevels.Clear();

        _zoneBuildingReady = false;
        _maxLevelsReady = false;
    }

    /// <summary>
    /// Zone 1 returns rural and zone 2 urban level-1 buildings; "fixed" rows and other zone numbers
    /// return null or nothing. The returned lists are the cached ones themselves, so changes made
    /// by callers persist.
    /// </summary>
    public List<BuildingInfo> GetBuildingInfosOfZone(int cityZone)
    {
        if (!_zoneBuildingReady)
        {
            List<int> ids = _parse.InternalIds;
            for (int i = 0; i < ids.Count; i++)
            {
                BuildingInfo info = GetData(ids[i]);
                if (info.Building_Lvl == 1)
                {
                    if (info.City_Zone == "rural")
                    {
                        _ruralBuildings.Add(info);
                    }
                    else if (info.City_Zone == "urban")
                    {
                        _urbanBuildings.Add(info);
                    }
                }
            }

            _zoneBuildingReady = true;
        }

        switch (cityZone)
        {
            case 1: return _ruralBuildings;
            case 2: return _urbanBuildings;
        }
        return null;
    }
}
