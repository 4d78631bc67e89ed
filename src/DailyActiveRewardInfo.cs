/// <summary>
/// One point chest of the daily activities (daily_reward): the points it needs and what it gives
/// (resources, lord and dragon experience, marksman coins and up to four items), before the
/// stronghold level's factors.
/// </summary>
public class DailyActiveRewardInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "require_score")]
    public int RequrieScore;
    [Config(Name = "reward_food")]
    public int RewardFood;
    [Config(Name = "reward_wood")]
    public int RewardWood;
    [Config(Name = "reward_ore")]
    public int RewardOre;
    [Config(Name = "reward_silver")]
    public int RewardSilver;
    [Config(Name = "reward_lord_exp")]
    public int RewardLordExp;
    [Config(Name = "reward_dragon_exp")]
    public int RewardDragonExp;
    [Config(Name = "luck_archer_coin")]
    public int LuckArcherCoin;
    [Config(Name = "reward_item_1")]
    public int RewardItem1;
    [Config(Name = "reward_item_value_1")]
    public int RewardItemValue1;
    [Config(Name = "reward_item_2")]
    public int RewardItem2;
    [Config(Name = "reward_item_value_2")]
    public int RewardItemValue2;
    [Config(Name = "reward_item_3")]
    public int RewardItem3;
    [Config(Name = "reward_item_value_3")]
    public int RewardItemValue3;
    [Config(Name = "reward_item_4")]
    public int RewardItem4;
    [Config(Name = "reward_item_value_4")]
    public int RewardItemValue4;

    /// <summary>
    /// Where the chest sits on the points bar: its points over the points of the last chest, which
    /// fill the bar.
    /// </summary>
    public float Ratio
    {
        get
        {
            int max = ConfigManager.inst.DB_DailyActivies.MaxPoint;
            return max > 0 ? (float)RequrieScore / max : 0f;
        }
    }
}
