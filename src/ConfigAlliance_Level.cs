using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance level table: rows by internal id and by alliance level.
/// </summary>
public class ConfigAlliance_Level
{
    private Dictionary<int, Alliance_LevelInfo> datas;
    private Dictionary<int, Alliance_LevelInfo> dicByLevel = new Dictionary<int, Alliance_LevelInfo>();
    private int maxLevel;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<Alliance_LevelInfo>(res as Hashtable, out datas);
        dicByLevel = new Dictionary<int, Alliance_LevelInfo>();
        maxLevel = 0;
        foreach (Alliance_LevelInfo info in datas.Values)
        {
            // A repeated level keeps its first row.
            if (!dicByLevel.ContainsKey(info.Alliance_Level))
                dicByLevel.Add(info.Alliance_Level, info);
            if (info.Alliance_Level > maxLevel)
                maxLevel = info.Alliance_Level;
        }
    }

    public Alliance_LevelInfo GetData(int internalId)
    {
        Alliance_LevelInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }

    public Alliance_LevelInfo GetDataByLevel(int level)
    {
        Alliance_LevelInfo info = null;
        dicByLevel.TryGetValue(level, out info);
        return info;
    }

    /// <summary>
    /// The highest alliance level of the table, 0 before it is built.
    /// </summary>
    public int MaxLevel
    {
        get { return maxLevel; }
    }
}
