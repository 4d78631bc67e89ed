
/// <summary>
/// ConfigManager: the tables whose classes belong to the items and shop part. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    public ConfigGift_Level DB_Gift_Level
    {
        get { return GetTable<ConfigGift_Level>(ConfigConst.str_json_file_Gift_Level, (table, res) => table.BuildDB(res)); }
    }

    public ConfigIAP_Package DB_IAPPackage
    {
        get { return GetTable<ConfigIAP_Package>("iap_package.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigIAP_PackageGroup DB_IAPPackageGroup
    {
        get { return GetTable<ConfigIAP_PackageGroup>("iap_package_group.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigIAP_PaymentLevel DB_IAPPaymentLevel
    {
        get { return GetTable<ConfigIAP_PaymentLevel>("iap_payment_level.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigIAP_Platform DB_IAPPlatform
    {
        get { return GetTable<ConfigIAP_Platform>("iap_platform.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigIAP_Rewards DB_IAPRewards
    {
        get { return GetTable<ConfigIAP_Rewards>("iap_rewards.json", (table, res) => table.BuildDB(res)); }
    }
}
