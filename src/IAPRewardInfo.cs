/*
 * IAPRewardInfo is one reward row: a Reward parsed by a custom parser plus a lucky archer coin
 * count. ConfigIAP_Rewards parses these rows keyed by "id" and looks them up by string or internal
 * id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IAPRewardInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;

    [Config(Name = "lucky_archer_coin")]
    public int lucky_archer_coin;

    public List<Reward.RewardsValuePair> GetRewards()
    {
        List<Reward.RewardsValuePair> reward_value = Rewards.GetRewards();

        // A coin entry is appended only when this row grants coins and the current marksman data
        // has a positive prop id. That item id comes from runtime state, not from the row, so
        // results can differ between calls. For example, 5 coins with PropsId 3001 appends the
        // pair (3001, 5).
        if (lucky_archer_coin > 0)
        {
            int coin_id = MarksmanPayload.Instance.TempMarksmanData.PropsId;
            if (coin_id > 0)
            {
                reward_value.Add(new Reward.RewardsValuePair(coin_id, lucky_archer_coin));
            }
        }
        return reward_value;
    }
}

public class ConfigIAP_Rewards
{
    private Dictionary<string, IAPRewardInfo> m_DataByID;
    private Dictionary<int, IAPRewardInfo> m_DataByInternalID;

    public void BuildDB(object data)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<IAPRewardInfo, string>(data as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
    }

    public IAPRewardInfo Get(string id)
    {
        IAPRewardInfo info;
        m_DataByID.TryGetValue(id, out info);
        return info;
    }
    public IAPRewardInfo Get(int internalId)
    {
        IAPRewardInfo info;
        m_DataByInternalID.TryGetValue(internalId, out info);
        return info;
    }

    public void Clear()
    {
        m_DataByID = null;
        m_DataByInternalID = null;
    }
}
