/*
 * Describes one fallen knight rank reward row, which ConfigParse fills from the named columns: a
 * type, a rank range from rank_min to rank_max, fund and honor amounts, and six reward id and
 * amount pairs.
 */
using System;


public class FallenKnightRankRewardInfo {

    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public int Type;
    [Config(Name = "rank_min")]
    public long RankMin;
    [Config(Name = "rank_max")]
    public long RankMax;
    [Config(Name = "fund")]
    public long Fund;
    [Config(Name = "honor")]
    public long Honor;
    /// <summary>
    /// Each reward_id_N goes with the reward_value_N of the same N.
    /// </summary>
    [Config(Name = "reward_id_1")]
    public string RankReward_1;
    [Config(Name = "reward_value_1")]
    public long RankRewardValue_1;
    [Config(Name = "reward_id_2")]
    public string RankReward_2;
    [Config(Name = "reward_value_2")]
    public long RankRewardValue_2;
    [Config(Name = "reward_id_3")]
    public string RankReward_3;
    [Config(Name = "reward_value_3")]
    public long RankRewardValue_3;
    [Config(Name = "reward_id_4")]
    public string RankReward_4;
    [Config(Name = "reward_value_4")]
    public long RankRewardValue_4;
    [Config(Name = "reward_id_5")]
    public string RankReward_5;
    [Config(Name = "reward_value_5")]
    public long RankRewardValue_5;
    [Config(Name = "reward_id_6")]
    public string RankReward_6;
    [Config(Name = "reward_value_6")]
    public long RankRewardValue_6;
};
