/// <summary>
/// An alliance building of the building list: its type (MapHUDAlliance.SubType), name, the
/// alliance level it needs, its full durability and, for a resource building, the resource, the
/// amount it holds and its base gather rate per second. A row of alliance_buildings.json.
/// </summary>
public class AllianceBuildingStaticInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "type")]
    public int type;

    /// <summary>
    /// The localization key of the building's name.
    /// </summary>
    [Config(Name = "loc_name_id")]
    public string BuildName;

    /// <summary>
    /// The needed level's row (Alliance_LevelInfo.internalId).
    /// </summary>
    [Config(Name = "req_alliance_lv")]
    public int ReqAllianceLev;

    [Config(Name = "durability")]
    public long MaxDurability;

    /// <summary>
    /// "food", "wood", "ore" or "silver" for a resource building.
    /// </summary>
    [Config(Name = "resource_type")]
    public string ResourceType;

    [Config(Name = "amount_stored")]
    public long AmountStored;

    [Config(Name = "gather_rate")]
    public float GatherRate;

    /// <summary>
    /// The building's own value: the hospital's capacity, the temple's mana cap.
    /// </summary>
    [Config(Name = "param_1")]
    public float Param1;

    public string LocalName
    {
        get { return I2.Loc.ScriptLocalization.Get(BuildName, true); }
    }
}
