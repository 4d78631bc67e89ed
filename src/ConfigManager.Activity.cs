
/// <summary>
/// ConfigManager: the tables whose classes (or rows) belong to the activity part. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    /// <summary>
    /// GetTable receives a file name and a callback taking the table and the loaded resource. Here
    /// the callback only forwards that resource to BuildDB.
    /// </summary>
    public ConfigAchievement DB_Achievement
    {
        get { return GetTable<ConfigAchievement>("achievement.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAnniversaryStrongHoldDisplay DB_AnniversaryStrongHoldDisplay
    {
        get { return GetTable<ConfigAnniversaryStrongHoldDisplay>("anniversary_stronghold_display.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The file name comes from ConfigConst, so changing that constant changes which file this
    /// getter loads.
    /// </summary>
    public ConfigCasinoRoulette DB_CasinoRoulette { get { return GetTable<ConfigCasinoRoulette>(ConfigConst.str_json_file_casino_roulette, (table, res) => table.BuildDB(res)); } }

    /// <summary>
    /// One callback builds three files in a fixed order. The main file arrives as res, while the
    /// reward and reward factor files are read with LoadConfig inside the callback. Those two are
    /// therefore read only when the main table is being built through this getter.
    /// </summary>
    public ConfigDailyActivies DB_DailyActivies
    {
        get
        {
            return GetTable<ConfigDailyActivies>(ConfigConst.str_json_file_daily_activies, (table, res) =>
            {
                table.BuildDB(res);
                table.BuildRewardDB(LoadConfig(ConfigConst.str_json_file_daily_activies_reward));
                table.BuildRewardFactorDB(LoadConfig(ConfigConst.str_json_file_daily_activies_reward_factor));
            });
        }
    }

    /// <summary>
    /// The dice tables each load their own literal file name, and no build step here reads another
    /// table.
    /// </summary>
    public ConfigDiceGroup DB_DiceGroup
    {
        get { return GetTable<ConfigDiceGroup>("dice_group.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigDiceMain DB_DiceMain
    {
        get { return GetTable<ConfigDiceMain>("dice_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// A renamed score box file has to be updated in this literal string, because it does not go
    /// through ConfigConst.
    /// </summary>
    public ConfigDiceScoreBox DB_DiceScoreBox
    {
        get { return GetTable<ConfigDiceScoreBox>("dice_score_box.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The festival exchange, exchange reward and visit tables load separate files and are built
    /// independently of one another.
    /// </summary>
    public ConfigFestivalExchange DB_FestivalExchange
    {
        get { return GetTable<ConfigFestivalExchange>("festival_exchange.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigFestivalExchangeReward DB_FestivalExchangeReward
    {
        get { return GetTable<ConfigFestivalExchangeReward>("festival_exchange_reward.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigFestivalVisit DB_FestivalVisit
    {
        get { return GetTable<ConfigFestivalVisit>("festival_visit.json", (table, res) => table.BuildDB(res)); }
    }
}
