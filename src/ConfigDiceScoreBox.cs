using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dice event score boxes in table order (by internal id); the server's box status list follows
/// the same order.
/// </summary>
public class ConfigDiceScoreBox
{
    private List<DiceScoreBoxInfo> list = new List<DiceScoreBoxInfo>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        Dictionary<int, DiceScoreBoxInfo> datas;
        parse.Parse<DiceScoreBoxInfo>(res as Hashtable, out datas);
        list = new List<DiceScoreBoxInfo>(datas.Values);
        list.Sort((a, b) => a.internalId.CompareTo(b.internalId));
    }

    public List<DiceScoreBoxInfo> DiceScoreBoxList
    {
        get { return list; }
    }
}
