/*
 * Holds the config table file names as string constants in two parallel groups: bare base names
 * first, then the same names with the .json extension written out. Every base name in the first
 * group has a counterpart in the second that equals base plus str_json_tail, but nothing here
 * derives one from the other, so renaming a table means editing both constants by hand. Constant
 * names often differ from the file they point to, and the two groups use different spellings and
 * orders for the same table, so go by the value, not the name, to tell which file is meant.
 */
using UnityEngine;



public class ConfigConst
{ 
    /// <summary>
    /// Appended to a base name to get its file name; for example str_config_file_Building
    /// "buildings" + ".json" gives "buildings.json", the value of str_json_file_Building.
    /// </summary>
    public const string str_json_tail = ".json";

    /// <summary>
    /// Base names, without extension; each must match its table's file name character for character
    /// so that base plus tail gives the right file.
    /// </summary>
    public const string str_config_file_Alliance_Gift = "alliance_gifts";
    public const string str_config_file_Alliance_Level = "alliance_levels";
    /// <summary>
    /// The name says Properties but the value is "benefits", the same file as
    /// str_json_file_Properties; search usages by constant, not by file name.
    /// </summary>
    public const string str_config_file_Properties = "benefits";
    public const string str_config_file_Buffs = "buff";
    public const string str_config_file_Building = "buildings";
    /// <summary>
    /// Points at "damage_effectiveness", not at a file named after combat effectiveness.
    /// </summary>
    public const string str_config_file_Combat_Effectiveness = "damage_effectiveness";
    public const string str_config_file_Enhance_Curve = "enhance_curves";
    /// <summary>
    /// Its counterpart in the second group is str_json_file_EquipmentSets, so a search for
    /// equipment_set in constant names misses the pair.
    /// </summary>
    public const string str_config_file_equipment_set = "equipment_set";
    public const string str_config_file_GameConfig = "game_configs";
    public const string str_config_file_Gift_Level = "gift_levels";
    public const string str_config_file_Gift_Type = "gift_types";
    public const string str_config_file_Hero_Equipment = "hero_equips";
    public const string str_config_file_Hero_Points = "hero_point";
    /// <summary>
    /// "skill" is also the value of str_config_file_talent_tree, so both constants name one and the
    /// same file.
    /// </summary>
    public const string str_config_file_Skills = "skill";
    /// <summary>
    /// "hero_skill" is shared with str_config_file_player_talent; changing one of the two values
    /// alone would make them name different files.
    /// </summary>
    public const string str_config_file_SkillLevels = "hero_skill";
    /// <summary>
    /// "iap_shop" is its own file, separate from both shop_item and shop.
    /// </summary>
    public const string str_config_file_IAP = "iap_shop";
    public const string str_config_file_KingdomConfig = "kingdom_configs";
    public const string str_config_file_KingdomDefinitions = "kingdom_definition";
    public const string str_config_file_Preset = "presets";
    /// <summary>
    /// The second group lists these four pve names in a different order (zones before encounters),
    /// so pair them by name, not by position.
    /// </summary>
    public const string str_config_file_regions = "pve_regions";
    public const string str_config_file_chapters = "pve_chapters";
    public const string str_config_file_encounters = "pve_encounter";
    public const string str_config_file_zones = "pve_zone";
    public const string str_config_file_Quest = "quests";
    /// <summary>
    /// Lower-case goto here; its counterpart in the second group is spelled str_json_file_Goto.
    /// </summary>
    public const string str_config_file_goto = "goto";
    public const string str_config_file_Techs = "tech";
    /// <summary>
    /// The value is "researches", not a tech name, and it pairs with str_json_file_TechLevels.
    /// </summary>
    public const string str_config_file_TechLevels = "researches";
    public const string str_config_file_Secret_Gift = "secret_gifts";
    /// <summary>
    /// "shop_item" and the "shop" of str_config_file_New_Shop are separate files, so the two shop
    /// constants are not interchangeable.
    /// </summary>
    public const string str_config_file_Shop = "shop_item";
    public const string str_config_file_Title_Buffs = "title_buff";
    public const string str_config_file_Toast = "toast";
    public const string str_config_file_Unit_Statistics = "unit_stats";
    public const string str_config_file_Tile_Statistics = "tile_stats";
    public const string str_config_file_Lookup = "lookup";
    public const string str_config_file_VIP_level = "vip_level";
    public const string str_config_file_stats = "stats";
    public const string str_config_file_essence_chest = "essence_chest";
    public const string str_config_file_world_encounter = "world_encounter";
    public const string str_config_file_mini_wonder = "mini_wonder";
    public const string str_config_file_benefit_calc = "benefit_calc";
    public const string str_config_file_audio = "audio_setup";
    /// <summary>
    /// Base name "itemlist"; its counterpart in the second group is str_json_file_Items, with an s.
    /// </summary>
    public const string str_config_file_Item = "itemlist";
    /// <summary>
    /// These two alliance research names pair with str_json_file_allianceTechs and
    /// str_json_file_allianceTechTiers, whose names add an s.
    /// </summary>
    public const string str_config_file_allianceTech = "alliance_research_main";
    public const string str_config_file_allianceTechTier = "alliance_research_tier";
    /// <summary>
    /// Their counterparts are str_json_file_AllianceQuests and str_json_file_AllianceShop, with
    /// different capitals and no underscore.
    /// </summary>
    public const string str_config_file_alliance_quests = "alliance_quest";
    public const string str_config_file_alliance_shop = "alliance_shop";
    public const string str_config_file_New_Shop = "shop";
    public const string str_config_file_boosts = "boosts";
    public const string str_config_file_rally_slots = "rally_slots";
    public const string str_config_file_images = "images_info";
    public const string str_config_file_legend = "legend";
    public const string str_config_file_legend_point = "legend_point";
    public const string str_config_file_legend_skill = "legend_skill";
    public const string str_config_file_legend_tower = "legend_tower";
    /// <summary>
    /// The only value in this group with capitals; a case-sensitive lookup needs "ConfigAddress"
    /// exactly as written.
    /// </summary>
    public const string str_config_file_config_address = "ConfigAddress";
    /// <summary>
    /// Same values as str_config_file_Skills and str_config_file_SkillLevels: talent tree and
    /// player talent read the same two files as skills and skill levels.
    /// </summary>
    public const string str_config_file_talent_tree = "skill";
    public const string str_config_file_player_talent = "hero_skill";
    public const string str_config_file_hero_skill_active = "hero_skill_active";
    public const string str_config_file_legend_slots = "legend_slots";
    public const string str_config_file_effect = "skill_display_effect";
    public const string str_config_file_npc_store = "npc_store";
    /// <summary>
    /// The value reads rural_unblock while the constant name says rural_block.
    /// </summary>
    public const string str_config_file_rural_block = "rural_unblock";
    public const string str_config_file_npc_store_refresh_price = "npc_store_refresh_price";
    /// <summary>
    /// The value is "rural_building_num", with no limit in it.
    /// </summary>
    public const string str_config_file_rural_building_limit = "rural_building_num";
    /// <summary>
    /// Points at "daily_reward_type"; its counterpart in the second group is
    /// str_json_file_daily_activies, so the two constant names differ.
    /// </summary>
    public const string str_config_file_aily_activies = "daily_reward_type";
    public const string str_config_file_daily_activies_reward = "daily_reward";
    /// <summary>
    /// Reward factors come from "stronghold_level_ratio", a file whose name shares nothing with the
    /// constant's.
    /// </summary>
    public const string str_config_file_daily_activies_reward_factor = "stronghold_level_ratio";
    /// <summary>
    /// The value is "festival_main", not a name with activies in it.
    /// </summary>
    public const string str_config_file_festival_activies = "festival_main";
    public const string str_config_file_dragon_knight_talent = "dragon_knight_talent";
    public const string str_config_file_dragon_knight_talent_tree = "dragon_knight_talent_tree";
    public const string str_config_file_dragon_knight_talent_active = "dragon_knight_talent_active";
    public const string str_config_file_dragon_knight_level = "dragon_knight_level";     
    public const string str_config_file_dragon_knight_skill = "dragon_knight_skill";
    public const string str_config_file_dragon_knight_skill_stage = "dragon_knight_skill_stage";
    public const string str_config_file_dungeon_ranking_reward = "dungeon_ranking_reward";
    public const string str_config_file_sign_in = "sign_in";
    /// <summary>
    /// Drop data is split into a group table and a main table, each a separate file with its own
    /// pair of constants.
    /// </summary>
    public const string str_config_file_drop_group  = "drop_group";
    public const string str_config_file_drop_main = "drop_main";
    /// <summary>
    /// Wish well and its times table are two files, paired the same way in the second group.
    /// </summary>
    public const string str_config_file_wish_well = "wish_well";
    public const string str_config_file_wish_well_times = "wish_well_times";
    /// <summary>
    /// Five activity tables share the activity_ prefix; str_config_file_activity_main_score swaps
    /// the word order to "activity_score_main".
    /// </summary>
    public const string str_config_file_activity_main = "activity_main";
    public const string str_config_file_activity_step = "activity_step";
    public const string str_config_file_activity_score_req = "activity_score_req";
    public const string str_config_file_activity_rank_reward = "activity_rank_reward";
    public const string str_config_file_activity_main_score = "activity_score_main";
    /// <summary>
    /// All four fallen knight values carry an "event_" prefix that the constant names lack.
    /// </summary>
    public const string str_config_file_fallen_knight_score_req = "event_fallen_knight_score_req";
    public const string str_config_file_fallen_knight_main = "event_fallen_knight_main";
    public const string str_config_file_fallen_knight_difficult = "event_fallen_knight_difficult";
    public const string str_config_file_fallen_knight_rank_reward = "event_fallen_knight_rank_reward";
    /// <summary>
    /// From here to the end of the group, constant names drop the file_ part (str_config_help, not
    /// str_config_file_help), while their counterparts keep str_json_file_.
    /// </summary>
    public const string str_config_help = "help_inside";
    public const string str_config_notification = "notification";
    /// <summary>
    /// Singular name, plural value "alliance_buildings"; the counterpart is
    /// str_json_file_alliance_buildings.
    /// </summary>
    public const string str_config_alliance_building = "alliance_buildings";
    /// <summary>
    /// Boss data and its rank rewards are separate files.
    /// </summary>
    public const string str_config_alliance_boss = "alliance_boss";
    public const string str_config_alliance_boss_rank_reward = "alliance_boss_rank_reward";
    public const string str_config_casino_roulette = "casino_roulette";
    public const string str_config_casino_chest = "casino_chest";
    /// <summary>
    /// The value is just "jackpot", without the casino_ prefix of its neighbours.
    /// </summary>
    public const string str_config_casino_jackpot = "jackpot";
    public const string str_config_treasury = "treasury";
    public const string str_config_kingdom_buff = "kingdom_buff";
    /// <summary>
    /// Wonder title reads "wonder_position", and wonder artifact reads "artifact", with no wonder_
    /// prefix.
    /// </summary>
    public const string str_config_wonder_title = "wonder_position";
    public const string str_config_wonder_artifact = "artifact";
    /// <summary>
    /// The values spell "super_log_in", with one more underscore than the constant names.
    /// </summary>
    public const string str_config_super_login_main = "super_log_in_main";
    public const string str_config_super_login_group = "super_log_in_group";
    public const string str_config_diy_lottery_main = "diy_lottery_main";
    public const string str_config_diy_lottery_group = "diy_lottery_group";

