using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dice event groups (theme, costs, props), by internal id.
/// </summary>
public class ConfigDiceGroup
{
    private Dictionary<int, DiceGroupInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<DiceGroupInfo>(res as Hashtable, out datas);
    }

    public DiceGroupInfo Get(int internalId)
    {
        DiceGroupInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }
}
