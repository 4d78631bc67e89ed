
/// <summary>
/// ConfigManager: the dragon, dragon knight, dungeon, legend and parliament tables. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    /// <summary>
    /// This property and the next one have no underscore after DB, unlike the other getters.
    /// </summary>
    public ConfigDragonKnightPropertyRate DBDragonKnightPropertyRate
    {
        get { return GetTable<ConfigDragonKnightPropertyRate>("dragon_knight_property_rate.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The talent buff table loads dragon_knight_talent_buff.json, separate from the talent tables
    /// further down.
    /// </summary>
    public ConfigDragonKnightTalentBuff DBDragonKnightTalentBuff
    {
        get { return GetTable<ConfigDragonKnightTalentBuff>("dragon_knight_talent_buff.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// These dragon getters repeat Config in the property name. The files are literal names.
    /// </summary>
    public ConfigDragon DB_ConfigDragon
    {
        get { return GetTable<ConfigDragon>("dragon.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The skill group table uses dragon_skill_group.json.
    /// </summary>
    public ConfigDragonSkillGroup DB_ConfigDragonSkillGroup
    {
        get { return GetTable<ConfigDragonSkillGroup>("dragon_skill_group.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The skill main table uses dragon_skill_main.json and is built apart from the group table.
    /// </summary>
    public ConfigDragonSkillMain DB_ConfigDragonSkillMain
    {
        get { return GetTable<ConfigDragonSkillMain>("dragon_skill_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The tendency boost table uses a literal file name.
    /// </summary>
    public ConfigDragonTendencyBoost DB_ConfigDragonTendencyBoost
    {
        get { return GetTable<ConfigDragonTendencyBoost>("dragon_tendency_boost.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The arena cost, participation reward and rank reward tables each load their own literal
    /// file.
    /// </summary>
    public ConfigDKArenaParticipateCost DB_DKArenaParticipateCost
    {
        get { return GetTable<ConfigDKArenaParticipateCost>("dk_arena_participate_cost.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The participation reward table uses dk_arena_participate_reward.json.
    /// </summary>
    public ConfigDKArenaParticipateReward DB_DKArenaParticipateReward
    {
        get { return GetTable<ConfigDKArenaParticipateReward>("dk_arena_participate_reward.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The rank reward table uses dk_arena_rank_reward.json.
    /// </summary>
    public ConfigDKArenaRankReward DB_DKArenaRankReward
    {
        get { return GetTable<ConfigDKArenaRankReward>("dk_arena_rank_reward.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The dragon knight profile table uses a literal file name.
    /// </summary>
    public ConfigDragonKnightProfile DB_DragonKnightProfile
    {
        get { return GetTable<ConfigDragonKnightProfile>("dragon_knight_profile.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The dragon knight skill file name comes from ConfigConst.
    /// </summary>
    public ConfigDragonKnightSkill DB_DragonKnightSkill
    {
        get { return GetTable<ConfigDragonKnightSkill>(ConfigConst.str_json_file_dragon_knight_skill, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The skill stage file name comes from ConfigConst, and the table is built apart from the
    /// skill table.
    /// </summary>
    public ConfigDragonKnightSkillStage DB_DragonKnightSkillStage
    {
        get { return GetTable<ConfigDragonKnightSkillStage>(ConfigConst.str_json_file_dragon_knight_skill_stage, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The talent file name comes from ConfigConst.
    /// </summary>
    public ConfigDragonKnightTalent DB_DragonKnightTalent
    {
        get { return GetTable<ConfigDragonKnightTalent>(ConfigConst.str_json_file_dragon_knight_talent, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The talent active file name comes from ConfigConst.
    /// </summary>
    public ConfigDragonKnightTalentActive DB_DragonKnightTalentActive
    {
        get { return GetTable<ConfigDragonKnightTalentActive>(ConfigConst.str_json_file_dragon_knight_talent_active, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The talent tree file name comes from ConfigConst.
    /// </summary>
    public ConfigDragonKnightTalentTree DB_DragonKnightTalentTree
    {
        get { return GetTable<ConfigDragonKnightTalentTree>(ConfigConst.str_json_file_dragon_knight_talent_tree, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The skill enhance table uses a literal file name.
    /// </summary>
    public ConfigDragonSkillEnhance DB_DragonSkillEnhance
    {
        get { return GetTable<ConfigDragonSkillEnhance>("dragon_skill_enhance.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The dungeon buff table uses a literal file name.
    /// </summary>
    public ConfigDungeonBuff DB_DungeonBuff
    {
        get { return GetTable<ConfigDungeonBuff>("dungeon_buff.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The dungeon chest table uses a literal file name.
    /// </summary>
    public ConfigDungeonChest DB_DungeonChest
    {
        get { return GetTable<ConfigDungeonChest>("dungeon_chest.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The dungeon main table uses a literal file name.
    /// </summary>
    public ConfigDungeonMain DB_DungeonMain
    {
        get { return GetTable<ConfigDungeonMain>("dungeon_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The monster group and monster main tables load separate files.
    /// </summary>
    public ConfigDungeonMonsterGroup DB_DungeonMonsterGroup
    {
        get { return GetTable<ConfigDungeonMonsterGroup>("dungeon_monster_group.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The monster main table uses dungeon_monster_main.json.
    /// </summary>
    public ConfigDungeonMonsterMain DB_DungeonMonsterMain
    {
        get { return GetTable<ConfigDungeonMonsterMain>("dungeon_monster_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The ranking reward file name comes from ConfigConst, unlike the other dungeon tables.
    /// </summary>
    public ConfigDungeonRankingReward DB_DungeonRankingReward
    {
        get { return GetTable<ConfigDungeonRankingReward>(ConfigConst.str_json_file_dungeon_ranking_reward, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The four legend tables take their file names from ConfigConst.
    /// </summary>
    public ConfigLegend DB_Legend
    {
        get { return GetTable<ConfigLegend>(ConfigConst.str_json_file_legend, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The legend point file name comes from ConfigConst.
    /// </summary>
    public ConfigLegendPoint DB_LegendPoint
    {
        get { return GetTable<ConfigLegendPoint>(ConfigConst.str_json_file_legend_point, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The legend skill file name comes from ConfigConst.
    /// </summary>
    public ConfigLegendSkill DB_LegendSkill
    {
        get { return GetTable<ConfigLegendSkill>(ConfigConst.str_json_file_legend_skill, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// DB_LegendSlots returns ConfigLegendSlot, built from the legend slots file constant.
    /// </summary>
    public ConfigLegendSlot DB_LegendSlots
    {
        get { return GetTable<ConfigLegendSlot>(ConfigConst.str_json_file_legend_slots, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The parliament tables all use literal file names, and each is built with one BuildDB call.
    /// </summary>
    public ConfigParliament DB_Parliament
    {
        get { return GetTable<ConfigParliament>("parliament.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The parliament hero table uses parliament_hero.json.
    /// </summary>
    public ConfigParliamentHero DB_ParliamentHero
    {
        get { return GetTable<ConfigParliamentHero>("parliament_hero.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The hero card table uses parliament_hero_card.json.
    /// </summary>
    public ConfigParliamentHeroCard DB_ParliamentHeroCard
    {
        get { return GetTable<ConfigParliamentHeroCard>("parliament_hero_card.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The hero level table uses parliament_hero_level.json.
    /// </summary>
    public ConfigParliamentHeroLevel DB_ParliamentHeroLevel
    {
        get { return GetTable<ConfigParliamentHeroLevel>("parliament_hero_level.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The hero quality table uses parliament_hero_quality.json.
    /// </summary>
    public ConfigParliamentHeroQuality DB_ParliamentHeroQuality
    {
        get { return GetTable<ConfigParliamentHeroQuality>("parliament_hero_quality.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The hero star table uses parliament_hero_star.json.
    /// </summary>
    public ConfigParliamentHeroStar DB_ParliamentHeroStar
    {
        get { return GetTable<ConfigParliamentHeroStar>("parliament_hero_star.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The summon group table uses parliament_hero_summon_group.json.
    /// </summary>
    public ConfigParliamentHeroSummonGroup DB_ParliamentHeroSummonGroup
    {
        get { return GetTable<ConfigParliamentHeroSummonGroup>("parliament_hero_summon_group.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The suit group table uses parliament_suit_group.json.
    /// </summary>
    public ConfigParliamentSuitGroup DB_ParliamentSuitGroup
    {
        get { return GetTable<ConfigParliamentSuitGroup>("parliament_suit_group.json", (table, res) => table.BuildDB(res)); }
    }
}
