using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance activity requirement table: how an alliance round scores, by round (sub-event).
/// The alliance twin of ConfigActivityRequirement.
/// </summary>
public class ConfigAllianceActivityRequirement
{
    private Dictionary<int, AllianceActivityRequirementInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AllianceActivityRequirementInfo>(res as Hashtable, out datas);
    }

    /// <summary>
    /// The requirements of the round whose internal id is id (a row of DB_AllianceActivityMainSub),
    /// by Priority ascending; empty for an unknown round.
    /// </summary>
    public List<AllianceActivityRequirementInfo> GetCurrentRequirementInfo(int id)
    {
        List<AllianceActivityRequirementInfo> list = new List<AllianceActivityRequirementInfo>();
        AllianceActivitySubInfo subInfo = ConfigManager.inst.DB_AllianceActivityMainSub.GetData(id);
        if (subInfo == null || datas == null)
            return list;
        foreach (AllianceActivityRequirementInfo info in datas.Values)
        {
            if (info.ActivityMainSubInfo_ID == subInfo.internalId)
                list.Add(info);
        }
        list.Sort((a, b) => a.Priority.CompareTo(b.Priority));
        return list;
    }
}
