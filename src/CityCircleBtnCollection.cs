/*
 * Keeps the table of round action buttons for city buildings and the actions they run. Create
 * clears the table and rebuilds it through Init, which registers each key with a Gui_2 atlas
 * sprite, a caption key and a callback. Most callbacks read
 * BuildingController.mSelectedBuildingItem when clicked, not when registered, so one table serves
 * every selected building. The info button picks its dialog through GetBuildingInfoDialog and
 * opens it through OpenForSelected, which chooses the parameter class the dialog expects. The
 * table is shared through the lazily created singleton Instance.
 */
using System;
using System.Collections.Generic;
using UI;

/// <summary>
/// Table of the round action buttons of a tapped city building, keyed by a string name; each
/// entry pairs an atlas icon, a caption key and what the button does to the selected building.
/// The city's counterpart of KingdomCircleBtnCollection.
/// </summary>
public class CityCircleBtnCollection
{
    private static CityCircleBtnCollection _instance;

    /// <summary>
    /// Keyed by button name; Dictionary.Add makes a repeated key throw during Init.
    /// </summary>
    private readonly Dictionary<string, CityCircleBtnPara> circleBtnPair = new Dictionary<string, CityCircleBtnPara>();

    /// <summary>
    /// Lazily creates the single shared table; it stays empty until Create is called.
    /// </summary>
    public static CityCircleBtnCollection Instance
    {
        get
        {
            if (_instance == null)
                _instance = new CityCircleBtnCollection();
            return _instance;
        }
    }

    /// <summary>
    /// Callers read and may change this live dictionary (isActive) directly.
    /// </summary>
    public Dictionary<string, CityCircleBtnPara> CircleBtnPair
    {
        get { return circleBtnPair; }
    }

    /// <summary>
    /// Clearing first lets Create run more than once without duplicate keys, but it also discards
    /// any isActive changes that callers made.
    /// </summary>
    public void Create()
    {
        circleBtnPair.Clear();
        Init();
    }

    /// <summary>
    /// The info dialog of each building type, under Prefab/UI/Dialogs/BuildingInfo/.
    /// </summary>
    public static string GetBuildingInfoDialog(string buildingType)
    {
        // Types not listed here, such as "parade_ground", get null, and OpenForSelected then opens
        // nothing.
        switch (buildingType)
        {
            // OpenForSelected compares against this exact path to choose the stronghold's
            // parameter class.
            case "stronghold":
                return "BuildingInfo/BuildingInfoStronghold";
            case "farm":
            case "lumber_mill":
            case "mine":
            case "house":
                return "BuildingInfo/ResourceBuildingInfoDlg";
            case "barracks":
            case "range":
            case "stables":
            case "sanctum":
            case "workshop":
                return "BuildingInfo/TroopBuildingInfoDlg";
            case "fortress":
                return "BuildingInfo/TrapBuildingInfoDlg";
            case "dragon_lair":
                return "BuildingInfo/DragonLiarBuildingInfoDlg";
            case "embassy":
                return "BuildingInfo/EmbassyBuildingInfoDlg";
            case "forge":
                return "BuildingInfo/ForgeBuildingInfoDlg";
            case "hospital":
                return "BuildingInfo/HospitalBuildingInfoDlg";
            case "marketplace":
                return "BuildingInfo/MarketBuildingInfoDlg";
            case "military_tent":
                return "BuildingInfo/MilitaryTentBuildingInfoDlg";
            case "storehouse":
                return "BuildingInfo/StoreHouseBuildingInfoDlg";
            case "university":
                return "BuildingInfo/UniversityBuildingInfoDlg";
            case "walls":
                return "BuildingInfo/WallBuildingInfoDlg";
            case "war_rally":
                return "BuildingInfo/WarRallyBuildingInfoDlg";
            case "watchtower":
                return "BuildingInfo/WatchTowerBuildingInfoDlg";
            case "wish_well":
                return "BuildingInfo/WishWellBuildingInfoDlg";
        }
        return null;
    }

    /// <summary>
    /// Takes the dialog as a function of the selected building, so the lookup happens at click
    /// time.
    /// </summary>
    private static void OpenForSelected(Func<CityManager.BuildingItem, string> dialog)
    {
        CityManager.BuildingItem item = BuildingController.mSelectedBuildingItem;
        // With no building selected, the click does nothing.
        if (item == null)
            return;
        string dialogType = dialog(item);
        if (string.IsNullOrEmpty(dialogType))
            return;
        // The stronghold's info dialog takes a parameter of its own class; the others take the base dialog's.
        UIControler.UIParameter param = dialogType == "BuildingInfo/BuildingInfoStronghold"
            ? new BuildingInfoStronghold.Parameter { buildingItem = item }
            : (UIControler.UIParameter)new BuildingInfoBaseDlg.Parameter { buildingItem = item };
        UIManager.inst.OpenDlg(dialogType, param, true, true, true);
    }

