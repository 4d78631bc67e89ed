/*
 * Defines a per-type notification switch and loads static notification rows. BuildDB rejects input
 * that is not a Hashtable, logging it and leaving both maps unassigned. Otherwise ConfigParse
 * fills one map keyed by ID and one keyed by internal id, which the two GetData overloads read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NoficationSetting
{
	public int type;
	public int isOpen = 1;
}

public class ConfigNotification
{
    private Dictionary<string, NotificationStaticInfo> _shopStaticDatas;
    private Dictionary<int, NotificationStaticInfo> _internalId2StatiDatas;
	
    private ConfigParse parse = new ConfigParse();
    public ConfigNotification()
	{        
	}
	
	public void BuildDB(object res)
    {
        Hashtable notifications = res as Hashtable;
        if (notifications == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }
        parse.Parse<NotificationStaticInfo, string>(notifications, "ID", out _shopStaticDatas, out _internalId2StatiDatas);
    }
    /// <summary>
    /// Both GetData overloads return null on a miss.
    /// </summary>
    public NotificationStaticInfo GetData(string id)
    {
        if (_shopStaticDatas.ContainsKey(id))
        {
            return _shopStaticDatas[id];
        }
        return null;
    }
    public NotificationStaticInfo GetData(int id)
    {
        if (_internalId2StatiDatas.ContainsKey(id))
        {
            return _internalId2StatiDatas[id];
        }
        return null;
    }
}