    /// <summary>
    /// Full file names, with the extension written inline rather than built from str_json_tail;
    /// each must be kept equal to its base name plus ".json" by hand.
    /// </summary>
    public const string str_json_file_Gift_Type = "gift_types.json";
    public const string str_json_file_Properties = "benefits.json"; 
    public const string str_json_file_Hero_Equipment = "hero_equips.json";
    public const string str_json_file_KingdomDefinitions = "kingdom_definition.json";
    public const string str_json_file_Shop = "shop_item.json"; 
    public const string str_json_file_IAP = "iap_shop.json";
    public const string str_json_file_Enhance_Curve = "enhance_curves.json";
    public const string str_json_file_Title_Buffs = "title_buff.json"; 
    public const string str_json_file_Building = "buildings.json";
    public const string str_json_file_Combat_Effectiveness = "damage_effectiveness.json";
    public const string str_json_file_Hero_Points = "hero_point.json"; 
    public const string str_json_file_GameConfig = "game_configs.json";

    /// <summary>
    /// From here on the order still does not follow the first group, so match entries by name.
    /// </summary>
    public const string str_json_file_Alliance_Gift = "alliance_gifts.json";
    public const string str_json_file_Unit_Statistics = "unit_stats.json";
    public const string str_json_file_Gift_Level = "gift_levels.json";
    public const string str_json_file_Secret_Gift = "secret_gifts.json";
    public const string str_json_file_KingdomConfig = "kingdom_configs.json";
    public const string str_json_file_Preset = "presets.json";
    public const string str_json_file_Techs = "tech.json";
    public const string str_json_file_TechLevels = "researches.json";
    public const string str_json_file_Buffs = "buff.json";
    public const string str_json_file_Skills = "skill.json";
    public const string str_json_file_SkillLevels = "hero_skill.json";
    public const string str_json_file_regions = "pve_regions.json";
    public const string str_json_file_chapters = "pve_chapters.json";
    public const string str_json_file_zones = "pve_zone.json";
    public const string str_json_file_encounters = "pve_encounter.json";
    public const string str_json_file_Quest = "quests.json";
    /// <summary>
    /// Capital G here against str_config_file_goto; the value stays lower-case "goto.json".
    /// </summary>
    public const string str_json_file_Goto = "goto.json";
    public const string str_json_file_Tile_Statistics = "tile_stats.json";
    public const string str_json_file_Alliance_Level = "alliance_levels.json";
    /// <summary>
    /// Pairs with str_config_file_equipment_set and keeps its lower-case value.
    /// </summary>
    public const string str_json_file_EquipmentSets = "equipment_set.json";
    public const string str_json_file_Lookup = "lookup.json";
    public const string str_json_file_VIP_level = "vip_level.json";
    public const string str_json_file_stats = "stats.json";
    public const string str_json_file_essence_chest = "essence_chest.json";
    public const string str_json_file_Toast = "toast.json";
    public const string str_json_file_World_Encounter = "world_encounter.json";
    public const string str_json_file_mini_wonder = "mini_wonder.json";
    public const string str_json_file_benefit_calc = "benefit_calc.json";
    public const string str_json_file_audio = "audio_setup.json";
    /// <summary>
    /// Pairs with str_config_file_Item, whose name has no s.
    /// </summary>
    public const string str_json_file_Items = "itemlist.json";
    public const string str_json_file_allianceTechs = "alliance_research_main.json";
    public const string str_json_file_allianceTechTiers = "alliance_research_tier.json";
    public const string str_json_file_AllianceQuests = "alliance_quest.json";
    public const string str_json_file_AllianceShop = "alliance_shop.json";
    public const string str_json_file_New_Shop = "shop.json";
    public const string str_json_file_boosts = "boosts.json";
    public const string str_json_file_rally_slots = "rally_slots.json";
    public const string str_json_file_images = "images_info.json";
    public const string str_json_file_legend = "legend.json";
    public const string str_json_file_legend_point = "legend_point.json";
    public const string str_json_file_legend_skill = "legend_skill.json";
    public const string str_json_file_legend_tower = "legend_tower.json";
    /// <summary>
    /// The capitals in the value must match the file exactly, as with
    /// str_config_file_config_address.
    /// </summary>
    public const string str_json_file_config_address = "ConfigAddress.json";
    /// <summary>
    /// Same values as str_json_file_Skills and str_json_file_SkillLevels, mirroring the duplicates
    /// among the base names.
    /// </summary>
    public const string str_json_file_talent_tree = "skill.json";
    public const string str_json_file_player_talent = "hero_skill.json";
    public const string str_json_file_hero_skill_active = "hero_skill_active.json";
    public const string str_json_file_legend_slots = "legend_slots.json";
    public const string str_json_file_effect = "skill_display_effect.json";
    public const string str_json_file_npc_store = "npc_store.json";
    public const string str_json_file_rural_block = "rural_unblock.json";
    public const string str_json_file_npc_store_refresh_price = "npc_store_refresh_price.json";
    public const string str_json_file_rural_building_limit = "rural_building_num.json";
    /// <summary>
    /// Counterpart of str_config_file_aily_activies; the value is "daily_reward_type.json".
    /// </summary>
    public const string str_json_file_daily_activies = "daily_reward_type.json";
    public const string str_json_file_daily_activies_reward = "daily_reward.json";
    public const string str_json_file_daily_activies_reward_factor = "stronghold_level_ratio.json";
    public const string str_json_file_festival_activies = "festival_main.json";
    public const string str_json_file_dragon_knight_talent = "dragon_knight_talent.json";
    public const string str_json_file_dragon_knight_talent_tree = "dragon_knight_talent_tree.json";
    public const string str_json_file_dragon_knight_talent_active = "dragon_knight_talent_active.json";
    public const string str_json_file_dragon_knight_level = "dragon_knight_level.json";
    public const string str_json_file_dragon_knight_skill = "dragon_knight_skill.json";
    public const string str_json_file_dragon_knight_skill_stage = "dragon_knight_skill_stage.json";
    public const string str_json_file_dungeon_ranking_reward = "dungeon_ranking_reward.json";
    public const string str_json_file_sign_in = "sign_in.json";
    public const string str_json_file_drop_group = "drop_group.json";
    public const string str_json_file_drop_main = "drop_main.json";
    public const string str_json_file_wish_well = "wish_well.json";
    public const string str_json_file_wish_well_times = "wish_well_times.json";
    public const string str_json_file_activity_main = "activity_main.json";
    public const string str_json_file_activity_step = "activity_step.json";
    public const string str_json_file_activity_score_req = "activity_score_req.json";
    public const string str_json_file_activity_rank_reward = "activity_rank_reward.json";
    public const string str_json_file_activity_main_score = "activity_score_main.json";
    public const string str_json_file_fallen_knight_score_req = "event_fallen_knight_score_req.json";
    public const string str_json_file_fallen_knight_main = "event_fallen_knight_main.json";
    public const string str_json_file_fallen_knight_difficult = "event_fallen_knight_difficult.json";
    public const string str_json_file_fallen_knight_rank_reward = "event_fallen_knight_rank_reward.json";
    /// <summary>
    /// Counterparts of the str_config_ names without file_ start here, and all of them keep the
    /// str_json_file_ prefix.
    /// </summary>
    public const string str_json_file_help = "help_inside.json";
    public const string str_json_file_alliance_buildings = "alliance_buildings.json";
    public const string str_json_file_alliance_boss = "alliance_boss.json";
    public const string str_json_file_alliance_boss_rank_reward = "alliance_boss_rank_reward.json";
    /// <summary>
    /// Notification comes after the alliance boss names here but before the alliance names in the
    /// base group.
    /// </summary>
    public const string str_json_file_notification = "notification.json";
    public const string str_json_file_casino_roulette = "casino_roulette.json";
    public const string str_json_file_casino_chest = "casino_chest.json";
    public const string str_json_file_casino_jackpot = "jackpot.json";
    public const string str_json_file_treasury = "treasury.json";
    public const string str_json_file_kingdom_buff = "kingdom_buff.json";
    public const string str_json_file_wonder_title = "wonder_position.json";
    public const string str_json_file_wonder_artifact = "artifact.json";
    public const string str_json_file_super_login_main = "super_log_in_main.json";
    public const string str_json_file_super_login_group = "super_log_in_group.json";
    public const string str_json_file_diy_lottery_main = "diy_lottery_main.json";
    /// <summary>
    /// Last pair; a new table needs a base name in the first group and a matching full name here.
    /// </summary>
    public const string str_json_file_diy_lottery_group = "diy_lottery_group.json";




       
}
