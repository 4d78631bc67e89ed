using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Altar summon rewards, by internal id and by reward pool (the group id an altar item names in
/// its param1).
/// </summary>
public class ConfigAltarSummonRewardMain
{
    private Dictionary<int, ConfigAltarSummonRewardInfo> datas;
    private Dictionary<string, List<ConfigAltarSummonRewardInfo>> pools = new Dictionary<string, List<ConfigAltarSummonRewardInfo>>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<ConfigAltarSummonRewardInfo>(res as Hashtable, out datas);
        pools = new Dictionary<string, List<ConfigAltarSummonRewardInfo>>();
        foreach (ConfigAltarSummonRewardInfo info in datas.Values)
        {
            if (info.groupId == null)
                continue;
            if (!pools.ContainsKey(info.groupId))
                pools.Add(info.groupId, new List<ConfigAltarSummonRewardInfo>());
            pools[info.groupId].Add(info);
        }
        foreach (List<ConfigAltarSummonRewardInfo> pool in pools.Values)
            pool.Sort((a, b) => a.internalId.CompareTo(b.internalId));
    }

    public ConfigAltarSummonRewardInfo GetData(int internalId)
    {
        ConfigAltarSummonRewardInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// The rewards of the pool, by internal id; an empty list for an unknown pool.
    /// </summary>
    public List<ConfigAltarSummonRewardInfo> GetRewardPoolByGroupId(string groupId)
    {
        List<ConfigAltarSummonRewardInfo> pool;
        if (groupId != null && pools.TryGetValue(groupId, out pool))
            return new List<ConfigAltarSummonRewardInfo>(pool);
        return new List<ConfigAltarSummonRewardInfo>();
    }
}
