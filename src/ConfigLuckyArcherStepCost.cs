/*
 * Parses lucky archer step cost rows into maps by id and by internal id. It also builds a list
 * ordered by id read as an integer, leaving out null rows and rows with an empty id. Get relies on
 * the dictionaries that BuildDB assigns and throws if called before it.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class LuckyArcherStepCostInfo
{
    public int internalId;
    [Config(Name="id")]
    public string id;
    [Config(Name="cost")]
    public int cost;
}

public class ConfigLuckyArcherStepCost
{
    private Dictionary<string, LuckyArcherStepCostInfo> _datas;
    private Dictionary<int, LuckyArcherStepCostInfo> _dicByUniqueId;
    private List<LuckyArcherStepCostInfo> _luckyArcherStepCostInfoList = new List<LuckyArcherStepCostInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<LuckyArcherStepCostInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        Dictionary<string, LuckyArcherStepCostInfo>.ValueCollection.Enumerator enumerator = _datas.Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (null == enumerator.Current)
            {
                continue;
            }
            else if (string.IsNullOrEmpty(enumerator.Current.id))
            {
                continue;
            }
            _luckyArcherStepCostInfoList.Add(enumerator.Current);
        }
        // Sorting numerically puts "2" before "10". int.Parse throws if an id is not an integer.
        _luckyArcherStepCostInfoList.Sort((a, b) => int.Parse(a.id).CompareTo(int.Parse(b.id)));
    }
    /// <summary>
    /// Callers receive the internal list, so any edits they make persist.
    /// </summary>
    public List<LuckyArcherStepCostInfo> GetLuckyArcherStepCostInfoList()
    {
        return _luckyArcherStepCostInfoList;
    }
    public LuckyArcherStepCostInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }
    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public LuckyArcherStepCostInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
