
/// <summary>
/// ConfigManager: the tables whose rows belong to the city part. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    public ConfigAltarSummonRewardMain DB_ConfigAltarSummonRewardMain
    {
        get { return GetTable<ConfigAltarSummonRewardMain>("altar_summon_reward_main.json", (table, res) => table.BuildDB(res)); }
    }
}
