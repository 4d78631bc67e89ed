
/// <summary>
/// ConfigManager: the game's base tables (properties, lookup, buildings, items, quests, shops, kingdom). Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    /// <summary>
    /// The artifact table loads the file named by str_json_file_wonder_artifact.
    /// </summary>
    public ConfigArtifact DB_Artifact
    {
        get { return GetTable<ConfigArtifact>(ConfigConst.str_json_file_wonder_artifact, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The artifact shop uses a literal file name, so renaming the file means editing this string.
    /// </summary>
    public ConfigArtifactShop DB_ArtifactShop
    {
        get { return GetTable<ConfigArtifactShop>("artifact_shop.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The audio file name comes from ConfigConst.
    /// </summary>
    public ConfigAudio DB_Audio
    {
        get { return GetTable<ConfigAudio>(ConfigConst.str_json_file_audio, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The battle wounded table uses a literal file name.
    /// </summary>
    public ConfigBattleWounded DB_BattleWounded
    {
        get { return GetTable<ConfigBattleWounded>("battle_wounded.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The benefit calc file name comes from ConfigConst.
    /// </summary>
    public ConfigBenefitCalc DB_BenefitCalc
    {
        get { return GetTable<ConfigBenefitCalc>(ConfigConst.str_json_file_benefit_calc, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The property is named DB_Boosts, but it returns a ConfigBoost built from the boosts file
    /// constant.
    /// </summary>
    public ConfigBoost DB_Boosts
    {
        get { return GetTable<ConfigBoost>(ConfigConst.str_json_file_boosts, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The building table loads the str_json_file_Building file. _DB_Building below passes the same
    /// type and file.
    /// </summary>
    public ConfigBuilding DB_Building
    {
        get { return GetTable<ConfigBuilding>(ConfigConst.str_json_file_Building, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The building glory table uses a literal file name.
    /// </summary>
    public ConfigBuildingGloryMain DB_BuildingGloryMain
    {
        get { return GetTable<ConfigBuildingGloryMain>("building_glory_main.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The idle and idle common tables load separate literal files and are built independently.
    /// </summary>
    public ConfigBuildingIdle DB_BuildingIdle
    {
        get { return GetTable<ConfigBuildingIdle>("building_idle.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigBuildingIdleCommon DB_BuildingIdleCommon
    {
        get { return GetTable<ConfigBuildingIdleCommon>("building_idle_common.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The property name adds a Config prefix that the returned type ConfigRuralBuildingLimit also
    /// carries. Its file comes from ConfigConst.
    /// </summary>
    public ConfigRuralBuildingLimit DB_ConfigRuralBuildingLimit
    {
        get { return GetTable<ConfigRuralBuildingLimit>(ConfigConst.str_json_file_rural_building_limit, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The drop table's file name comes from ConfigConst.
    /// </summary>
    public ConfigDropMain DB_DropMain
    {
        get { return GetTable<ConfigDropMain>(ConfigConst.str_json_file_drop_main, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The exchange hall main table and its three sort tables each load their own literal file.
    /// </summary>
    public ConfigExchangeHall DB_ExchangeHall
    {
        get { return GetTable<ConfigExchangeHall>("exchange_hall.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Sort table 1 has its own type and file, separate from sort tables 2 and 3.
    /// </summary>
    public ConfigExchangeHallSort1 DB_ExchangeHallSort1
    {
        get { return GetTable<ConfigExchangeHallSort1>("exchange_hall_sort1.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Sort table 2 uses exchange_hall_sort2.json.
    /// </summary>
    public ConfigExchangeHallSort2 DB_ExchangeHallSort2
    {
        get { return GetTable<ConfigExchangeHallSort2>("exchange_hall_sort2.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Sort table 3 uses exchange_hall_sort3.json.
    /// </summary>
    public ConfigExchangeHallSort3 DB_ExchangeHallSort3
    {
        get { return GetTable<ConfigExchangeHallSort3>("exchange_hall_sort3.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The game config table loads str_json_file_GameConfig. _DB_GameConfig below passes the same
    /// type and file.
    /// </summary>
    public ConfigGameConfig DB_GameConfig
    {
        get { return GetTable<ConfigGameConfig>(ConfigConst.str_json_file_GameConfig, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The GVE boss table uses a literal file name.
    /// </summary>
    public ConfigGveBoss DB_GveBoss
    {
        get { return GetTable<ConfigGveBoss>("gve_boss.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The hero equipment file name comes from ConfigConst.
    /// </summary>
    public ConfigHero_Equipment DB_Hero_Equipment
    {
        get { return GetTable<ConfigHero_Equipment>(ConfigConst.str_json_file_Hero_Equipment, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Returns ConfigHeroPoint, built from the file named by str_json_file_Hero_Points.
    /// </summary>
    public ConfigHeroPoint DB_Hero_Point
    {
        get { return GetTable<ConfigHeroPoint>(ConfigConst.str_json_file_Hero_Points, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Returns ConfigIAP_Gold, built from a literal file name.
    /// </summary>
    public ConfigIAP_Gold DB_IAPGold
    {
        get { return GetTable<ConfigIAP_Gold>("iap_gold.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The IAP month card table is separate from the month card table further down, and each has
    /// its own file.
    /// </summary>
    public ConfigIAPMonthCard DB_IAPMonthCard
    {
        get { return GetTable<ConfigIAPMonthCard>("iap_month_card.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// DB_IAPPrice returns ConfigIAP_FakePrice, built from iap_price_default.json.
    /// </summary>
    public ConfigIAP_FakePrice DB_IAPPrice
    {
        get { return GetTable<ConfigIAP_FakePrice>("iap_price_default.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The item compose table uses a literal file name.
    /// </summary>
    public ConfigItemCompose DB_ItemCompose
    {
        get { return GetTable<ConfigItemCompose>("item_compose.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// DB_Items returns ConfigItem, built from the items file constant.
    /// </summary>
    public ConfigItem DB_Items
    {
        get { return GetTable<ConfigItem>(ConfigConst.str_json_file_Items, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The king skill table uses a literal file name.
    /// </summary>
    public ConfigKingSkill DB_KingSkill
    {
        get { return GetTable<ConfigKingSkill>("king_skill.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The kingdom boss table uses a literal file name, unlike the other kingdom tables below.
    /// </summary>
    public ConfigKingdomBoss DB_KingdomBoss
    {
        get { return GetTable<ConfigKingdomBoss>("kingdom_boss.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The kingdom buff file name comes from ConfigConst.
    /// </summary>
    public ConfigKingdomBuff DB_KingdomBuff
    {
        get { return GetTable<ConfigKingdomBuff>(ConfigConst.str_json_file_kingdom_buff, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The kingdom config file name comes from ConfigConst.
    /// </summary>
    public ConfigKingdomConfig DB_KingdomConfig
    {
        get { return GetTable<ConfigKingdomConfig>(ConfigConst.str_json_file_KingdomConfig, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The kingdom definitions file name comes from ConfigConst.
    /// </summary>
    public ConfigKingdomDefinitions DB_KingdomDefinitions
    {
        get { return GetTable<ConfigKingdomDefinitions>(ConfigConst.str_json_file_KingdomDefinitions, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The lookup table's file name comes from ConfigConst.
    /// </summary>
    public ConfigLookup DB_Lookup
    {
        get { return GetTable<ConfigLookup>(ConfigConst.str_json_file_Lookup, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The magic selter table uses a literal file name.
    /// </summary>
    public ConfigMagicSelter DB_MagicSelter
    {
        get { return GetTable<ConfigMagicSelter>("magic_selter.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The magic store and its refresh price table load separate files.
    /// </summary>
    public ConfigMagicStore DB_MagicStore
    {
        get { return GetTable<ConfigMagicStore>("magic_store.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The refresh price table is built on its own and does not read the store table.
    /// </summary>
    public ConfigMagicStoreRefreshPrice DB_MagicStoreRefreshPrice
    {
        get { return GetTable<ConfigMagicStoreRefreshPrice>("magic_store_refresh_price.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The mini wonder file name comes from ConfigConst.
    /// </summary>
    public ConfigMiniWonder DB_MiniWonder
    {
        get { return GetTable<ConfigMiniWonder>(ConfigConst.str_json_file_mini_wonder, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The month card table uses month_card.json, not the IAP month card file.
    /// </summary>
    public ConfigMonthCard DB_MonthCard
    {
        get { return GetTable<ConfigMonthCard>("month_card.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The NPC table uses a literal file name. The NPC store below uses a ConfigConst name.
    /// </summary>
    public ConfigNPC DB_NPC
    {
        get { return GetTable<ConfigNPC>("npc.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// DB_Notifications returns ConfigNotification, built from the notification file constant.
    /// </summary>
    public ConfigNotification DB_Notifications
    {
        get { return GetTable<ConfigNotification>(ConfigConst.str_json_file_notification, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The NPC store file name comes from ConfigConst.
    /// </summary>
    public ConfigNpcStore DB_NpcStore
    {
        get { return GetTable<ConfigNpcStore>(ConfigConst.str_json_file_npc_store, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The player profile table uses a literal file name.
    /// </summary>
    public ConfigPlayerProfile DB_PlayerProfile
    {
        get { return GetTable<ConfigPlayerProfile>("player_profile.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The player talent file name comes from ConfigConst. The talent tree table is separate.
    /// </summary>
    public ConfigPlayerTalent DB_PlayerTalent
    {
        get { return GetTable<ConfigPlayerTalent>(ConfigConst.str_json_file_player_talent, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The properties file name comes from ConfigConst.
    /// </summary>
    public ConfigProperties DB_Properties
    {
        get { return GetTable<ConfigProperties>(ConfigConst.str_json_file_Properties, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The quest table's file name comes from ConfigConst. The group and HUD link tables use
    /// literals.
    /// </summary>
    public ConfigQuest DB_Quest
    {
        get { return GetTable<ConfigQuest>(ConfigConst.str_json_file_Quest, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The quest group table uses a literal file name.
    /// </summary>
    public ConfigQuestGroup DB_QuestGroup
    {
        get { return GetTable<ConfigQuestGroup>("quest_group.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// DB_QuestLinkHud returns ConfigQuestLinkHUD, built from quest_link_hud.json.
    /// </summary>
    public ConfigQuestLinkHUD DB_QuestLinkHud
    {
        get { return GetTable<ConfigQuestLinkHUD>("quest_link_hud.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The rally slot table loads the file named by str_json_file_rally_slots.
    /// </summary>
    public ConfigRallySlot DB_RallySlot
    {
        get { return GetTable<ConfigRallySlot>(ConfigConst.str_json_file_rally_slots, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The rural block file name comes from ConfigConst.
    /// </summary>
    public ConfigRuralBlock DB_RuralBlock
    {
        get { return GetTable<ConfigRuralBlock>(ConfigConst.str_json_file_rural_block, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The shop table loads the file named by str_json_file_New_Shop.
    /// </summary>
    public ConfigShop DB_Shop
    {
        get { return GetTable<ConfigShop>(ConfigConst.str_json_file_New_Shop, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The simulator forbidden table uses a literal file name.
    /// </summary>
    public ConfigSimulatorForbidden DB_SimulatorForbidden
    {
        get { return GetTable<ConfigSimulatorForbidden>("simulator_forbidden.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The talent tree file name comes from ConfigConst.
    /// </summary>
    public ConfigTalentTree DB_TalentTree
    {
        get { return GetTable<ConfigTalentTree>(ConfigConst.str_json_file_talent_tree, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The tech levels and techs tables load separate ConfigConst files and are built
    /// independently.
    /// </summary>
    public ConfigTechLevels DB_TechLevels
    {
        get { return GetTable<ConfigTechLevels>(ConfigConst.str_json_file_TechLevels, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The techs table uses str_json_file_Techs.
    /// </summary>
    public ConfigTechs DB_Techs
    {
        get { return GetTable<ConfigTechs>(ConfigConst.str_json_file_Techs, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The temple skill table uses a literal file name.
    /// </summary>
    public ConfigTempleSkill DB_TempleSkill
    {
        get { return GetTable<ConfigTempleSkill>("temple_skill.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The tile statistics file name comes from ConfigConst.
    /// </summary>
    public ConfigTile_Statistics DB_Tile_Statistics
    {
        get { return GetTable<ConfigTile_Statistics>(ConfigConst.str_json_file_Tile_Statistics, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The toast file name comes from ConfigConst.
    /// </summary>
    public ConfigToast DB_Toast
    {
        get { return GetTable<ConfigToast>(ConfigConst.str_json_file_Toast, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The treasure map table uses a literal file name.
    /// </summary>
    public ConfigTreasureMap DB_TreasureMap
    {
        get { return GetTable<ConfigTreasureMap>("treasure_map.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The treasury file name comes from ConfigConst.
    /// </summary>
    public ConfigTreasury DB_Treasury
    {
        get { return GetTable<ConfigTreasury>(ConfigConst.str_json_file_treasury, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The privilege table uses a literal file name. The VIP level table below uses a ConfigConst
    /// name.
    /// </summary>
    public ConfigPrivilege DB_Privilege
    {
        get { return GetTable<ConfigPrivilege>("privilege.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The VIP level file name comes from ConfigConst.
    /// </summary>
    public ConfigVIP_Level DB_VIP_Level
    {
        get { return GetTable<ConfigVIP_Level>(ConfigConst.str_json_file_VIP_level, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The verification reward table uses a literal file name.
    /// </summary>
    public ConfigVerificationReward DB_VerificationReward
    {
        get { return GetTable<ConfigVerificationReward>("verification_reward.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The wonder package table uses a literal file name.
    /// </summary>
    public ConfigWonderPackage DB_WonderPackage
    {
        get { return GetTable<ConfigWonderPackage>("wonder_package.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The wonder title file name comes from ConfigConst.
    /// </summary>
    public ConfigWonderTitle DB_WonderTitle
    {
        get { return GetTable<ConfigWonderTitle>(ConfigConst.str_json_file_wonder_title, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The world boss table uses a literal file name.
    /// </summary>
    public ConfigWorldBoss DB_WorldBoss
    {
        get { return GetTable<ConfigWorldBoss>("world_boss.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// DB_WorldEncount returns ConfigWorldEncounter, built from the world encounter file constant.
    /// </summary>
    public ConfigWorldEncounter DB_WorldEncount
    {
        get { return GetTable<ConfigWorldEncounter>(ConfigConst.str_json_file_World_Encounter, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// The world flag table uses a literal file name.
    /// </summary>
    public ConfigWorldFlag DB_WorldFlag
    {
        get { return GetTable<ConfigWorldFlag>("world_flag.json", (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Passes the same type, file and callback as DB_Building. Any change to how that table is
    /// loaded has to be made in both getters.
    /// </summary>
    public ConfigBuilding _DB_Building
    {
        get { return GetTable<ConfigBuilding>(ConfigConst.str_json_file_Building, (table, res) => table.BuildDB(res)); }
    }

    /// <summary>
    /// Passes the same type, file and callback as DB_GameConfig. Any change to that table's loading
    /// must be kept in step in both getters.
    /// </summary>
    public ConfigGameConfig _DB_GameConfig
    {
        get { return GetTable<ConfigGameConfig>(ConfigConst.str_json_file_GameConfig, (table, res) => table.BuildDB(res)); }
    }
}
