/*
 * Maps payment ids to a payment level. The rows are parsed keyed by "id" and can be read by string
 * or internal id, either as the row or as the level number. GetLevel turns an unknown id into 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IAPPaymentLevelInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "payment_level")]
    public int payment_level;
}

public class ConfigIAP_PaymentLevel
{
    private Dictionary<string, IAPPaymentLevelInfo> m_DataByID;
    private Dictionary<int, IAPPaymentLevelInfo> m_DataByInternalID;

    public void BuildDB(object result)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<IAPPaymentLevelInfo, string>(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
    }

    public IAPPaymentLevelInfo Get(string id)
    {
        IAPPaymentLevelInfo info;
        m_DataByID.TryGetValue(id, out info);
        return info;
    }
    public IAPPaymentLevelInfo Get(int internalID)
    {
        IAPPaymentLevelInfo info;
        m_DataByInternalID.TryGetValue(internalID, out info);
        return info;
    }

    public int GetLevel(string id)
    {
        var info = Get(id);
        // Returns 0 for an unknown id, so callers cannot tell a missing row from a level-0 row.
        return info != null ? info.payment_level : 0;
    }
    public int GetLevel(int internalID)
    {
        var info = Get(internalID);
        return info != null ? info.payment_level : 0;
    }

    public List<string> GetIds()
    {
        // Builds a new list, so callers can change it without touching the store. Its order
        // follows the dictionary's key enumeration.
        List<string> ids = new List<string>();

        foreach (var e in m_DataByID.Keys)
        {
            ids.Add(e);
        }
        return ids;
    }

    public void Clear()
    {
        m_DataByID = null;
        m_DataByInternalID = null;
    }
}
