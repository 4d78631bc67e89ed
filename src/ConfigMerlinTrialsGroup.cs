using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Merlin trials groups: one trial group a day of the week, by internal id, string id and day.
/// </summary>
public class ConfigMerlinTrialsGroup
{
    private Dictionary<string, MerlinTrialsGroupInfo> datas;
    private Dictionary<int, MerlinTrialsGroupInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<MerlinTrialsGroupInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    public MerlinTrialsGroupInfo Get(int internalId)
    {
        MerlinTrialsGroupInfo info = null;
        if (dicByUniqueId != null)
            dicByUniqueId.TryGetValue(internalId, out info);
        return info;
    }

    public MerlinTrialsGroupInfo Get(string id)
    {
        MerlinTrialsGroupInfo info = null;
        if (datas != null && id != null)
            datas.TryGetValue(id, out info);
        return info;
    }

    /// <summary>
    /// The group of the day, or null.
    /// </summary>
    public MerlinTrialsGroupInfo GetByDay(int day)
    {
        if (dicByUniqueId == null)
            return null;
        foreach (MerlinTrialsGroupInfo info in dicByUniqueId.Values)
        {
            if (info.day == day)
                return info;
        }
        return null;
    }

    /// <summary>
    /// Internal id of the day's group, or 0.
    /// </summary>
    public int Day2Group(int day)
    {
        MerlinTrialsGroupInfo info = GetByDay(day);
        return info == null ? 0 : info.internalId;
    }

    /// <summary>
    /// The day of the group, or 0 for an unknown group.
    /// </summary>
    public int Group2Day(int internalId)
    {
        MerlinTrialsGroupInfo info = Get(internalId);
        return info == null ? 0 : info.day;
    }
}
