/*
 * Collects legend rows from ConfigParse into maps by string ID and internal id, and into a list
 * exposed as Legends. The list is sorted lazily: the first read of Legends runs Init once. Only
 * Clear resets that flag, so rows added by a later BuildDB stay unsorted until then.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConfigLegend 
{
    Dictionary<string, LegendInfo> datas;
    Dictionary<int, LegendInfo> dicByUniqueId;
    private bool isinited = false;
    ConfigParse parse = new ConfigParse();
    private List<LegendInfo> legends = new List<LegendInfo>();

    public ConfigLegend()
    {
    }

    public List<LegendInfo> Legends
    {
        get
        {
            if (!this.isinited)
            {
                this.isinited = true;
                this.Init();
            }
            return this.legends;
        }
    }

    private void Init()
    {
        // Orders by the value of the first required building, ascending, then by priority,
        // ascending. For example, values 5 and 3 put the 3 first, and equal values with priorities
        // 2 and 1 put priority 1 first. Every legend needs at least one required building.
        this.legends.Sort((LegendInfo l1, LegendInfo l2) =>
        {
            int h1 = l1.require.RequireBuildings()[0].value;
            int h2 = l2.require.RequireBuildings()[0].value;
            if (h1 == h2)
            {
                if (l1.priority > l2.priority)
                    return 1;
                else if (l1.priority < l2.priority)
                    return -1;
                return 0;
            }
            if (h1 > h2)
            {
                return 1;
            }
           return -1;
        });
    }

    /// <summary>
    /// Adds to the legends list without clearing it; Clear empties that list.
    /// </summary>
    public void BuildDB(object res)
    {
        parse.Parse<LegendInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        foreach(KeyValuePair<string, LegendInfo> kv in datas)
        {
            this.legends.Add(kv.Value);
        }
    }

    public void Clear()
    {
        this.legends.Clear();
        this.isinited = false;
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

    /// <summary>
    /// Tests the map for null, so it returns null after Clear.
    /// </summary>
    public LegendInfo GetLegendInfo(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public LegendInfo GetLegendInfo(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }
}
