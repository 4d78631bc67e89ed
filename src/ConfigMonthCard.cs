/*
 * Loads month card rows and serves them by string id or by internal id. BuildDB first registers
 * ParseDict under "ParseComposeItems", the key named in the rewards field's attribute, so
 * ConfigParse can turn the BaseRewards cell into an item-to-count dictionary. It then fills both
 * maps. Clear drops both maps, so BuildDB must run again before lookups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonthCardInfo
{
    public long internalId;
    [ConfigAttribute(Name = "id")]
    public string id;
    [ConfigAttribute(Name = "level_req_min")]
    public int level_req_min;
    [ConfigAttribute(Name = "level_req_max")]
    public int level_req_max;
    [ConfigAttribute(Name = "reward_multi")]
    public int reward_multi;
    [ConfigAttribute(Name = "base_gold")]
    public int base_gold;
    /// <summary>
    /// Parsed through the custom function registered in ConfigMonthCard.BuildDB, mapping item id to
    /// count.
    /// </summary>
    [ConfigAttribute(Name = "BaseRewards", CustomParse = true, ParseFuncKey = "ParseComposeItems")]
    public Dictionary<long, int> rewards;
    [ConfigAttribute(Name = "prosperity_down")]
    public int prosperity_down;
    [ConfigAttribute(Name = "prosperity_down_no_card")]
    public int prosperity_down_no_card;
}

public class ConfigMonthCard
{
    private Dictionary<string, MonthCardInfo> datas;
    private Dictionary<long, MonthCardInfo> dicByUniqueId;

    private ConfigParse parse = new ConfigParse();
    public ConfigMonthCard()
    {
    }

    /// <summary>
    /// Converts a cell like {"1001": "5", "x": "2"} into {1001: 5}; entries whose key or value is
    /// not an integer are dropped, and a cell that is not a table yields an empty dictionary.
    /// </summary>
    public object ParseDict(object rs)
    {
        Hashtable data = rs as Hashtable;
        Dictionary<long, int> dic = new Dictionary<long, int>();
        if (data == null)
        {
            return dic;
        }
        IEnumerator ite = data.Keys.GetEnumerator();
        while (ite.MoveNext())
        {
            string key = ite.Current.ToString();
            long uid = 0;
            if (long.TryParse(key, out uid))
            {
                key = data[ite.Current].ToString();
                int val = 0;
                if (int.TryParse(key, out val))
                {
                    dic.Add(uid, val);
                }
            }
        }
        return dic;
    }

    public void BuildDB(object res)
    {
        // Must be registered before Parse, which needs this function for the rewards column.
        parse.AddParseFunc("ParseComposeItems", ParseDict);
        parse.Parse<MonthCardInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }

    public MonthCardInfo GetMonthCardInfo(long internalId)
    {
        // The null check covers the map being cleared by Clear; a miss returns null.
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

	public MonthCardInfo GetMonthCardInfo(string id)
	{
		if (datas.ContainsKey(id))
			return datas[id];
		
		return null;
	}

    /// <summary>
    /// Returns the live dictionary, which is null before BuildDB or after Clear; changes to it
    /// affect every later lookup.
    /// </summary>
    public Dictionary<long, MonthCardInfo> GetAllMonthCard()
    {
        return dicByUniqueId;
    }
}
