/*
 * Parses the login-reward group table into string-id and int-id dictionaries. BuildDB also copies
 * every non-null row with a non-empty id into a list for callers that want all groups. Each key
 * type has its own Get overload, and both return null for unknown keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// 登陆有礼活动表
/// </summary>
public class ConfigSuperLoginGroup
{
    Dictionary<string, SuperLoginGroupInfo> datas;
    Dictionary<int, SuperLoginGroupInfo> dicByUniqueId;

    List<SuperLoginGroupInfo> superLoginGroupInfoList = new List<SuperLoginGroupInfo>();


    public ConfigSuperLoginGroup()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<SuperLoginGroupInfo, string>(res as Hashtable, "id", out datas,
            out dicByUniqueId);

        foreach (var item in datas.Values)
        {
            if (item == null) continue;
            if (string.IsNullOrEmpty(item.id)) continue;
            superLoginGroupInfoList.Add(item);
        }
    }

    /// <summary>
    /// Returns the field itself, not a copy, so changes made by callers are seen by later readers.
    /// </summary>
    public List<SuperLoginGroupInfo> GetSuperLoginGroupInfoList()
    {
        return superLoginGroupInfoList;
    }

    public SuperLoginGroupInfo Get(int interalId)
    {
        if (dicByUniqueId.ContainsKey(interalId))
        {
            return dicByUniqueId[interalId];
        }
        return null;
    }

    public SuperLoginGroupInfo Get(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }
}
