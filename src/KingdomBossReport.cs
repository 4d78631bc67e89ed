using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class KingdomBossReport
{
    public KingdomBossReportContent data;
}

/// <summary>
/// Data for a kingdom boss fight; "defender" is the monster.
/// </summary>
public class KingdomBossReportContent
{
    public string k;
    public string x;
    public string y;

    public KingdomBossMember attacker;//攻击方
    public List<KingdomBossMemberDetail> attacker_troop_detail;// 攻击方对怪兽详细战报
    public KingdomBossMember defender;// 怪兽队伍对象

    /// <summary>
    /// 获取当前位置 k x y
    /// </summary>
    public string site
    {
        get { return "K: " + k + " X: " + x + " Y: " + y; }
    }
}

/// <summary>
/// 怪物信息
/// </summary>
public class KingdomBossMember
{
    public string k;
    public long uid;// uid
    public string x;
    public string y;

    public string name;// 名字
    public string acronym;// 缩写
    public string portrait;// 头像索引
    public string icon;// 联盟前缀

    //战斗部队数量情况
    public long start_total_troops;// 总数量
    public long end_total_troops;// 战后剩余总数量
    public long kill_total_troops;
    public long original_total_troops;

    /// <summary>
    /// 联盟名字 + 玩家名
    /// </summary>
    public string fullname
    {
        get
        {
            // With no acronym the prefix is null and the result is just the name.
            return (acronym != null ? ("(" + acronym + ")") : null) + name;
        }
    }

    /// <summary>
    /// 获取当前位置 k x y
    /// </summary>
    public string site
    {
        get { return "K: " + k + " X: " + x + " Y: " + y; }
    }
}

/// <summary>
/// 怪兽部队详情
/// </summary>
public class KingdomBossMemberDetail
{
    public string k;
    public string x;
    public string y;

    public string uid;// 玩家id
    public string name;// 玩家名字
    public string acronym;// 缩写
    public string portrait;// 头像索引
    public string icon;// 联盟旗帜

    /// <summary>
    /// 兵种数据
    /// </summary>
    public Hashtable start_troops;
    public Hashtable kill_troops;
    public Hashtable end_troops;

    /// <summary>
    /// 部队天赋信息
    /// </summary>
    /// <value>The dragon.</value>
    public Hashtable dragon;

    /// <summary>
    /// 联盟名字 + 玩家名
    /// </summary>
    public string fullname
    {
        get
        {
            // Same format as the member's fullname; a null acronym leaves just the name.
            return (acronym != null ? ("(" + acronym + ")") : null) + name;
        }
    }

    /// <summary>
    /// 获取当前位置 k x y
    /// </summary>
    public string site
    {
        get { return "K: " + k + " X: " + x + " Y: " + y; }
    }
}
