/*
 * Builds and holds a shared table that maps string keys to CityCircleBtnPara records for circle
 * buttons, each built from the Gui_2 atlas, an icon sprite name, a label key, an optional click
 * handler, an enabled flag and an optional message. Instance lazily creates one shared object. Its
 * table stays empty until Create runs, which clears it and refills it through Init. Callers then
 * look entries up by key through CircleBtnPair. Most handlers are EventDelegate objects bound by
 * method name to the PVPSystem controller or map as they exist when Create runs, and two are
 * inline delegates that open dialogs.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class KingdomCircleBtnCollection
{
    /// <summary>
    /// The single shared object handed out by Instance. Nothing here ever resets it to null, so
    /// after the first read every caller gets the same table.
    /// </summary>
    private static KingdomCircleBtnCollection _instance;

    /// <summary>
    /// The field is readonly, so the dictionary object itself never changes; Create only empties
    /// and refills it. Keys use the default string comparer, so lookups are case-sensitive and must
    /// match spellings such as "joinKingdom" or "enter_city" exactly.
    /// </summary>
    private readonly Dictionary<string, CityCircleBtnPara> circleBtnPair = new Dictionary<string, CityCircleBtnPara>();

    /// <summary>
    /// Because the constructor is public, other instances can exist besides the one from Instance,
    /// each with its own table that stays empty until its own Create call.
    /// </summary>
    public KingdomCircleBtnCollection() {}

    public static KingdomCircleBtnCollection Instance
    {
        get
        {
            KingdomCircleBtnCollection result;
            // On the first read the field is null, so a new object is stored and returned; every
            // later read skips this block and returns the stored object.
            if ((result = _instance) == null)
            {
                result = _instance = new KingdomCircleBtnCollection();
                if (_instance == null)
                {
                    throw new ArgumentException("lost of CircleBtnCollection");
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy, so any entry a caller adds or removes is
    /// seen by all other readers until the next Create wipes it.
    /// </summary>
    public Dictionary<string, CityCircleBtnPara> CircleBtnPair
    {
        get
        {
            return circleBtnPair;
        }
    }

    /// <summary>
    /// Adds every entry with Dictionary.Add, which throws ArgumentException on a key that is
    /// already present, so a second call without clearing would fail on "dig".
    /// PVPSystem.Instance.Controller and Map are read here, once per entry, so each handler keeps
    /// the object that was current when this ran.
    /// </summary>
    private void Init()
    {
        // "dig", "occupyTile" and "gatherresource" share the same icon and label and differ only
        // in handler, so callers must pick the action by key rather than by appearance.
        circleBtnPair.Add("dig", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_occupy", "kingdom_tile_occupy", new EventDelegate(PVPSystem.Instance.Controller, "DigCurTile"), true, null, null, null, false));
        // Enabled but with a null handler; "troopspeedup" below is the only other enabled entry
        // built without one.
        circleBtnPair.Add("troopdetail", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "march_troops", null, true, null, null, null, false));
        circleBtnPair.Add("troopcallback", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_call_back", "march_callback", new EventDelegate(PVPSystem.Instance.Controller, "RecallFromCurTile"), true, null, null, null, false));
        circleBtnPair.Add("troopspeedup", new CityCircleBtnPara(AtlasType.Gui_2, "icon_city_speedup", "march_speedup", null, true, null, null, null, false));
        circleBtnPair.Add("teleport", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_teleport", "kingdom_tile_teleport", new EventDelegate(PVPSystem.Instance.Controller, "Teleport2CurTile"), true, null, null, null, false));
        circleBtnPair.Add("crossteleport", new CityCircleBtnPara(AtlasType.Gui_2, "icon_invade_other_kingdoms", "id_invade", new EventDelegate(PVPSystem.Instance.Controller, "KingdomTeleport"), true, null, null, null, false));
        circleBtnPair.Add("crossbackteleport", new CityCircleBtnPara(AtlasType.Gui_2, "icon_return_self_kingdom", "id_return_home", new EventDelegate(PVPSystem.Instance.Controller, "KingdomTeleportBack"), true, null, null, null, false));
        circleBtnPair.Add("joinKingdom", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom", "id_join_kingdom", new EventDelegate(PVPSystem.Instance.Controller, "BeginnerTeleport"), true, null, null, null, false));
        circleBtnPair.Add("occupyTile", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_occupy", "kingdom_tile_occupy", new EventDelegate(PVPSystem.Instance.Controller, "EncampCurTile"), true, null, null, null, false));
        circleBtnPair.Add("inviteTeleport", new CityCircleBtnPara(AtlasType.Gui_2, "city_info", "id_teleport_invitation", new EventDelegate(PVPSystem.Instance.Controller, "OnInviteTeleport"), true, null, null, null, false));
        circleBtnPair.Add("gatherresource", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_occupy", "kingdom_tile_occupy", new EventDelegate(PVPSystem.Instance.Controller, "GatherCurTile"), true, null, null, null, false));
        // Calls the same GatherCurTile method as "gatherresource" and differs from it only in icon
        // and label.
        circleBtnPair.Add("gatherSuperMine", new CityCircleBtnPara(AtlasType.Gui_2, "icon_alliance_mining", "id_gather", new EventDelegate(PVPSystem.Instance.Controller, "GatherCurTile"), true, null, null, null, false));
        // The message is formatted once, at Init time, by inserting 5 and 6 into the localized
        // template as {0} and {1}. The text therefore stays in whatever language was active when
        // Create ran, and Create must run again to pick up a language change.
        circleBtnPair.Add("teleportOtherKingdom", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom", "id_join_kingdom", null, false, string.Format(ScriptLocalization.Get("toast_teleport_change_kingdom_conditions", true), 5, 6), null, null, false));
        circleBtnPair.Add("noBeginnerTeleport", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom", "id_join_kingdom", null, false, ScriptLocalization.Get("toast_kingdom_no_beginner_teleport", true), null, null, false));
        // The only disabled entry here with no handler and no message; every other disabled entry
        // carries a message string.
        circleBtnPair.Add("occupyOtherKingdom", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_occupy_gray", "kingdom_tile_occupy", null, false, null, null, null, false));
        // These disabled entries pass key strings such as "teleport_no_mountain" as the message,
        // whereas the two entries above pass text already produced by ScriptLocalization.Get.
        circleBtnPair.Add("teleport2Mountain", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_teleport_gray", "kingdom_tile_teleport", null, false, "teleport_no_mountain", null, null, false));
        circleBtnPair.Add("occupyMountain", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_occupy_gray", "kingdom_tile_occupy", null, false, "occupy_no_mountain", null, null, false));
        circleBtnPair.Add("teleport2Water", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_teleport_gray", "kingdom_tile_teleport", null, false, "teleport_no_water", null, null, false));
        circleBtnPair.Add("occupyWater", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_occupy_gray", "kingdom_tile_occupy", null, false, "occupy_no_water", null, null, false));
        circleBtnPair.Add("occupyWonder", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_occupy_gray", "kingdom_tile_occupy", null, false, "occupy_no_wonder", null, null, false));
        // The inline delegates do not touch PVPSystem; they read UIManager.inst only when clicked
        // and open a dialog by resource path.
        circleBtnPair.Add("ownerProfile", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_mycity_profile", new EventDelegate(delegate()
        {
            UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlg", null, true, true, true);
        }), true, null, null, null, false));
        circleBtnPair.Add("ownerBoost", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_city_boost", "id_city_buff", new EventDelegate(delegate()
        {
            UIManager.inst.OpenDlg("Boost/BoostMenu", null, true, true, true);
        }), true, null, null, null, false));
        circleBtnPair.Add("enter_city", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_enter_city", "kingdom_city_mycity_enter", new EventDelegate(PVPSystem.Instance.Controller, "ShowCity"), true, null, null, null, false));
        circleBtnPair.Add("allyProfile", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(PVPSystem.Instance.Controller, "ReinforceCurTile"), true, null, null, null, false));
        circleBtnPair.Add("allyReinforce", new CityCircleBtnPara(AtlasType.Gui_2, "icon_reinforce", "kingdom_city_player_reinforcement", new EventDelegate(PVPSystem.Instance.Controller, "ReinforceCurTile"), true, null, null, null, false));
        circleBtnPair.Add("zhanlingWonder", new CityCircleBtnPara(AtlasType.Gui_2, "icon_reinforce", "kingdom_tile_occupy", new EventDelegate(PVPSystem.Instance.Controller, "OccupyWonder"), true, null, null, null, false));
        // This handler and the gve and fortress-takeback handlers below bind to
        // PVPSystem.Instance.Map instead of Controller, so the method name must exist on the map
        // object.
        circleBtnPair.Add("allyTradeKingdom", new CityCircleBtnPara(AtlasType.Gui_2, "icon_trading", "kingdom_city_player_trade", new EventDelegate(PVPSystem.Instance.Map, "OnTrade"), true, null, null, null, false));
        circleBtnPair.Add("enemyProfile", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(PVPSystem.Instance.Controller, "ScoutCurTile"), true, null, null, null, false));
        circleBtnPair.Add("enemyScout", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_scout", "kingdom_city_player_scout", new EventDelegate(PVPSystem.Instance.Controller, "ScoutCurTile"), true, null, null, null, false));
        circleBtnPair.Add("enemyRally", new CityCircleBtnPara(AtlasType.Gui_2, "icon_rally", "kingdom_city_player_rally", new EventDelegate(PVPSystem.Instance.Controller, "RallyCurTile"), true, null, null, null, false));
        circleBtnPair.Add("enemyAllianceBossRally", new CityCircleBtnPara(AtlasType.Gui_2, "icon_rally", "kingdom_city_player_rally", new EventDelegate(PVPSystem.Instance.Controller, "RallyToAllianceBoss"), true, null, null, null, false));
        circleBtnPair.Add("enemyAttack", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_attack", "kingdom_city_player_attack", new EventDelegate(PVPSystem.Instance.Controller, "AttackCurTile"), true, null, null, null, false));
        circleBtnPair.Add("enemyFortressAttack", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_attack", "kingdom_city_player_attack", new EventDelegate(PVPSystem.Instance.Controller, "AttackCurTile"), true, null, null, null, false));
        circleBtnPair.Add("encampInfo", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_view_army", "kingdom_encamp_troops", new EventDelegate(PVPSystem.Instance.Controller, "ViewMyEncamp"), true, null, null, null, false));
        circleBtnPair.Add("encampRecall", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_back_city", "kingdom_encamp_return", new EventDelegate(PVPSystem.Instance.Controller, "RecallMyEncamp"), true, null, null, null, false));
        circleBtnPair.Add("enemyEncampInfo", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile", new EventDelegate(PVPSystem.Instance.Controller, "ScoutCurTile"), true, null, null, null, false));
        circleBtnPair.Add("enemyEncampScout", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_scout", "kingdom_city_player_scout", new EventDelegate(PVPSystem.Instance.Controller, "ScoutCurTile"), true, null, null, null, false));
        circleBtnPair.Add("enemyEncampAttack", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_attack", "kingdom_city_player_attack", new EventDelegate(PVPSystem.Instance.Controller, "AttackCurTile"), true, null, null, null, false));
        circleBtnPair.Add("resTileInfo", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_description", "kingdom_resource_info", new EventDelegate(PVPSystem.Instance.Controller, "OnShowTileInfo"), true, null, null, null, false));
        circleBtnPair.Add("digsiteInfo", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_description", "kingdom_resource_info", new EventDelegate(PVPSystem.Instance.Controller, "OnDigsiteInfo"), true, null, null, null, false));
        circleBtnPair.Add("gveCampInfo", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_description", "kingdom_resource_info", new EventDelegate(PVPSystem.Instance.Map, "OnShowGveInfo"), true, null, null, null, false));
        circleBtnPair.Add("gveFallenKnight", new CityCircleBtnPara(AtlasType.Gui_2, "icon_fallen_knight", "event_fallen_knight_name", new EventDelegate(PVPSystem.Instance.Map, "OnShowFallenKnight"), true, null, null, null, false));
        circleBtnPair.Add("gveCampAttack", new CityCircleBtnPara(AtlasType.Gui_2, "icon_dragon_stats", "kingdom_city_player_attack", new EventDelegate(PVPSystem.Instance.Map, "OnGveAttack"), true, null, null, null, false));
        circleBtnPair.Add("takeBackFortress", new CityCircleBtnPara(AtlasType.Gui_2, "icon_dragon_stats", "id_uppercase_deconstruct", new EventDelegate(PVPSystem.Instance.Map, "OnTakeBackFortress"), true, null, null, null, false));
        // The build, guard and repair fortress buttons all call ReinforceCurTile, and
        // "demolishfortress" calls AttackCurTile. They differ only in icon and label, so the
        // target tile's state must decide what those methods do.
        circleBtnPair.Add("buildfortress", new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_construct", "id_construct", new EventDelegate(PVPSystem.Instance.Controller, "ReinforceCurTile"), true, null, null, null, false));
        circleBtnPair.Add("guardfortress", new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_guard", "id_garrison", new EventDelegate(PVPSystem.Instance.Controller, "ReinforceCurTile"), true, null, null, null, false));
        circleBtnPair.Add("repairfortress", new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_repair", "id_repair", new EventDelegate(PVPSystem.Instance.Controller, "ReinforceCurTile"), true, null, null, null, false));
        circleBtnPair.Add("demolishfortress", new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_demolish", "id_demolish", new EventDelegate(PVPSystem.Instance.Controller, "AttackCurTile"), true, null, null, null, false));
        // The handler name is a string, so a misspelled or renamed method on the controller is not
        // caught at compile time.
        circleBtnPair.Add("fortresstroopcallback", new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_call_back", "march_callback", new EventDelegate(PVPSystem.Instance.Controller, "RecallFromCurFortress"), true, null, null, null, false));
    }

    /// <summary>
    /// Clearing must come before Init, because Init's Add calls throw on keys left from an earlier
    /// run. Calling this again also rebinds handlers to the current PVPSystem objects and rebuilds
    /// the localized messages.
    /// </summary>
    public void Create()
    {
        CircleBtnPair.Clear();
        this.Init();
    }
}
