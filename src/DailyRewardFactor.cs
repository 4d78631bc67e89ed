/// <summary>
/// The reward factors of a stronghold level (stronghold_level_ratio): the row of the highest
/// Level not above the player's stronghold scales the daily chests, the casino wheel's resources
/// and the alliance storehouse limits.
/// </summary>
public class DailyRewardFactor
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "level")]
    public int Level;
    [Config(Name = "reward_food_factor")]
    public float RewardFoodFactor;
    [Config(Name = "reward_wood_factor")]
    public float RewardWoodFactor;
    [Config(Name = "reward_ore_factor")]
    public float RewardOreFactor;
    [Config(Name = "reward_silver_factor")]
    public float RewardSilverFactor;
    [Config(Name = "reward_lord_exp_factor")]
    public float RewardLordEXPFactor;
    [Config(Name = "reward_dragon_exp_factor")]
    public float RewardDragonEXPFactor;
    [Config(Name = "reward_item_factor_1")]
    public float RewardItemFactor1;
    [Config(Name = "reward_item_factor_2")]
    public float RewardItemFactor2;
    [Config(Name = "reward_item_factor_3")]
    public float RewardItemFactor3;
    [Config(Name = "reward_item_factor_4")]
    public float RewardItemFactor4;
    [Config(Name = "casino_food_ratio")]
    public float CasinoFoodRatio;
    [Config(Name = "casino_wood_ratio")]
    public float CasinoWoodRatio;
    [Config(Name = "casino_ore_ratio")]
    public float CasinoOreRatio;
    [Config(Name = "casino_silver_ratio")]
    public float CasinoSilverRatio;
    [Config(Name = "alliance_storage_daily")]
    public int AllianceStorageDaily;
    [Config(Name = "alliance_storage_total")]
    public int AllianceStorageTotal;
}
