/*
 * Parses dragon knight item rows from a Hashtable resource into a dictionary keyed by internal id.
 * Get returns null when the id is absent or before BuildDB has filled the dictionary.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dragon knight dungeon items, by internal id.
/// </summary>
public class ConfigDragonKnightItem
{
    private Dictionary<int, DragonKnightItemInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<DragonKnightItemInfo>(res as Hashtable, out datas);
    }

    public DragonKnightItemInfo Get(int internalId)
    {
        DragonKnightItemInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }
}
