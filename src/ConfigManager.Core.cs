
/// <summary>
/// ConfigManager: the tables whose classes (or rows) belong to the core part. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    /// <summary>
    /// Each abyss table names its JSON file by a literal and gives GetTable a lambda that passes
    /// the file's loaded resource to that table's BuildDB, so the table type and the file name must
    /// stay paired.
    /// </summary>
    public ConfigAbyssCollectReward DB_AbyssCollectReward
    {
        get { return GetTable<ConfigAbyssCollectReward>("abyss_collect_reward.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAbyssMine DB_AbyssMine
    {
        get { return GetTable<ConfigAbyssMine>("abyss_mine.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAbyssRankReward DB_AbyssRankReward
    {
        get { return GetTable<ConfigAbyssRankReward>("abyss_rank_reward.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAbyssSpeedUp DB_AbyssSpeedUp
    {
        get { return GetTable<ConfigAbyssSpeedUp>("abyss_speed_up.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAbyssTeleport DB_AbyssTeleport
    {
        get { return GetTable<ConfigAbyssTeleport>("abyss_teleport.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Unlike the abyss tables, the effect and unit statistics tables take their file names from
    /// ConfigConst constants, so renaming those files means changing the constants, not these
    /// getters.
    /// </summary>
    public ConfigEffect DB_Effect
    {
        get { return GetTable<ConfigEffect>(ConfigConst.str_json_file_effect, (table, res) => table.BuildDB(res)); }
    }

    public ConfigUnit_Statistics DB_Unit_Statistics
    {
        get { return GetTable<ConfigUnit_Statistics>(ConfigConst.str_json_file_Unit_Statistics, (table, res) => table.BuildDB(res)); }
    }
}
