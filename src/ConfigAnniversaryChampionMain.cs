/*
 * Loads the anniversary champion main table through ConfigParse into two lookups, one keyed by
 * each row's "ID" string and one by an integer unique id. BuildDB must run before any getter,
 * because both dictionaries are null until then and the getters do not check. Clear empties the
 * dictionaries but keeps them, so afterwards getters return null or an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfigAnniversaryChampionMain
{
    private Dictionary<string, AnniversaryChampionMainInfo> datas;
    private Dictionary<int, AnniversaryChampionMainInfo> dicByUniqueId;

    private ConfigParse parse = new ConfigParse();


    public ConfigAnniversaryChampionMain()
	{
	}

	public void BuildDB(object res)
	{
        this.parse.Parse<AnniversaryChampionMainInfo, string>(res as Hashtable, "ID", out this.datas, out this.dicByUniqueId);
  
    }

    public List<AnniversaryChampionMainInfo> GetAllData()
    {
        // Builds a new list on every call and skips null values. It then sorts by internalId, so
        // the order does not depend on dictionary enumeration.
        List<AnniversaryChampionMainInfo> tmpList = new List<AnniversaryChampionMainInfo>();
        var a = dicByUniqueId.Values.GetEnumerator();
        while (a.MoveNext())
        {
            if (a.Current==null)
            {
                continue;
            }
            tmpList.Add(a.Current);
        }
        tmpList.Sort(Compare);

        return tmpList;
    }

    private int Compare(AnniversaryChampionMainInfo x ,AnniversaryChampionMainInfo y)
    {
        return x.internalId.CompareTo(y.internalId);

    }

    public AnniversaryChampionMainInfo GetData(int id)
    {
        if (dicByUniqueId.ContainsKey(id))
        {
            return dicByUniqueId[id];
        }
        return null;
    }

    public AnniversaryChampionMainInfo GetData(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
        }
        if (dicByUniqueId!=null)
        {
            dicByUniqueId.Clear();
        }
    }
}
