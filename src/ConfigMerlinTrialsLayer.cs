using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Merlin trials layers: the difficulty levels of each trial group.
/// </summary>
public class ConfigMerlinTrialsLayer
{
    private Dictionary<int, MerlinTrialsLayerInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<MerlinTrialsLayerInfo>(res as Hashtable, out datas);
    }

    public MerlinTrialsLayerInfo Get(int internalId)
    {
        MerlinTrialsLayerInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// Internal id of the group's layer of that level, or 0.
    /// </summary>
    public int GetLayerId(int groupId, int level)
    {
        if (datas == null)
            return 0;
        foreach (MerlinTrialsLayerInfo info in datas.Values)
        {
            if (info.groupId == groupId && info.level == level)
                return info.internalId;
        }
        return 0;
    }

    /// <summary>
    /// The lowest layer level of the group, or 0 when it has none.
    /// </summary>
    public int GetMinLevel(int groupId)
    {
        bool found = false;
        int result = 0;
        if (datas == null)
            return 0;
        foreach (MerlinTrialsLayerInfo info in datas.Values)
        {
            if (info.groupId == groupId && (!found || info.level < result))
            {
                result = info.level;
                found = true;
            }
        }
        return result;
    }

    /// <summary>
    /// The highest layer level of the group, or 0 when it has none.
    /// </summary>
    public int GetMaxLevel(int groupId)
    {
        bool found = false;
        int result = 0;
        if (datas == null)
            return 0;
        foreach (MerlinTrialsLayerInfo info in datas.Values)
        {
            if (info.groupId == groupId && (!found || info.level > result))
            {
                result = info.level;
                found = true;
            }
        }
        return result;
    }
}
