
/// <summary>
/// ConfigManager: the event tables (activities, festivals, sign-in, casino, fallen knight, lucky archer, wishing well). Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    /// <summary>
    /// Like every property below, this getter asks GetTable for the table of type
    /// ConfigAchievementMain tied to a file name, and passes a builder that hands the file's loaded
    /// content to that table's BuildDB; only the type, the file name and the property name differ
    /// from one property to the next.
    /// </summary>
    public ConfigAchievementMain DB_AchievementMain
    {
        // The file name is a literal here rather than a ConfigConst constant, so renaming the file
        // means editing this string.
        get { return GetTable<ConfigAchievementMain>("achievement_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Each activity table reads its own file: the main rows here, then steps, priority, rank
    /// rewards, score requirements and score rewards.
    /// </summary>
    public ConfigActivityMain DB_ActivityMain
    {
        get { return GetTable<ConfigActivityMain>(ConfigConst.str_json_file_activity_main, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// DB_ActivityMainSub is filled from the activity step file (str_json_file_activity_step), not
    /// from a file named after the property.
    /// </summary>
    public ConfigActivityMainSub DB_ActivityMainSub
    {
        get { return GetTable<ConfigActivityMainSub>(ConfigConst.str_json_file_activity_step, (table, res) => table.BuildDB(res)); }
    }

    public ConfigActivityPriority DB_ActivityPriority
    {
        get { return GetTable<ConfigActivityPriority>("activity_priority.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigActivityRankReward DB_ActivityRankReward
    {
        get { return GetTable<ConfigActivityRankReward>(ConfigConst.str_json_file_activity_rank_reward, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The requirement table reads the score requirement file, and the reward table below reads the
    /// main score file; property names and file constants differ, so find a table by its constant,
    /// not by its name.
    /// </summary>
    public ConfigActivityRequirement DB_ActivityRequirement
    {
        get { return GetTable<ConfigActivityRequirement>(ConfigConst.str_json_file_activity_score_req, (table, res) => table.BuildDB(res)); }
    }

    public ConfigActivityReward DB_ActivityReward
    {
        get { return GetTable<ConfigActivityReward>(ConfigConst.str_json_file_activity_main_score, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The alliance activity tables use literal file names, and their chest, step and rank reward
    /// files are separate from the activity files above.
    /// </summary>
    public ConfigAllianceActivityChest DB_AllianceActivityChest
    {
        get { return GetTable<ConfigAllianceActivityChest>("alliance_activity_chest.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAllianceActivityMainSub DB_AllianceActivityMainSub
    {
        get { return GetTable<ConfigAllianceActivityMainSub>("alliance_activity_step.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAllianceActivityRankReward DB_AllianceActivityRankReward
    {
        get { return GetTable<ConfigAllianceActivityRankReward>("alliance_activity_rank_reward.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAnniversaryChampionMain DB_AnniversaryChampionMain
    {
        get { return GetTable<ConfigAnniversaryChampionMain>("anniversary_champion_main.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAnniversaryChampionRewards DB_AnniversaryChampionRewards
    {
        get { return GetTable<ConfigAnniversaryChampionRewards>("anniversary_champion_rewards.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The property is DB_AnniversaryCommunityReward but its type is
    /// ConfigAnniversaryCommunityeReward; code that names the type must use that spelling.
    /// </summary>
    public ConfigAnniversaryCommunityeReward DB_AnniversaryCommunityReward
    {
        get { return GetTable<ConfigAnniversaryCommunityeReward>("anniversary_community_reward.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigAnniversaryIapMain DB_AnniversaryIapMain
    {
        get { return GetTable<ConfigAnniversaryIapMain>("anniversary_iap_main.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigBigTimerChest DB_BigTimerChest
    {
        get { return GetTable<ConfigBigTimerChest>("big_timer_chest.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The casino and fallen knight tables take their file names from ConfigConst constants.
    /// </summary>
    public ConfigCasinoChest DB_CasinoChest
    {
        get { return GetTable<ConfigCasinoChest>(ConfigConst.str_json_file_casino_chest, (table, res) => table.BuildDB(res)); }
    }

    public ConfigCasinoJackpot DB_CasinoJackpot
    {
        get { return GetTable<ConfigCasinoJackpot>(ConfigConst.str_json_file_casino_jackpot, (table, res) => table.BuildDB(res)); }
    }

    public ConfigFallenKnightDifficult DB_FallenKnightDifficult
    {
        get { return GetTable<ConfigFallenKnightDifficult>(ConfigConst.str_json_file_fallen_knight_difficult, (table, res) => table.BuildDB(res)); }
    }

    public ConfigFallenKnightMain DB_FallenKnightMain
    {
        get { return GetTable<ConfigFallenKnightMain>(ConfigConst.str_json_file_fallen_knight_main, (table, res) => table.BuildDB(res)); }
    }

    public ConfigFallenKnightRankReward DB_FallenKnightRankReward
    {
        get { return GetTable<ConfigFallenKnightRankReward>(ConfigConst.str_json_file_fallen_knight_rank_reward, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The constant is str_json_file_festival_activies, spelled as it stands in ConfigConst.
    /// </summary>
    public ConfigFestivalActives DB_FestivalActives
    {
        get { return GetTable<ConfigFestivalActives>(ConfigConst.str_json_file_festival_activies, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The three lucky archer tables read separate files for the main rows, the rewards and the
    /// step costs.
    /// </summary>
    public ConfigLuckyArcher DB_LuckyArcher
    {
        get { return GetTable<ConfigLuckyArcher>("lucky_archer.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigLuckyArcherRewards DB_LuckyArcherRewards
    {
        get { return GetTable<ConfigLuckyArcherRewards>("lucky_archer_rewards.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigLuckyArcherStepCost DB_LuckyArcherStepCost
    {
        get { return GetTable<ConfigLuckyArcherStepCost>("lucky_archer_step_cost.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Both personal activity properties are spelled Activty; this one reads
    /// personal_activity_rank_reward.json.
    /// </summary>
    public ConfigPersonalActivityRankReward DB_PersonalActivtyRankReward
    {
        get { return GetTable<ConfigPersonalActivityRankReward>("personal_activity_rank_reward.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Despite the Reward in its name, this property returns a ConfigPersonalActivity built from
    /// personal_activity.json.
    /// </summary>
    public ConfigPersonalActivity DB_PersonalActivtyReward
    {
        get { return GetTable<ConfigPersonalActivity>("personal_activity.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigSevenDayRewards DB_SevenDayRewards
    {
        get { return GetTable<ConfigSevenDayRewards>("seven_day_rewards.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Sign-in and the two super login tables take their file names from ConfigConst.
    /// </summary>
    public ConfigSignIn DB_SignIn
    {
        get { return GetTable<ConfigSignIn>(ConfigConst.str_json_file_sign_in, (table, res) => table.BuildDB(res)); }
    }

    public ConfigSuperLoginGroup DB_SuperLoginGroup
    {
        get { return GetTable<ConfigSuperLoginGroup>(ConfigConst.str_json_file_super_login_group, (table, res) => table.BuildDB(res)); }
    }

    public ConfigSuperLoginMain DB_SuperLoginMain
    {
        get { return GetTable<ConfigSuperLoginMain>(ConfigConst.str_json_file_super_login_main, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The wishing well has two tables: one for the well itself, and one for the times file
    /// (str_json_file_wish_well_times).
    /// </summary>
    public ConfigWishWell DB_WishWell
    {
        get { return GetTable<ConfigWishWell>(ConfigConst.str_json_file_wish_well, (table, res) => table.BuildDB(res)); }
    }

    public ConfigWishWellTimes DB_WishWellTimes
    {
        get { return GetTable<ConfigWishWellTimes>(ConfigConst.str_json_file_wish_well_times, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// This property has no DB_ prefix, so callers reach it as SevenDayQuests; it reads
    /// seven_day_quests.json, separate from the seven day rewards table above.
    /// </summary>
    public ConfigSevenDayQuests SevenDayQuests
    {
        get { return GetTable<ConfigSevenDayQuests>("seven_day_quests.json", (table, res) => table.BuildDB(res)); }
    }
}
