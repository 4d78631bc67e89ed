/*
 * Parses kingdom definitions by hand, keeping rows by internal id plus a second map from the
 * string ID to that internal id. BuildDB reads column positions from the headers row and builds
 * one KingdomDefinition per integer-keyed row. It localizes each name right away, so Name holds
 * display text rather than a key. Both indexers return null for an unknown key.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KingdomDefinition
{
    public int internalId;
    public string ID;
    public string Name;
}

public class ConfigKingdomDefinitions
{
    public Dictionary<int, KingdomDefinition> data;
    Dictionary<string, int> dicByUniqueId;

    public ConfigKingdomDefinitions()
    {
        data = new Dictionary<int, KingdomDefinition>();
        dicByUniqueId = new Dictionary<string, int>();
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
        int kingdomId = ConfigManager.GetIndex(headers, "id");
        int kingdomLocName = ConfigManager.GetIndex(headers, "loc_name_id");
        // Taken out before enumerating, since changing a Hashtable during enumeration would throw.
        hash.Remove("headers");
        var kvs = hash.Keys.GetEnumerator();
        KingdomDefinition definition;
        while (kvs.MoveNext())
        {
            definition = new KingdomDefinition();
            if (!int.TryParse(kvs.Current.ToString(), out definition.internalId)) continue;
            ArrayList row = hash[kvs.Current] as ArrayList;
            if (row == null) continue;
            definition.ID = ConfigManager.GetString(row, kingdomId);
            // Localization happens at load time, so Name keeps the text of the language active
            // then until BuildDB runs again.
            definition.Name = ScriptLocalization.Get(ConfigManager.GetString(row, kingdomLocName), true);
            PushData(definition);
        }
    }

    public Dictionary<int, KingdomDefinition>.ValueCollection Values
    {
        get
        {
            return data.Values;
        }
    }

    /// <summary>
    /// Only the first row per internal id is stored; if two rows share a string ID, the string map
    /// keeps the first internal id seen.
    /// </summary>
    private void PushData(KingdomDefinition kingdom)
    {
        if (!data.ContainsKey(kingdom.internalId))
        {
            data.Add(kingdom.internalId, kingdom);
            if (!dicByUniqueId.ContainsKey(kingdom.ID)) dicByUniqueId.Add(kingdom.ID, kingdom.internalId);
            ConfigManager.inst.AddData(kingdom.internalId, kingdom);
        }
    }

    public void Clear()
    {
        if (data != null) data.Clear();
        if (dicByUniqueId != null) dicByUniqueId.Clear();
    }

    public KingdomDefinition GetData(int internalId)
    {
        if (data.ContainsKey(internalId))
        {
            return data[internalId];
        }
        return null;
    }

    public KingdomDefinition this[int internalId]
    {
        get { return GetData(internalId); }
    }

    /// <summary>
    /// Resolves the string ID to an internal id, then reads data; callers reach it through the
    /// string indexer.
    /// </summary>
    private KingdomDefinition GetData(string ID)
    {
        if (!dicByUniqueId.ContainsKey(ID)) return null;
        return data[dicByUniqueId[ID]];
    }

    public KingdomDefinition this[string ID]
    {
        get { return GetData(ID); }
    }

    public bool Contains(string ID)
    {
        return dicByUniqueId.ContainsKey(ID);
    }
}
