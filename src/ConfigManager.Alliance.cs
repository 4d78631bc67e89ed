
/// <summary>
/// ConfigManager: the alliance tables, whose rows are the alliance part's data classes. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    /// <summary>
    /// The requirement table reads alliance_activity_score_req.json, while the reward table below
    /// reads alliance_activity_score_main.json. The file names do not follow the property names.
    /// </summary>
    public ConfigAllianceActivityRequirement DB_AllianceActivityRequirement
    {
        get { return GetTable<ConfigAllianceActivityRequirement>("alliance_activity_score_req.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAllianceActivityReward DB_AllianceActivityReward
    {
        get { return GetTable<ConfigAllianceActivityReward>("alliance_activity_score_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The boss and boss rank reward tables take their file names from ConfigConst constants.
    /// </summary>
    public ConfigAllianceBoss DB_AllianceBoss
    {
        get { return GetTable<ConfigAllianceBoss>(ConfigConst.str_json_file_alliance_boss, (table, res) => table.BuildDB(res)); }
    }

    public ConfigAllianceBossRankReward DB_AllianceBossRankReward
    {
        get { return GetTable<ConfigAllianceBossRankReward>(ConfigConst.str_json_file_alliance_boss_rank_reward, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The alliance buildings file name comes from ConfigConst, so changing that constant changes
    /// what is loaded here.
    /// </summary>
    public ConfigAllianceBuildings DB_AllianceBuildings
    {
        get { return GetTable<ConfigAllianceBuildings>(ConfigConst.str_json_file_alliance_buildings, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The personal chest table uses a literal file name and a single BuildDB call.
    /// </summary>
    public ConfigAlliancePersonalChest DB_AlliancePersonalChest
    {
        get { return GetTable<ConfigAlliancePersonalChest>("alliance_personal_chest.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The quest table's file name comes from ConfigConst.
    /// </summary>
    public ConfigAllianceQuest DB_AllianceQuest
    {
        get { return GetTable<ConfigAllianceQuest>(ConfigConst.str_json_file_AllianceQuests, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// ConfigAllianceShop.BuildDB fills both its id dictionary and its sorted list. Index lookups
    /// on the returned table therefore rely on this callback having run.
    /// </summary>
    public ConfigAllianceShop DB_AllianceShop
    {
        get { return GetTable<ConfigAllianceShop>(ConfigConst.str_json_file_AllianceShop, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The main tech file arrives as res. The tier file is read separately with LoadConfig and
    /// passed to BuildTierDB after BuildDB, inside the same callback.
    /// </summary>
    public ConfigAllianceTech DB_AllianceTech
    {
        get
        {
            return GetTable<ConfigAllianceTech>(ConfigConst.str_json_file_allianceTechs, (table, res) =>
            {
                table.BuildDB(res);
                table.BuildTierDB(LoadConfig(ConfigConst.str_json_file_allianceTechTiers));
            });
        }
    }

    /// <summary>
    /// On the returned table, GetData yields null for any internal id missing from this file.
    /// </summary>
    public ConfigAllianceTreasuryVaultMain DB_AllianceTreasuryVaultMain
    {
        get { return GetTable<ConfigAllianceTreasuryVaultMain>("alliance_treasury_vault_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The alliance level table's file name comes from ConfigConst.
    /// </summary>
    public ConfigAlliance_Level DB_Alliance_Level
    {
        get { return GetTable<ConfigAlliance_Level>(ConfigConst.str_json_file_Alliance_Level, (table, res) => table.BuildDB(res)); }
    }
}
