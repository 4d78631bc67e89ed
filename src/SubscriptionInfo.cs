/*
 * One subscription card row. Most columns map directly, while Rewards and Benefits are converted
 * by the parse functions that ConfigSubscription registers under the matching ParseFuncKey names.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubscriptionInfo
{
    /// <summary>
    /// Matches the long key type of ConfigSubscription's internal-id dictionary.
    /// </summary>
    public long internalId;
    /// <summary>
    /// 某个类别的月卡 月卡id,获取数据服务器爆字符
    /// </summary>
    [Config(Name = "id")]
    public string id;
    [Config(Name = "pay_id")]
    public string pay_id;
    /// <summary>
    /// 离玩家购买间隔的天数，-1则不会被刷新
    /// </summary>
    [Config(Name = "effective_duration")]
    public int days;
    /// <summary>
    /// 订阅卡显示的背景图片
    /// </summary>
    [Config(Name = "icon")]
    public string icon;

    /// <summary>
    /// 订阅卡中每日领取奖励的图片
    /// </summary>
    [Config(Name = "icon_is_receivable")]
    public string rewardicon;

    /// <summary>
    /// Maps item id to count. ParseDict drops entries whose key or value does not parse.
    /// </summary>
    [Config(Name = "Rewards", CustomParse = true, ParseFuncKey = "ParseComposeItems")]
    public Dictionary<long, int> rewards;
    [Config(Name = "Benefits", CustomParse = true, ParseFuncKey = "ParseComposeBenefits")]
    public Dictionary<long, float> benefits;
}
