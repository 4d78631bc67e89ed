/// <summary>
/// A tier of the alliance research: the alliance level it needs, what one donation costs in each
/// resource and what it gives the donor and the alliance. A row of alliance_research_tier.json.
/// </summary>
public class AllianceTechTier
{
    public int internalId;

    [Config(Name = "tier")]
    public int Tier;

    /// <summary>
    /// The needed level's row (Alliance_LevelInfo.internalId).
    /// </summary>
    [Config(Name = "req_alliance_lv")]
    public int ReqAllianceLevel;

    [Config(Name = "donate_food_value")]
    public long Donate_Food_Value;

    [Config(Name = "donate_wood_value")]
    public long Donate_Wood_Value;

    [Config(Name = "donate_ore_value")]
    public long Donate_Ore_Value;

    [Config(Name = "donate_silver_value")]
    public long Donate_Silver_Value;

    [Config(Name = "donate_gold_value")]
    public long Donate_Gold_Value;

    [Config(Name = "reward_donation_value")]
    public long Reward_Donation_Value;

    [Config(Name = "reward_exp_value")]
    public long Reward_EXP_Value;

    [Config(Name = "reward_fund_value")]
    public long Reward_Fund_Value;

    [Config(Name = "reward_honor_value")]
    public long Reward_Honor_Value;
}
