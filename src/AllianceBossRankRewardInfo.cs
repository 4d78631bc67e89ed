using System.Collections.Generic;

/// <summary>
/// The share of a beaten boss's rewards that the alliance's damage rank earns: of the fund, of
/// the honor, and of each item reward (reward_ratio_&lt;n&gt; for AllianceBossInfo.AllRewards[n-1]).
/// A row of alliance_boss_rank_reward.json.
/// </summary>
public class AllianceBossRankRewardInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "rank")]
    public int rank;

    [Config(Name = "fund_ratio")]
    public float fundRatio;

    [Config(Name = "honor_ratio")]
    public float honorRatio;

    [Config(Name = "reward_ratio_1")]
    public float rewardRatio1;

    [Config(Name = "reward_ratio_2")]
    public float rewardRatio2;

    [Config(Name = "reward_ratio_3")]
    public float rewardRatio3;

    [Config(Name = "reward_ratio_4")]
    public float rewardRatio4;

    [Config(Name = "reward_ratio_5")]
    public float rewardRatio5;

    [Config(Name = "reward_ratio_6")]
    public float rewardRatio6;

    /// <summary>
    /// The item rewards' ratios by the reward's index.
    /// </summary>
    public Dictionary<int, float> GetRewardRatioDic()
    {
        float[] values = new float[] { rewardRatio1, rewardRatio2, rewardRatio3, rewardRatio4, rewardRatio5, rewardRatio6 };
        Dictionary<int, float> ratios = new Dictionary<int, float>();
        for (int i = 0; i < values.Length; i++)
            ratios.Add(i, values[i]);
        return ratios;
    }
}
