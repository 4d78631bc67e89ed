/*
 * One daily login-reward row, linked to a group by the group table's internal id. Its computed
 * properties resolve that link back to the group's string id and pick the first usable reward.
 * They also derive the day's reward state from SuperLoginPayload's per-group data and the server
 * clock.
 */
using UnityEngine;

/// <summary>
/// 登陆有礼活动表
/// </summary>
public class SuperLoginMainInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "group")]
    public int group;
    [Config(Name = "day")]
    public int day;
    [Config(Name = "reward_icon")]
    public string rewardIcon;
    [Config(Name = "description")]
    public string description;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;


    #region 非配置表中读取的数值
    public string Description
    {
        get
        {
            return Utils.XLAT(description);
        }
    }

    public string RewardIconPath
    {
        get
        {
            return "Texture/ItemIcons/" + rewardIcon;
        }
    }

    /// <summary>
    /// Returns the first reward whose key parses as a positive int. Keys that fail to parse read as
    /// 0 and are skipped. If there is no such reward, or no Rewards, the Data comes back with
    /// nothing set by this getter.
    /// </summary>
    public Item2RewardInfo.Data FirstRewardData
    {
        get
        {
            Item2RewardInfo.Data data = new Item2RewardInfo.Data();
            if (Rewards != null)
            {
                foreach (var item in Rewards.rewards)
                {
                    int itemId = 0;
                    int.TryParse(item.Key, out itemId);
                    if (itemId > 0)
                    {
                        data.itemid = itemId;
                        data.count = item.Value;
                        break;
                    }
                }
            }
            return data;
        }
    }

    public string Group
    {
        get
        {
            // An unknown group gives string.Empty.
            SuperLoginGroupInfo info = ConfigManager.inst.DB_SuperLoginGroup.Get(group);
            if (info == null)
                return string.Empty;
            return info.id;
        }
    }

    public SuperLoginPayload.DailyRewardState RewardState
    {
        get
        {
            // A stored state for this day wins. Without one, the day counts as expired once the
            // server time reaches the end of its window. Anything else, including no data for the
            // group, gives CANT_GET.
            if (SuperLoginPayload.Instance.SuperLoginDataDict.ContainsKey(this.Group))
            {
                var data = SuperLoginPayload.Instance.SuperLoginDataDict[this.Group];
                if (data != null)
                {
                    if (data.RewardStateDict.ContainsKey(this.day))
                    {
                        return (SuperLoginPayload.DailyRewardState)data.RewardStateDict[this.day];
                    }
                    else
                    {
                        // The day's window ends StartTime plus day whole days later; StartTime
                        // 1000 and day 2 give 1000 + 172800 = 173800.
                        int expireTimestamp = data.StartTime + this.day * 24 * 3600;
                        if (NetServerTime.inst.ServerTimestamp >= expireTimestamp)
                        {
                            return SuperLoginPayload.DailyRewardState.EXPIRED;
                        }
                    }
                }
            }
            return SuperLoginPayload.DailyRewardState.CANT_GET;
        }
    }
    #endregion
}
