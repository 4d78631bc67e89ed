/*
 * Holds the parsed seven-day quest table and answers lookups on it. BuildDB must run first. It
 * turns the raw Hashtable into one dictionary keyed by the "ID" column and one keyed by internal
 * int id, and every lookup reads one of these. GetDataByDay filters the string-keyed dictionary by
 * day and orders the result through Compare. Clear empties both dictionaries and drops them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class ConfigSevenDayQuests
{
    /// <summary>
    /// Keyed by the "ID" column value; it is public, so callers can enumerate it directly.
    /// </summary>
    public Dictionary<string, SevenDayQuestInfo> _datas;

    private Dictionary<int, SevenDayQuestInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();
    public ConfigSevenDayQuests()
    {
    }

    public void BuildDB(object res)
    {
        parse.Parse<SevenDayQuestInfo, string>(res as Hashtable,"ID",out _datas,
            out dicByUniqueId);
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

    public SevenDayQuestInfo GetData(int internalId)
    {
        // The null check makes this return null after Clear instead of failing.
        if (dicByUniqueId != null)
        {
            if (dicByUniqueId.ContainsKey(internalId))
            {
                return dicByUniqueId[internalId];
            }
        }
        return null;
    }

    /// <summary>
    /// Scans every entry, so the cost grows with table size. An unknown day yields an empty list,
    /// never null.
    /// </summary>
    public List<SevenDayQuestInfo> GetDataByDay(int day)
    {
        var dataList = new List<SevenDayQuestInfo>();
        foreach (var item in _datas.Values)
        {
            if (item == null) continue;
            if(item.Day == day)
                dataList.Add(item);
        }

        // Sorts ascending by Sort, so Sort values 3, 1, 2 come back as 1, 2, 3. List.Sort is not
        // stable, so rows with equal Sort may come in any order.
        dataList.Sort(Compare);
        return dataList;
    }

    int Compare(SevenDayQuestInfo a,SevenDayQuestInfo b)
    { 
        return a.Sort.CompareTo(b.Sort);
    }

    public SevenDayQuestInfo GetData(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
