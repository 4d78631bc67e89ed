
/// <summary>
/// ConfigManager: the tables whose classes (or rows) belong to the dragon and hero part. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    /// <summary>
    /// Each getter here hands GetTable a file name and a callback that forwards the loaded resource
    /// to the table's BuildDB.
    /// </summary>
    public ConfigDKArenaTitleReward DB_DKArenaTitleReward
    {
        get { return GetTable<ConfigDKArenaTitleReward>("dk_arena_title_reward.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The returned ConfigDragonKnightItem answers Get with null for an internal id not present in
    /// dragon_knight_item.json.
    /// </summary>
    public ConfigDragonKnightItem DB_DragonKnightItem
    {
        get { return GetTable<ConfigDragonKnightItem>("dragon_knight_item.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// ConfigDragonKnightLevel.BuildDB also computes the highest level. DragonKnightMaxLevel on the
    /// returned table reflects this file once the callback has run.
    /// </summary>
    public ConfigDragonKnightLevel DB_DragonKnightLevel
    {
        get { return GetTable<ConfigDragonKnightLevel>(ConfigConst.str_json_file_dragon_knight_level, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The hero profile table uses a literal file name.
    /// </summary>
    public ConfigHeroProfile DB_HeroProfile
    {
        get { return GetTable<ConfigHeroProfile>("hero_profile.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The seven Merlin trials tables each load their own literal file and are built independently.
    /// </summary>
    public ConfigMerlinTrialsGroup DB_MerlinTrialsGroup
    {
        get { return GetTable<ConfigMerlinTrialsGroup>("merlin_trials_group.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The layer table uses merlin_trials_layer.json.
    /// </summary>
    public ConfigMerlinTrialsLayer DB_MerlinTrialsLayer
    {
        get { return GetTable<ConfigMerlinTrialsLayer>("merlin_trials_layer.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The main trials table uses merlin_trials_main.json.
    /// </summary>
    public ConfigMerlinTrialsMain DB_MerlinTrialsMain
    {
        get { return GetTable<ConfigMerlinTrialsMain>("merlin_trials_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The player unit table uses merlin_trials_player_unit.json.
    /// </summary>
    public ConfigMerlinTrialsPlayerUnit DB_MerlinTrialsPlayerUnit
    {
        get { return GetTable<ConfigMerlinTrialsPlayerUnit>("merlin_trials_player_unit.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The rewards table uses merlin_trials_rewards.json.
    /// </summary>
    public ConfigMerlinTrialsRewards DB_MerlinTrialsRewards
    {
        get { return GetTable<ConfigMerlinTrialsRewards>("merlin_trials_rewards.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The shop table and the shop specific table below load separate files.
    /// </summary>
    public ConfigMerlinTrialsShop DB_MerlinTrialsShop
    {
        get { return GetTable<ConfigMerlinTrialsShop>("merlin_trials_shop.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The shop specific table uses merlin_trials_shop_specific.json and does not read the shop
    /// table.
    /// </summary>
    public ConfigMerlinTrialsShopSpecific DB_MerlinTrialsShopSpecific
    {
        get { return GetTable<ConfigMerlinTrialsShopSpecific>("merlin_trials_shop_specific.json", (table, res) => table.BuildDB(res)); }
    }
}
