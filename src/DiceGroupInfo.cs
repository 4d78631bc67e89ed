using I2.Loc;

/// <summary>
/// One dice event group (dice_group): its theme and title, the props a roll costs (one roll or
/// ten), and how many props a top-up of gold gives.
/// </summary>
public class DiceGroupInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "theme_id")]
    public int themeId;
    [Config(Name = "title")]
    public string TitleLocId;
    [Config(Name = "props_id")]
    public int propsId;
    [Config(Name = "play_one_cost")]
    public int PlayOneCost;
    [Config(Name = "play_ten_cost")]
    public int PlayTenCost;
    [Config(Name = "get_props_need_gold")]
    public int getPropsNeedGold;
    [Config(Name = "get_props_count")]
    public int getPropsCount;

    public string Title
    {
        get { return ScriptLocalization.Get(TitleLocId, true); }
    }
}
