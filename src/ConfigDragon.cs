/*
 * Loads dragon level rows from a config hashtable and answers lookups over them: by internal ID,
 * by string ID, by dragon level, and by derived thresholds such as the lowest level that unlocks a
 * skill slot or a tendency skill level. BuildDB must run first, since it initializes both the
 * parser and the level column cache that the queries read through. Most queries walk the parser's
 * InternalIds list and fetch each row through GetDragonInfo(int), so they see rows in that list's
 * order. Only level lookups are memoized, in a dictionary that Clear empties.
 */
using System.Collections.Generic;

public class DragonInfo
{
    /// <summary>
    /// Not a config column; GetDragonInfo(int) writes the lookup key here on each fetch.
    /// </summary>
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "level")]
    public int level;
    [Config(Name = "exp")]
    public int exp;
    [Config(Name = "level_boost")]
    public float level_boost;
    [Config(Name = "age")]
    public int age;
    [Config(Name = "power")]
    public int power;
    [Config(Name = "skill_slot")]
    public int skill_slot;
    [Config(Name = "tendency_min")]
    public int tendency_min;
    [Config(Name = "min_light_1")]
    public float min_light_1;
    [Config(Name = "min_light_2")]
    public float min_light_2;
    [Config(Name = "min_dark_1")]
    public float min_dark_1;
    [Config(Name = "min_dark_2")]
    public float min_dark_2;
    [Config(Name = "tendency_skill_level")]
    public int tendency_skill_level;
    [Config(Name = "tendency_skill_rate")]
    public float tendency_skill_rate;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;
}

public class ConfigDragon
{
    private ConfigParseEx<DragonInfo> _parse = new ConfigParseEx<DragonInfo>();

    private ConfigFieldCache<int> _levelCache = new ConfigFieldCache<int>();

    /// <summary>
    /// Memo for GetDragonInfoByLevel, filled lazily the first time each level is requested.
    /// </summary>
    private Dictionary<int, DragonInfo> _dragonByLevel = new Dictionary<int, DragonInfo>();

    public void BuildDB(object res)
    {
        _parse.Initialize(res as System.Collections.Hashtable);
        // Holds the "level" column per internal ID, which GetDragonInfoByLevel scans without
        // fetching whole rows.
        _levelCache.Initialize(_parse, "level");
    }

    public List<DragonInfo> GetDragonInfoList()
    {
        List<DragonInfo> dragonInfoList = new List<DragonInfo>();
        List<int> internalIds = _parse.InternalIds;
        for (int index = 0; index < internalIds.Count; ++index)
        {
            DragonInfo dragonInfo = GetDragonInfo(internalIds[index]);
            dragonInfoList.Add(dragonInfo);
        }
        return dragonInfoList;
    }

    public DragonInfo GetDragonInfo(int internalId)
    {
        DragonInfo dragonInfo = _parse.Get(internalId);
        if (dragonInfo != null)
        {
            // Stamps the key onto the record so callers of either overload can read it back; a
            // null result is returned unchanged.
            dragonInfo.internalId = internalId;
        }
        return dragonInfo;
    }

    public DragonInfo GetDragonInfo(string id)
    {
        // Converts the string ID to an internal ID, then takes the same path as the int overload.
        int internalId = _parse.s2i(id);
        return GetDragonInfo(internalId);
    }
    
    public DragonInfo GetDragonInfoByLevel(int level)
    {
        DragonInfo dragonInfo;
        // When no row has the requested level, dragonInfo stays null (TryGetValue's default) and
        // nothing is cached, so the next call for that level scans again.
        if (!_dragonByLevel.TryGetValue(level, out dragonInfo))
        {
            List<int> internalIds = _parse.InternalIds;
            for (int index = 0; index < internalIds.Count; ++index)
            {
                int internalId = internalIds[index];
                int dragonLevel = _levelCache.Get(internalId);
                if (dragonLevel == level)
                {
                    dragonInfo = GetDragonInfo(internalId);
                    _dragonByLevel.Add(level, dragonInfo);
                }
            }
        }
        return dragonInfo;
    }

    private List<DragonInfo> GetDragonInfosByTendencySkillLevel(int tendencySkillLevel)
    {
        List<DragonInfo> dragonInfoList = new List<DragonInfo>();
        List<int> internalIds = _parse.InternalIds;
        for (int index = 0; index < internalIds.Count; ++index)
        {
            DragonInfo dragonInfo = GetDragonInfo(internalIds[index]);
            if (dragonInfo.tendency_skill_level == tendencySkillLevel)
            {
                dragonInfoList.Add(dragonInfo);
            }
        }
        return dragonInfoList;
    }

    public DragonInfo GetDragonTendencySkillUnlockLevel(int tendencySkillLevel)
    {
        // Yields int.MaxValue when no row has that tendency skill level, and that value is passed
        // on to the level lookup.
        int dragonLevel = GetDragonTendencySkillLevelLimit(tendencySkillLevel);
        return GetDragonInfoByLevel(dragonLevel);
    }

    public int GetDragonTendencySkillLevelLimit(int tendencySkillLevel)
    {
        List<DragonInfo> dragonInfoList = GetDragonInfosByTendencySkillLevel(tendencySkillLevel);
        // Minimum over matching rows; e.g. rows at levels 12, 8 and 20 give 8, and no matches
        // leave int.MaxValue.
        int level = int.MaxValue;
        for (int index = 0; index < dragonInfoList.Count; ++index)
        {
            if (dragonInfoList[index].level < level)
            {
                level = dragonInfoList[index].level;
            }
        }
        return level;
    }

    public int GetSlotUnlockLevel(int slotIndex)
    {
        // slotIndex is zero-based, so index 1 needs a row with at least 2 skill slots; the result
        // is the lowest level among such rows, or int.MaxValue when none qualifies.
        int slotCount = slotIndex + 1;
        int level = int.MaxValue;
        List<int> internalIds = _parse.InternalIds;
        for (int index = 0; index < internalIds.Count; ++index)
        {
            DragonInfo dragonInfo = GetDragonInfo(internalIds[index]);
            if (dragonInfo.skill_slot >= slotCount)
            {
                level = System.Math.Min(dragonInfo.level, level);
            }
        }
        return level;
    }

    public int GetDragonTendencySkillLevelCount()
    {
        // Used as a set whose keys are the distinct tendency skill levels; e.g. values 0, 1, 1, 2
        // give a count of 3.
        Dictionary<int, int> tendencySkillLevels = new Dictionary<int, int>();
        List<int> internalIds = _parse.InternalIds;
        for (int index = 0; index < internalIds.Count; ++index)
        {
            DragonInfo dragonInfo = GetDragonInfo(internalIds[index]);
            tendencySkillLevels[dragonInfo.tendency_skill_level] = dragonInfo.tendency_skill_level;
        }
        return tendencySkillLevels.Count;
    }

    public void Clear()
    {
        // Drops only the level memo; the parsed rows and the level cache stay loaded.
        _dragonByLevel.Clear();
    }
}
