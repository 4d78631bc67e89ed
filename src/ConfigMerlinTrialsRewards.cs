/*
 * Keeps Merlin trials reward rows, which ConfigParse fills in BuildDB; Get returns one by internal
 * id, or null for an unknown id or before BuildDB has run.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Merlin trials rewards, by internal id.
/// </summary>
public class ConfigMerlinTrialsRewards
{
    private Dictionary<int, MerlinTrialsRewardsInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<MerlinTrialsRewardsInfo>(res as Hashtable, out datas);
    }

    public MerlinTrialsRewardsInfo Get(int internalId)
    {
        MerlinTrialsRewardsInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }
}
