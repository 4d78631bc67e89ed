/*
 * Re-indexes the parsed dragon knight level rows by their level field instead of by internal id,
 * and records the highest level seen. Every BuildDB call replaces both the index and the maximum.
 * Before the first call, GetByLevel returns null and DragonKnightMaxLevel is 0.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dragon knight levels: experience and dungeon stamina by level.
/// </summary>
public class ConfigDragonKnightLevel
{
    private Dictionary<int, DragonKnightLevelInfo> dicByLevel = new Dictionary<int, DragonKnightLevelInfo>();
    private int maxLevel;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        Dictionary<int, DragonKnightLevelInfo> datas;
        parse.Parse<DragonKnightLevelInfo>(res as Hashtable, out datas);
        dicByLevel = new Dictionary<int, DragonKnightLevelInfo>();
        maxLevel = 0;
        foreach (DragonKnightLevelInfo info in datas.Values)
        {
            // A repeated level keeps its first row.
            if (!dicByLevel.ContainsKey(info.level))
                dicByLevel.Add(info.level, info);
            // Every row counts toward the maximum, including one whose level repeats. Levels 1, 2,
            // 2, 5 give 5. With no rows, or only levels at or below 0, the maximum stays 0.
            if (info.level > maxLevel)
                maxLevel = info.level;
        }
    }

    public DragonKnightLevelInfo GetByLevel(int level)
    {
        DragonKnightLevelInfo info = null;
        dicByLevel.TryGetValue(level, out info);
        return info;
    }

    public int DragonKnightMaxLevel
    {
        get { return maxLevel; }
    }
}
