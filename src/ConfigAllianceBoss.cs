/*
 * Loads the boss table through ConfigParse in BuildDB, and Get looks up a row by internal id.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance portal boss table, by internal id.
/// </summary>
public class ConfigAllianceBoss
{
    private Dictionary<int, AllianceBossInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AllianceBossInfo>(res as Hashtable, out datas);
    }

    public AllianceBossInfo Get(int internalId)
    {
        AllianceBossInfo info = null;
        // Before BuildDB, or after a failed parse, datas can be null, and Get returns null.
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }
}
