using I2.Loc;

/// <summary>
/// One title of the anniversary tournament (anniversary_champion_main), keyed by its slot number
/// as text: its name, the troops that hold it at first, and the reward tables of the title, of
/// praising its holder during the event and afterwards, and of being praised.
/// </summary>
public class AnniversaryChampionMainInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "name")]
    public string Name;
    [Config(Name = "Units", CustomParse = true, CustomType = typeof(UnitGroup))]
    public UnitGroup Units;
    [Config(Name = "reward_id")]
    public int RewardId;
    [Config(Name = "worship_reward_id")]
    public int WorshipRewardId;
    [Config(Name = "annv_worship_reward_id")]
    public int AnnvWorshipRewardId;
    [Config(Name = "annv_worshiped_reward_id")]
    public int AnnvWorshipedRewardId;

    public string LocalName
    {
        get
        {
            if (string.IsNullOrEmpty(Name))
                return string.Empty;
            return ScriptLocalization.Get(Name, true);
        }
    }
}
