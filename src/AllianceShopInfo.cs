/// <summary>
/// An item of the alliance store: its price in alliance fund (paid by the leaders to stock it)
/// and in honor (paid by the members to buy it), and the alliance level it needs. A row of
/// alliance_shop.json.
/// </summary>
public class AllianceShopInfo
{
    public int internalId;

    /// <summary>
    /// The item's row (ConfigManager.DB_Items).
    /// </summary>
    [Config(Name = "item_id")]
    public int ItemId;

    [Config(Name = "fund_price")]
    public int FundPrice;

    [Config(Name = "honor_price")]
    public int HonorPrice;

    [Config(Name = "alliance_lv")]
    public int AllianceLevel;

    public string Name
    {
        get
        {
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(ItemId);
            return item == null ? string.Empty : item.LocName;
        }
    }

    public string Description
    {
        get
        {
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(ItemId);
            return item == null ? string.Empty : item.LocDescription;
        }
    }

    public string ImageIconPath
    {
        get
        {
            ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(ItemId);
            return item == null ? string.Empty : item.ImagePath;
        }
    }
}
