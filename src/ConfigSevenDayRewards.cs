/*
 * Holds the seven-day sign-in reward table after BuildDB parses it into a string-id dictionary and
 * an int-id dictionary. GetRewardInfo finds the row for a day by scanning, while GetData and
 * Contains do keyed lookups. Clear empties and releases both dictionaries, after which
 * GetData(int) returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;
/// <summary>
/// 7天签到活动奖励表：SevenDayRewards.csv
/// </summary>
public class ConfigSevenDayRewards
{

    public Dictionary<string, SevenDayRewardInfo> _datas;
    private Dictionary<int, SevenDayRewardInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();
    public ConfigSevenDayRewards()
    {
    }
    
    public void BuildDB(object res)
    {
        parse.Parse<SevenDayRewardInfo, string>(res as Hashtable, "ID", out _datas,
            out dicByUniqueId);
    }

    /// <summary>
    /// Returns the first row whose Day matches, in the dictionary's enumeration order. If several
    /// rows share a day, the others are never returned, and an unmatched day gives null.
    /// </summary>
    public SevenDayRewardInfo GetRewardInfo(int day)
    {
        foreach (var item in _datas.Values)
        {
            if(item == null) continue;
            if (item.Day == day)
                return item;
        }

        return null;
    }

    public void Clear()
    {
        if (_datas != null)
        {
            _datas.Clear();
            _datas = null;
        }

        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }

    public bool Contains(int internalId)
    {
        return dicByUniqueId.ContainsKey(internalId);
    }

    public bool Contains(string id)
    {
        return _datas.ContainsKey(id);
    }

    public SevenDayRewardInfo GetData(int internalId)
    {
        if (dicByUniqueId != null)
        {
            if (dicByUniqueId.ContainsKey(internalId))
            {
                return dicByUniqueId[internalId];
            }
        }
        return null;
    }

    public SevenDayRewardInfo GetData(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
