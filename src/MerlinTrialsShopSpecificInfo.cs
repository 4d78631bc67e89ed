/// <summary>
/// One package of a trial's mystery shop (a row of merlin_trials_shop_specific.json), paid for
/// through the store: its price and product come from the IAP package table by iapPackageId.
/// </summary>
public class MerlinTrialsShopSpecificInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "iap")]
    public int iapPackageId;

    [Config(Name = "name")]
    public string name;

    [Config(Name = "description")]
    public string description;

    [Config(Name = "icon")]
    public string icon;

    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward rewards;

    public string Name
    {
        get { return Utils.XLAT(name); }
    }

    public string Description
    {
        get { return Utils.XLAT(description); }
    }

    public string ImagePath
    {
        get { return "Texture/IAP/" + icon; }
    }

    public string IapGroupName
    {
        get { return "merlin_trials_package"; }
    }

    /// <summary>
    /// The store's product of the package; empty when the package or its platform row is missing.
    /// </summary>
    public string ProductId
    {
        get
        {
            IAPPackageInfo package = ConfigManager.inst.DB_IAPPackage.Get(iapPackageId);
            return package == null ? string.Empty : package.productId;
        }
    }

    public string payId
    {
        get
        {
            IAPPackageInfo package = ConfigManager.inst.DB_IAPPackage.Get(iapPackageId);
            return package == null ? string.Empty : package.pay_id;
        }
    }
}
