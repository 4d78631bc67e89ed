using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dice event rewards of every group; the reward list filters them by group.
/// </summary>
public class ConfigDiceMain
{
    private List<DiceMainInfo> list = new List<DiceMainInfo>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        Dictionary<int, DiceMainInfo> datas;
        parse.Parse<DiceMainInfo>(res as Hashtable, out datas);
        list = new List<DiceMainInfo>(datas.Values);
        list.Sort((a, b) => a.internalId.CompareTo(b.internalId));
    }

    /// <summary>
    /// Every row, by internal id. The list is the table's own.
    /// </summary>
    public List<DiceMainInfo> GetDiceMainList()
    {
        return list;
    }
}
