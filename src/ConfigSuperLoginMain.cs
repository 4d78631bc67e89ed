/*
 * Parses the daily login-reward rows, keeps those with a non-empty id in a list sorted by day, and
 * answers per-group queries. GetSuperLoginMainInfoListByGroup resolves a group's string id to its
 * internal id through the group table, so that table must be built first. It then keeps the rows
 * whose group column holds that internal id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

/// <summary>
/// 登陆有礼活动表
/// </summary>
public class ConfigSuperLoginMain
{
    Dictionary<string, SuperLoginMainInfo> datas;
    Dictionary<int, SuperLoginMainInfo> dicByUniqueId;


    List<SuperLoginMainInfo> superLoginMainInfoList = new List<SuperLoginMainInfo>();

    public ConfigSuperLoginMain()
    {
    }
    
    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<SuperLoginMainInfo, string>(res as Hashtable, "id", out datas,
            out dicByUniqueId);

        foreach (var item in datas.Values)
        {
            if (item == null) continue;
            if (string.IsNullOrEmpty(item.id)) continue;
            superLoginMainInfoList.Add(item);
        }

        superLoginMainInfoList.Sort((SuperLoginMainInfo a , SuperLoginMainInfo b) =>
        {
            return (a.day.CompareTo(b.day));
        });
    }

    public List<SuperLoginMainInfo> GetSuperLoginMainInfoListByGroup(string group)
    {
        SuperLoginGroupInfo groupInfo = ConfigManager.inst.DB_SuperLoginGroup.Get(group);
        // An unknown group id gives null, while a known group with no rows gives an empty list.
        if (groupInfo == null)
            return null;

        // Rows store their group as the group table's internal id, so the match is on internalId,
        // not on the string id.
        List<SuperLoginMainInfo> retList = superLoginMainInfoList.FindAll((SuperLoginMainInfo x) =>
        {
            return x.group == groupInfo.internalId;
        });
        if (retList != null)
        {
            retList.Sort((SuperLoginMainInfo a, SuperLoginMainInfo b) =>
            {
                return a.day.CompareTo(b.day);
            });
        }
        return retList;
    }

    public SuperLoginMainInfo Get(int interalId)
    {
        if (dicByUniqueId.ContainsKey(interalId))
        {
            return dicByUniqueId[interalId];
        }
        return null;
    }

    public SuperLoginMainInfo Get(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }
}
