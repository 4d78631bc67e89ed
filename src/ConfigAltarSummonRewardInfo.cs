/// <summary>
/// One reward an altar summon can give: the item and how many, in the reward pool (group) that
/// an altar item names.
/// </summary>
public class ConfigAltarSummonRewardInfo
{
    public int internalId;

    [Config(Name = "group_id")]
    public string groupId;

    [Config(Name = "item_id")]
    public int itemId;

    [Config(Name = "item_count")]
    public int itemCount;
}
