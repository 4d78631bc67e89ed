using System.Collections.Generic;

/// <summary>
/// One score box of the dice event (dice_score_box): the score that opens it, its level and its
/// rewards.
/// </summary>
public class DiceScoreBoxInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "level")]
    public int level;
    [Config(Name = "score")]
    public int score;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward RewardData;

    public List<Reward.RewardsValuePair> Rewards
    {
        get { return RewardData != null ? RewardData.GetRewards() : new List<Reward.RewardsValuePair>(); }
    }
}
