/*
 * Loads item composition recipes and answers which recipe an item belongs to. BuildDB first
 * registers ParseDict under the key named by ComposeItems' ParseFuncKey, then parses the table
 * into two maps, one by string id and one by internal id. The registration has to come first so
 * the parser can find the function when it reaches that field. Clear drops both maps, after which
 * the long-id lookup returns null.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemComposeInfo
{
    public long internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name="compose_result_item_id")]
    public long compose_result_item_id;

    [Config(Name="compose_result_item_value")]
    public int compose_result_item_value;

    [Config(Name = "ComposeItems", CustomParse = true, ParseFuncKey = "ParseComposeItems")]
    public Dictionary<long, int> ComposeItems;
}

public class ConfigItemCompose
{
    Dictionary<string, ItemComposeInfo> datas;
    Dictionary<long, ItemComposeInfo> dicByUniqueId;
    ConfigParse parse = new ConfigParse();
    
    /// <summary>
    /// Turns a Hashtable of ingredient id to count into a long-to-int map, skipping entries whose
    /// key or value does not parse; for example {"1001":"3","x":"2"} gives {1001:3}. A
    /// non-Hashtable input yields an empty map, and two keys that parse to the same number make Add
    /// throw.
    /// </summary>
    public object ParseDict(object rs)
    {
        Hashtable hash = rs as Hashtable;
        Dictionary<long, int> dic = new Dictionary<long, int>();
        if (hash == null)
        {
            return dic;
        }
        var it = hash.Keys.GetEnumerator();
        while (it.MoveNext())
        {
            string key = it.Current.ToString();
            long keyInt;
            bool parSed = System.Int64.TryParse(key, out keyInt);
            if (parSed)
            {
                key = hash[it.Current].ToString();
                int valueInt;
                parSed = System.Int32.TryParse(key, out valueInt);
                if (parSed)
                {
                    dic.Add(keyInt, valueInt);
                }
            }
        }
        return dic;
    }

    public void BuildDB(object res)
    {
        parse.AddParseFunc("ParseComposeItems", ParseDict);
        parse.Parse<ItemComposeInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
    }

    public void Clear()
    {
        if(datas != null)
        {
            datas.Clear();
            datas = null;
        }
        if(dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }

    public ItemComposeInfo GetItemComposeInfo(long internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public ItemComposeInfo GetItemComposeInfo(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the internalId of the first recipe, in dictionary enumeration order, that lists
    /// item_id among its ingredients, or -1 when none does.
    /// </summary>
    internal long CanCompose(long item_id)
    {
        foreach (ItemComposeInfo info in datas.Values)
        {
            foreach(long key in info.ComposeItems.Keys)
            {
                if(item_id == key)
                {
                    return info.internalId;
                }
            }
        }
        return -1;
    }
}
