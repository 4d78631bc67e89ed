/*
 * Loads skill-stage rows keyed by "id", each with a max level, and keeps the rows that have a
 * non-empty id in a list. Skill rows refer to these entries by internal id to get a stage number
 * and a mastery threshold. BuildDB appends to the list without clearing it, so a second call adds
 * the rows again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//龙骑士技能阶段配置
public class DragonKnightSkillStageInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "max_level")]
    public int maxLevel;

    /// <summary>
    /// Read-only access to the max_level column.
    /// </summary>
    public int MaxLevel
    {
        get
        {
            return this.maxLevel;
        }
    }
}

/// <summary>
/// 龙骑士技能阶段配置
/// </summary>
public class ConfigDragonKnightSkillStage
{
    //以id为key的技能阶段配置信息
    Dictionary<string, DragonKnightSkillStageInfo> datas;
    Dictionary<int, DragonKnightSkillStageInfo> dicByUniqueId;

    List<DragonKnightSkillStageInfo> dragonKnightSkillStageInfoList = new List<DragonKnightSkillStageInfo>();

    /// <summary>
    /// 创建数据库
    /// </summary>
    /// <param name="res">资源.</param>
    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<DragonKnightSkillStageInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);

        // The list follows the enumeration of datas and is not sorted.
        var it = datas.Values.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current == null)
                continue;

            if (string.IsNullOrEmpty(it.Current.id))
                continue;

            dragonKnightSkillStageInfoList.Add(it.Current);
        }
    }

    /// <summary>
    /// 返回 技能阶段配置信息列表
    /// </summary>
    /// <returns>The dragon knight skill stage info list.</returns>
    public List<DragonKnightSkillStageInfo> GetDragonKnightSkillStageInfoList()
    {
        return dragonKnightSkillStageInfoList;
    }

    /// <summary>
    /// 返回 技能阶段信息
    /// </summary>
    /// <returns>The dragon knight skill stage info.</returns>
    /// <param name="interalId">Interal identifier.</param>
    public DragonKnightSkillStageInfo Get(int interalId)
    {
        // Returns null for an unknown internal id, but needs BuildDB to have filled dicByUniqueId.
        if (dicByUniqueId.ContainsKey(interalId))
        {
            return dicByUniqueId[interalId];
        }

        return null;
    }

    public DragonKnightSkillStageInfo Get(string id)
    {
        // The string lookup likewise needs datas from BuildDB and returns null for an unknown id.
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }
}