    private static void OpenUpgrade()
    {
        CityManager.BuildingItem item = BuildingController.mSelectedBuildingItem;
        if (item == null)
            return;
        // The target level is one above the current one; for example, level 5 opens construction
        // for level 6.
        UIManager.inst.OpenDlg("BuildingConstruction", new BuildingConstruction.Parameter { buildingid = item.mType, tarLevel = item.mLevel + 1 }, true, true, true);
    }

    /// <summary>
    /// The train dialog of the selected building, on the best unit it trains.
    /// </summary>
    private static void OpenTraining()
    {
        CityManager.BuildingItem item = BuildingController.mSelectedBuildingItem;
        if (item == null)
            return;
        // The unit id comes from the building's type, so the same call serves troop buildings and,
        // through buildTraps, the trap building.
        string unitId = BarracksManager.Instance.HighestUnitIDCanTrainOfBuildingType(item.mType);
        UIManager.inst.OpenDlg("Barracks/TrainTroopDlg", new TrainTroopDlg.Parameter { UnitID = unitId }, true, true, true);
    }

    /// <summary>
    /// The tree of the research running, else the first tree.
    /// </summary>
    private static void OpenResearch()
    {
        TechLevel current = ResearchManager.inst.CurrentResearch;
        // Falls back to tree 1 when no research is running.
        int tree = current != null ? current.Tech.tree : 1;
        UIManager.inst.OpenDlg("Research/ResearchTreeDlg", new ResearchTreeDlg.Parameter { tree = tree }, true, true, true);
    }

    private void Add(string key, string sprite, string title, EventDelegate.Callback action)
    {
        // Every button built here uses the Gui_2 atlas and wraps its callback in an EventDelegate.
        circleBtnPair.Add(key, new CityCircleBtnPara(AtlasType.Gui_2, sprite, title, new EventDelegate(action)));
    }

    private void Init()
    {
        Add("buildinginfo", "icon_city_info", "id_info", () => OpenForSelected(x => GetBuildingInfoDialog(x.mType)));
        Add("buildingupgrade", "icon_city_upgrade", "id_upgrade", OpenUpgrade);
        // Unlike the others, this button is bound by target and method name to
        // CityTouchCircle.Instance, which is read when Init runs rather than when the button is
        // clicked.
        circleBtnPair.Add("actionSpeedup", new CityCircleBtnPara(AtlasType.Gui_2, "icon_city_speedup", "id_speedup", new EventDelegate(CityTouchCircle.Instance, "OnSpeedUpBtnClicked")));
        Add("cityinfo", "city_info", "id_city_info", () => UIManager.inst.OpenDlg("CityInfoDlg", null, true, true, true));
        Add("decoration", "icon_decoration", "id_decoration", () => UIManager.inst.OpenDlg("BuildingDecorationDlg", null, true, true, true));
        Add("cityBoost", "icon_kingdom_city_boost", "id_city_buff", () => UIManager.inst.OpenDlg("Boost/BoostMenu", null, true, true, true));
        Add("trainTroops", "icon_city_training", "id_train", OpenTraining);
        // Shares the icon and OpenTraining with trainTroops, but shows a different caption.
        Add("buildTraps", "icon_city_training", "id_build", OpenTraining);
        Add("buildingrally", "icon_rally", "id_rally", () => UIManager.inst.OpenDlg("PopupHallOfWarDlg", null, true, true, true));
        Add("buildingtrade", "icon_trading", "id_trade", () => UIManager.inst.OpenDlg("Alliance/AllianceTradeDlg", null, true, true, true));
        Add("watchtower", "icon_watchtower", "id_watchtower", () => UIManager.inst.OpenDlg("Watchtower/WatchtowerMarchesDialog", null, true, true, true));
        Add("research", "icon_research_progress", "id_research", OpenResearch);
        // These two open popups, not dialogs.
        Add("sign", "icon_dally_rewards", "id_daily_reward", () => UIManager.inst.OpenPopup("Sign/SignPopup", null));
        Add("wish", "icon_wish_well", "wish_well", () => UIManager.inst.OpenPopup("WishWell/WishWellPopup", null));
        Add("dk_detail", "icon_dragon_knight", "dragon_knight_chamber", () => UIManager.inst.OpenDlg("DragonKnight/DragonKnightProfileDlg", null, true, true, true));
        // Both dragon knight equipment buttons pass BagType.DragonKnight, so the dialogs show that
        // bag.
        Add("dk_forge", "icon_forge", "id_forge", () => UIManager.inst.OpenDlg("Equipment/DragonKnightEquipmentTreasuryDialog", new EquipmentTreasuryDlg.Parameter { bagType = BagType.DragonKnight }, true, true, true));
        Add("dk_enhance", "icon_talent", "id_talent", () => UIManager.inst.OpenDlg("DragonKnight/DragonKnightTalentTreeDlg", null, true, true, true));
        Add("dk_armory", "icon_armory", "id_armory", () => UIManager.inst.OpenDlg("PlayerProfile/DragonKnightEquipmentDialog", new PlayerEquipmentDialog.Parameter { equipmentType = HeroItemType.ARMOR, bagType = BagType.DragonKnight }, true, true, true));
    }
}
