/*
 * Parses the kingdom config table by hand into a map from internal id to KingdomConfigInfo,
 * pairing each id with its string id and integer value. BuildDB finds the id and value columns
 * from the headers row, then walks the remaining keys. PushData both stores a row and registers it
 * with ConfigManager.inst.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KingdomConfigInfo
{
    public int internalId;
    public string String;
    public int Value;
}

public class ConfigKingdomConfig
{
    public Dictionary<int, KingdomConfigInfo> datas;

    public string[] languageGroupKeys = {
            "kingdom_group_1_name",
            "kingdom_group_2_name"
        };

    public ConfigKingdomConfig()
    {
        datas = new Dictionary<int, KingdomConfigInfo>();
    }

    public void BuildDB(object res)
    {
        Hashtable hash = res as Hashtable;
        if (hash == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }
        ArrayList headers = hash["headers"] as ArrayList;
        if (headers == null)
        {
            D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
            return;
        }
        int kingdomConfigId = ConfigManager.GetIndex(headers, "id");
        int kingdomConfigValue = ConfigManager.GetIndex(headers, "value");
        // Removed before the enumerator is taken, because a Hashtable enumerator fails once the
        // table changes; this also alters the caller's table.
        hash.Remove("headers");
        var kvs = hash.Keys.GetEnumerator();
        KingdomConfigInfo config;
        while (kvs.MoveNext())
        {
            config = new KingdomConfigInfo();
            // Keys that are not integers are skipped, and internalId comes from the row key rather
            // than from a column.
            if (!int.TryParse(kvs.Current.ToString(), out config.internalId)) continue;
            ArrayList row = hash[kvs.Current] as ArrayList;
            if (row == null) continue;
            config.String = ConfigManager.GetString(row, kingdomConfigId);
            config.Value = ConfigManager.GetInt(row, kingdomConfigValue);
            PushData(config.internalId, config);
        }
    }

    public Dictionary<int, KingdomConfigInfo>.ValueCollection Values
    {
        get
        {
            return datas.Values;
        }
    }

    /// <summary>
    /// The first row with a given internal id wins; later duplicates are neither stored nor
    /// registered.
    /// </summary>
    private void PushData(int internalId, KingdomConfigInfo data)
    {
        if (!datas.ContainsKey(internalId))
        {
            datas.Add(internalId, data);
            ConfigManager.inst.AddData(internalId, data);
        }
    }

    public void Clear()
    {
        if (datas != null) datas.Clear();
    }

    public KingdomConfigInfo GetData(int internalId)
    {
        if (datas.ContainsKey(internalId))
        {
            return datas[internalId];
        }
        return null;
    }
}
