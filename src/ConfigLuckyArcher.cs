/*
 * Parses lucky archer rows keyed by "id" into maps by id and by internal id. It also builds a list
 * of the rows ordered by their id read as an integer, leaving out null rows and rows with an empty
 * id. BuildDB must run before Get, whose dictionaries are null until then.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class LuckyArcherInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "start_time")]
    public string startTime;
    [Config(Name = "coin_id")]
    public int propsId;
}

public class ConfigLuckyArcher
{
    private Dictionary<string, LuckyArcherInfo> _datas;
    private Dictionary<int, LuckyArcherInfo> _dicByUniqueId;
    private List<LuckyArcherInfo> _luckyArcherInfoList = new List<LuckyArcherInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<LuckyArcherInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        Dictionary<string, LuckyArcherInfo>.ValueCollection.Enumerator enumerator = _datas.Values.GetEnumerator();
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
            _luckyArcherInfoList.Add(enumerator.Current);
        }
        // Comparing the ids as integers puts "10" after "9". int.Parse throws FormatException if
        // any listed id is not an integer.
        _luckyArcherInfoList.Sort((a, b) => int.Parse(a.id).CompareTo(int.Parse(b.id)));
    }
    /// <summary>
    /// Returns the internal list itself, so changes a caller makes show up in later calls.
    /// </summary>
    public List<LuckyArcherInfo> GetLuckyArcherInfoList()
    {
        return _luckyArcherInfoList;
    }
    /// <summary>
    /// Returns null for a missing internal id.
    /// </summary>
    public LuckyArcherInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }
    public LuckyArcherInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
