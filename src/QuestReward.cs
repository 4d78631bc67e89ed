using System.Collections.Generic;

/// <summary>
/// One reward of a quest (a quest row or an alliance quest): its amount, how it is shown, and
/// whether it has been claimed.
/// </summary>
public abstract class QuestReward : IQuestReward
{
    private bool _collected;

    public bool IsCollected()
    {
        return _collected;
    }

    public virtual void Claim()
    {
        _collected = true;
    }

    public abstract int GetValue();

    public abstract string GetValueText();

    public abstract string GetRewardIconName();

    public abstract string GetRewardTypeName();

    /// <summary>
    /// The rewards of the quest with that config internal id, in this order: food, wood, ore,
    /// silver, the two items, then alliance experience, fund and honour. Amounts of 0 give none.
    /// </summary>
    public static List<QuestReward> CreateReward(int internalId)
    {
        List<QuestReward> rewards = new List<QuestReward>();
        QuestInfo info = ConfigManager.inst.DB_Quest.GetData(internalId);
        if (info == null)
            return rewards;
        if (info.Food_Payout > 0)
            rewards.Add(new ResourceReward(CityManager.ResourceTypes.FOOD, info.Food_Payout));
        if (info.Wood_Payout > 0)
            rewards.Add(new ResourceReward(CityManager.ResourceTypes.WOOD, info.Wood_Payout));
        if (info.Ore_Payout > 0)
            rewards.Add(new ResourceReward(CityManager.ResourceTypes.ORE, info.Ore_Payout));
        if (info.Silver_Payout > 0)
            rewards.Add(new SilverReward(info.Silver_Payout));
        if (info.Reward_ID_1 > 0 && info.Reward_Value_1 > 0)
            rewards.Add(new ConsumableReward(info.Reward_ID_1, info.Reward_Value_1));
        if (info.Reward_ID_2 > 0 && info.Reward_Value_2 > 0)
            rewards.Add(new ConsumableReward(info.Reward_ID_2, info.Reward_Value_2));
        if (info.Alliance_XP > 0)
            rewards.Add(new AllianceXPReward(info.Alliance_XP));
        if (info.Alliance_Fund > 0)
            rewards.Add(new AllianceFundReward(info.Alliance_Fund));
        if (info.Honor > 0)
            rewards.Add(new AllianceHonourReward(info.Honor));
        return rewards;
    }
}
