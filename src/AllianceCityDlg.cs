/*
 * Shows the alliance buildings of one category tab as pooled list rows and starts placing a chosen
 * building on the world map. AllianceCityDlg picks the category from the selected tab, collects
 * the matching building configs, and hands each config id plus the optional target-location
 * parameter to an AllianceBuildingItem row. Each row renders its state, coordinates, description
 * or durability and icon through AllianceBuildUtils, and rows for placed buildings re-render every
 * second. Pressing a row's button checks alliance rank and world type, switches to PVP mode behind
 * a cloud cover if needed, and enters the map's placement mode. Removal events for fortresses and
 * super mines, and a delFortress message, rebuild the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;

/// <summary>
/// One list row for a single alliance building config id. SetData must run before the buttons do
/// anything useful, and Clear must run before the row goes back to the pool so its per-second
/// subscription is dropped.
/// </summary>
public class AllianceBuildingItem : MonoBehaviour
{
    public Icon icon;

    public UILabel stateLabel;

    public UILabel lockLabel;

    public UIButton button;

    public UILabel coordinatesLabel;

    public UILabel durability;

    public GameObject iconContainer;

    public UILabel fortressName;

    public GameObject durabilityRoot;

    public GameObject descRoot;

    public UILabel descLabel;

    public UILabel buttonLabel;

    /// <summary>
    /// Guards the icon load in Refresh so it runs once per SetData cycle; Clear resets it so a
    /// pooled row reused for another building loads that building's icon.
    /// </summary>
    bool isInit = false;

    private int buildingConfigId;
    /// <summary>
    /// Null when the dialog was opened without an AllianceCityDlg.Parameter; placement then starts
    /// at PlaceLocation instead of targetLocation.
    /// </summary>
    private AllianceCityDlg.Parameter m_Parameter;

    /// <summary>
    /// Keyed by the building config's type value, the same values the switch statements below
    /// dispatch on.
    /// </summary>
    private  Dictionary<int, string> allIconpath = new Dictionary<int, string>() { 
       {0,"Texture/Alliance/tiles_alliance_fortress"},
       {1,"Texture/Alliance/tiles_alliance_turret"},
       {2,"Texture/Alliance/tiles_alliance_storehouse"},
       {3,"Texture/Alliance/tiles_alliance_farm"},
       {4,"Texture/Alliance/tiles_alliance_sawmill"},
       {5,"Texture/Alliance/tiles_alliance_mine"},
       {6,"Texture/Alliance/tiles_alliance_house"},
       {7,"Texture/Alliance/tiles_alliance_portal"},
       {8,"Texture/Alliance/tiles_alliance_hospital"},
       {9,"Texture/Alliance/tiles_alliance_dragon_altar"}
   };


    /// <summary>
    /// Start point for placement when no target is given. If the player is in an alliance whose
    /// fortress area does not contain the player's city, the alliance's main fortress location is
    /// used when one exists; in every other case the city location is returned.
    /// </summary>
    public Coordinate PlaceLocation
    {
        get
        {
            if(PlayerData.inst.allianceData != null && !PlayerData.inst.allianceData.FortressContainsCoordinate(PlayerData.inst.CityData.Location))
            {
                var fortressData = DB.DBManager.inst.DB_AllianceFortress.GetMyMainFortress();
                if (fortressData != null)
                {
                    return fortressData.Location;
                }
            }
            return PlayerData.inst.CityData.Location;

        }
    }

    public int BuildingConfigId
    {
        get
        {
            return buildingConfigId;
        }
    }

    /// <summary>
    /// Stores the id and parameter, renders once, and subscribes to the per-second tick only when
    /// the building is already placed. Rows for unplaced buildings are not re-rendered until the
    /// dialog rebuilds them.
    /// </summary>
    public void SetData(int buildingConfigId, AllianceCityDlg.Parameter parameter)
    {
        this.buildingConfigId = buildingConfigId;
        this.m_Parameter = parameter;
        Refresh();

        if (AllianceBuildUtils.CheckBuildIsPlace(buildingConfigId))
        {
            AddEventHandler();
        }
    }

    /// <summary>
    /// Undoes SetData: disposes the icon, re-arms the one-time icon load and drops the tick
    /// subscription. The dialog calls it before returning the row to the pool.
    /// </summary>
    public void Clear()
    {
        icon.Dispose();
        isInit = false;
        RemoveEventHandler();
    }

    /// <summary>
    /// Looks up the texture path for a building type in allIconpath.
    /// </summary>
    private string getIconPathByAllianceBuildingType(int type)
    {
        string value = "Texture/Alliance/tiles_alliance_fortress";
        allIconpath.TryGetValue(type, out value);
        return value;
    }

    /// <summary>
    /// Rebuilds every label and visibility flag from AllianceBuildUtils for the current id, and
    /// does nothing when the config is missing. It also runs each second for placed buildings,
    /// which keeps the durability value current.
    /// </summary>
    private void Refresh()
    {
        AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if (info != null)
        {
            bool isLock = false;
            // isLock decides which of the two labels receives the returned text; exactly one of
            // lockLabel and stateLabel is active afterwards.
            string lockString = AllianceBuildUtils.GetBuildStateDesc(buildingConfigId, ref isLock);
            
            NGUITools.SetActive(lockLabel.gameObject, isLock);
            NGUITools.SetActive(stateLabel.gameObject, !isLock);

            if (isLock)
            {
                lockLabel.text = lockString;
            }
            else
            {
                stateLabel.text = lockString;
            }

            coordinatesLabel.text = AllianceBuildUtils.GetBuildCoordinatesDesc(buildingConfigId);
            // Coordinates are shown only for placed buildings, and the button appears only when
            // CheckBuildCanBuild allows it.
            NGUITools.SetActive(coordinatesLabel.gameObject, AllianceBuildUtils.CheckBuildIsPlace(buildingConfigId));
            NGUITools.SetActive(button.gameObject, AllianceBuildUtils.CheckBuildCanBuild(buildingConfigId));

            // The same button either relocates or places, depending on CheckIsClearAwway.
            buttonLabel.text = AllianceBuildUtils.CheckIsClearAwway(buildingConfigId) ? Utils.XLAT("alliance_building_uppercase_relocate") : Utils.XLAT("id_uppercase_place");

            string desc = AllianceBuildUtils.GetBuildDesc(buildingConfigId);
            // A non-empty description replaces the durability block; the two roots are never both
            // shown.
            if (!string.IsNullOrEmpty(desc))
            {
                descRoot.SetActive(true);
                durabilityRoot.SetActive(false);
                descLabel.text = desc;
            }
            else
            {
                descRoot.SetActive(false);
                durabilityRoot.SetActive(true);
                durability.text = AllianceBuildUtils.CalcMyAllianceBuildingDurability(buildingConfigId).ToString();
            }

            if (!isInit)
            {
                isInit = true;
                // The icon is loaded only the first time after SetData or Clear, so the per-second
                // Refresh does not reload the texture.
                icon.SetData(getIconPathByAllianceBuildingType(info.type), new string[] { AllianceBuildUtils.GetBuildName(buildingConfigId) });
            }

            fortressName.text = AllianceBuildUtils.GetBuildName(buildingConfigId);

            // Locked or frozen buildings are drawn greyed; any other state restores normal
            // colours, which matters for a pooled row that was greyed before.
            if(AllianceBuildUtils.CheckBuildIsLock(buildingConfigId) || AllianceBuildUtils.CheckBuildingIsFreeze(buildingConfigId))
            {
                GreyUtility.Grey(iconContainer);
            }
            else
            {
                GreyUtility.Normal(iconContainer);
            }
        }
    }

    /// <summary>
    /// Only placed buildings have a coordinate to go to. The dialog is closed first, then the map
    /// is moved to the tile built from the K, X and Y of that coordinate.
    /// </summary>
    public void OnGotoClick()
    {
        if (AllianceBuildUtils.CheckBuildIsPlace(buildingConfigId))
        {
            var location = AllianceBuildUtils.GetBuildCoordinate(buildingConfigId);

            UIManager.inst.CloseDlg();
            LPTile tile = new LPTile();
            tile.k = location.K;
            tile.x = location.X;
            tile.y = location.Y;

            global::LinkerHub.Instance.LHGotoTile(tile);
        }
    }

    public void OnBuildingTexturePressed()
    {
        var info = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if(info == null)
            return;

        // Only type 7 reacts to a press, and only while ActivityManager reports the portal exists;
        // every other type ignores it.
        switch (info.type)
        {
            case 7: //Alliance Portal
                {
                    if (ActivityManager.Intance.isPortalExist)
                    {
                        UIManager.inst.OpenDlg("Activity/ActivityMainDlg");
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Checks run in order: rank, then world, then the type-specific placement, and finally the
    /// dialog closes. A failed check shows a toast and returns with the dialog still open. CloseDlg
    /// runs after the placement method returns; when that method went through CoverCloud, its map
    /// call sits in the callback.
    /// </summary>
    public void OnBuildBtPressHandler()
    {
        var info = ConfigManager.inst.DB_AllianceBuildings.Get(buildingConfigId);
        if(info == null)
            return;

        switch (info.type)
        {
            // Types 0, 1 and 8 need R5 rank. For example, an R4 member pressing a turret gets the
            // leader-only toast and nothing else happens.
            case 0: //Alliance Fortress
            case 1: //Alliance Turret
            case 8: //Hospital
                {
                    if (!Utils.IsR5Member())
                    {
                        string text = ScriptLocalization.Get("toast_alliance_fort_only_leader_can_place", true);
                        UIManager.inst.toast.Show(text);
                        return;
                    }
                    break;
                }
            // Every other type accepts R4 or R5. Type 7 shows a different toast text to lower
            // ranks, but the rank rule is the same.
            default:
                {
                    if (!Utils.IsR5Member() && !Utils.IsR4Member())
                    {
                        string text = ScriptLocalization.Get("toast_alliance_building_place_rank_not_enough", true);
                        if (info.type == 7)
                        {
                            text = ScriptLocalization.Get("toast_alliance_building_place_leader_only", true);
                        }
                        UIManager.inst.toast.Show(text);
                        return;
                    }
                    break;
                }
        }

        // Placement is refused while the city's world K is a pit world. This check comes after the
        // rank check, so rank errors show first.
        if (MapUtils.IsPitWorld(PlayerData.inst.CityData.Location.K))
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("exception_1008010", true));
            return;
        }

        // Types 3 to 6 share one method that maps the type to its own teleport mode. A type with
        // no case here only closes the dialog.
        switch (info.type)
        {
            case 0: //Alliance Fortress
                PlaceFortress();
                break;
            case 1: //Alliance Turret
                PlaceTurret();
                break;
            case 2: //Warehouse
                PlaceWareHouse();
                break;
            case 3: //Super Mine_Farm
            case 4: //Super Mine_Saw
            case 5: //Super Mine_Mine
            case 6:
                PlaceSuperMine(info.type);
                break;
            case 7: //Alliance Portal
                PlaceAlliancePortal();
                break;
            case 9: // Alliance Altar
                PlaceAllianceAltar();
                break;
            case 8: // Hospital
                PlaceHospital();
                break;
        }

        UIManager.inst.CloseDlg();
    }

    /// <summary>
    /// Each Place method follows one pattern. Outside PVP mode, the switch to PVP mode and the map
    /// call both run inside the cloud cover callback, so the map is entered only after the mode
    /// change. When already in PVP mode, the map call is made at once. The start is targetLocation
    /// when a Parameter exists, else PlaceLocation, and the last argument is true only when no
    /// Parameter was given.
    /// </summary>
    private void PlaceFortress()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.Cloud.CoverCloud(() =>
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;

                PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_FORTRESS, buildingConfigId, m_Parameter == null);
            });
        }
        else
        {
            PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_FORTRESS, buildingConfigId, m_Parameter == null);
        }
    }

    /// <summary>
    /// Same pattern as PlaceFortress, but it uses the map's turret placement mode instead of a
    /// teleport mode.
    /// </summary>
    private void PlaceTurret()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.Cloud.CoverCloud(() =>
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPSystem.Instance.Map.EnterPlaceTurretMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, buildingConfigId, m_Parameter == null);
            });
        }
        else
        {
            PVPSystem.Instance.Map.EnterPlaceTurretMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, buildingConfigId, m_Parameter == null);
        }
    }

    private void PlaceWareHouse()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.Cloud.CoverCloud(() =>
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_WAREHOUSE, buildingConfigId, m_Parameter == null);
            });
        }
        else
        {
            PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_WAREHOUSE, buildingConfigId, m_Parameter == null);
        }
    }

    /// <summary>
    /// Type 3 maps to PLACE_FARM, 4 to PLACE_SAWMILL, 5 to PLACE_MINE and 6 to PLACE_HOUSE; any
    /// other value keeps the initial PLACE_FARM.
    /// </summary>
    private void PlaceSuperMine(int type)
    {
        TeleportMode mode = TeleportMode.PLACE_FARM;
        switch (type)
        {
            case 3:
                mode = TeleportMode.PLACE_FARM;
                break;
            case 4:
                mode = TeleportMode.PLACE_SAWMILL;
                break;
            case 5:
                mode = TeleportMode.PLACE_MINE;
                break;
            case 6:
                mode = TeleportMode.PLACE_HOUSE;
                break;
        }

        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.Cloud.CoverCloud(() =>
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, mode, buildingConfigId, m_Parameter == null);
            });
        }
        else
        {
            PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, mode, buildingConfigId, m_Parameter == null);
        }
    }

    private void PlaceAllianceAltar()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.Cloud.CoverCloud(() =>
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_DRAGON_ALTAR, buildingConfigId, m_Parameter == null);
            });
        }
        else
        {
            PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_DRAGON_ALTAR, buildingConfigId, m_Parameter == null);
        }
    }

    private void PlaceAlliancePortal()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.Cloud.CoverCloud(() =>
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_PORTAL, buildingConfigId, m_Parameter == null);
            });
        }
        else
        {
            PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_PORTAL, buildingConfigId, m_Parameter == null);
        }
    }

    private void PlaceHospital()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.Cloud.CoverCloud(() =>
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_HOSPITAL, buildingConfigId, m_Parameter == null);
            });
        }
        else
        {
            PVPSystem.Instance.Map.EnterTeleportMode(m_Parameter != null ? m_Parameter.targetLocation : PlaceLocation, TeleportMode.PLACE_HOSPITAL, buildingConfigId, m_Parameter == null);
        }
    }

    /// <summary>
    /// Paired with RemoveEventHandler; SetData adds it only for placed buildings.
    /// </summary>
    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += UpdateDurability;
    }

    /// <summary>
    /// The tick value is ignored; each second simply re-renders the row.
    /// </summary>
    private void UpdateDurability(int time)
    {
        Refresh();
    }

    private void RemoveEventHandler()
    {
        // Skips the unsubscribe when Oscillator reports it is not available.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateDurability;
        }
    }
}

/// <summary>
/// Dialog listing alliance buildings by tab. Rows come from a GameObjectPool under gridTab2 and are
/// tracked in items so they can be cleared and released on each rebuild.
/// </summary>
public class AllianceCityDlg:UI.Dialog
{
    public UILabel title;
    public UIButtonBar buttonBar;
    public UIGrid grid;
    public AllianceBuildingItem itemPrefab;
    public UIScrollView scrollView;

    public GameObject itemRoot;
    public UIGrid gridTab2;
    public UIScrollView scrollViewTab2;
    public GameObject content;
    public GameObject contentTab2;
    public UILabel hintLabel;

    private GameObjectPool pools = new GameObjectPool();

    private List<AllianceBuildingItem> items = new List<AllianceBuildingItem>();

    /// <summary>
    /// One list of building types per tab, indexed by buttonBar.SelectedIndex; UpdateUI gathers
    /// every config of each type in the selected list. Tab 1 holds the super mine types 3 to 6 that
    /// UpdateSuperMineUI handles.
    /// </summary>
    private List<int>[] BUILDING_CATEGORIES = new List<int>[]{
        new List<int>{0, 1},
        new List<int>{3, 4, 5, 6},
        new List<int>{2, 8},
        new List<int>{7, 9},
        new List<int> {int.MaxValue}
    };

    /// <summary>
    /// Hint text key per tab, also indexed by buttonBar.SelectedIndex.
    /// </summary>
    private List<string> HINT_TEXT_KEYS = new List<string>()
    {
        "alliance_city_fort_brief_description",
        "alliance_city_resources_brief_description",
        "alliance_storehouse_resources_tip",
        "alliance_city_other_brief_description"
    };

    /// <summary>
    /// init marks the one-time tab bar setup, needRefresh records an UpdateUI call made before
    /// Start, and isStart is set once Start has run.
    /// </summary>
    private bool init = false;
    private bool needRefresh = false;
    private bool isStart = false;

    private AllianceCityDlg.Parameter m_Parameter;

    public class Parameter : UI.Dialog.DialogParameter
    {
        public Coordinate targetLocation;
    }

    /// <summary>
    /// Message port for the delFortress action; OnMarchCollitionHandler is attached in OnOpen and
    /// detached in OnClose.
    /// </summary>
    private HubPort cancelRall = MessageHub.inst.GetPortByAction("delFortress");

    /// <summary>
    /// Subscriptions are added after the first UpdateUI and removed again in OnClose.
    /// </summary>
    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // Set before UpdateUI, which builds the list at once when Start has already run.
        m_Parameter = orgParam as Parameter;
        UpdateUI();
        addEventHandler();
    }


    /// <summary>
    /// Releases all rows to the pool, clears the pool, then unsubscribes so removal events no
    /// longer rebuild a closed dialog.
    /// </summary>
    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        Clear();
        pools.Clear();

        removeEventHandler();
    }

    /// <summary>
    /// Runs any UpdateUI that was deferred because OnOpen came before Start.
    /// </summary>
    void Start()
    {
        isStart = true;
        if (needRefresh)
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Rebuilds the list for the selected tab; before Start it only sets needRefresh. Otherwise it
    /// sets up the tab bar and pool, releases old rows, collects the configs of each type in the
    /// tab's category, and fills one row per config in that order. It then sets the hint, applies
    /// the super mine rule, and resets both grids and scroll views.
    /// </summary>
    void UpdateUI()
    {
        if(!isStart)
        {
            needRefresh = true;
            return;
        }
        title.text = ScriptLocalization.Get("alliance_city_uppercase_title", true);
        needRefresh = false;
        Init();
        Clear();

        List<AllianceBuildingStaticInfo> infos = new List<AllianceBuildingStaticInfo>();

        // For example, tab 1 collects every config of types 3, 4, 5 and 6, in that order.
        foreach (var item in BUILDING_CATEGORIES[buttonBar.SelectedIndex])
        {
            infos.AddRange(ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings(item));           
        }

        for (int iter = 0; iter < infos.Count; iter++)
        {
            AllianceBuildingItem item = GetItem();
            item.SetData(infos[iter].internalId, m_Parameter); 
            items.Add(item);
        }

        hintLabel.text = I2.Loc.ScriptLocalization.Get(HINT_TEXT_KEYS[buttonBar.SelectedIndex], true);

        UpdateSuperMineUI(infos);

        grid.repositionNow = true;
        grid.Reposition();
        // Movement is switched to unrestricted only for the reset and then set back to vertical,
        // so the reset is not limited to the vertical axis.
        scrollView.movement = UIScrollView.Movement.Unrestricted;
        scrollView.ResetPosition();
        scrollView.movement = UIScrollView.Movement.Vertical;

        gridTab2.repositionNow = true;
        gridTab2.Reposition();
        scrollViewTab2.movement = UIScrollView.Movement.Unrestricted;
        scrollViewTab2.ResetPosition();
        scrollViewTab2.movement = UIScrollView.Movement.Vertical;
    }

    /// <summary>
    /// Only on tab 1: once any config in the list is placed, every other unplaced and unlocked
    /// config is shown greyed, with no button and a cannot-place description. Those rows are not
    /// subscribed to the tick, so the override stays until the next UpdateUI.
    /// </summary>
    private void UpdateSuperMineUI(List<AllianceBuildingStaticInfo> infos)
    {
        if (buttonBar.SelectedIndex != 1)
        {
            return;
        }

        // Find returns the first placed config, and its id is skipped in the loop below.
        AllianceBuildingStaticInfo superMine = infos.Find(x => AllianceBuildUtils.CheckBuildIsPlace(x.internalId));
        if (superMine != null)
        {
            for (int i = 0; i < infos.Count; ++i)
            {
                var info = infos[i];
                if (info.internalId != superMine.internalId && !AllianceBuildUtils.CheckBuildIsPlace(info.internalId))
                {
                    AllianceBuildingItem item = items.Find(x => x.BuildingConfigId == info.internalId);
                    if (item != null && !AllianceBuildUtils.CheckBuildIsLock(info.internalId))
                    {
                        NGUITools.SetActive(item.button.gameObject, false);
                        NGUITools.SetActive(item.durabilityRoot, false);
                        NGUITools.SetActive(item.descRoot.gameObject, true);
                        item.stateLabel.text = Utils.XLAT("alliance_resource_building_cannot_place");
                        item.descLabel.text = Utils.XLAT("alliance_resource_building_cannot_place_description");
                        GreyUtility.Grey(item.iconContainer);
                    }
                }
            }
        }


       
    }

    /// <summary>
    /// Expects a Hashtable carrying fortress_id; long.Parse throws on a non-numeric value. The
    /// matching fortress is deleted from the local store and the list is rebuilt.
    /// </summary>
    void OnMarchCollitionHandler(object orgSrc)
    {
        Hashtable datas = orgSrc as Hashtable;
        if (datas!=null && datas.ContainsKey("fortress_id"))
        {
            string id = datas["fortress_id"].ToString();
            long lid = long.Parse(id);
            DB.DBManager.inst.DB_AllianceFortress.DelMyFortressData(lid);

            UpdateUI();
        }
    }

    /// <summary>
    /// Tab bar setup runs once and starts on tab 0, while the pool is cleared and re-created under
    /// gridTab2 on every call. Only contentTab2 is shown, and rows are added under gridTab2.
    /// </summary>
    void Init()
    {
        if (!init)
        {
            init = true;
            buttonBar.SelectedIndex = 0;
            buttonBar.OnSelectedHandler = OnSelectedHandler;
        }

        pools.Clear();
        pools.Initialize(itemPrefab.gameObject, gridTab2.gameObject);

        content.SetActive(false);
        contentTab2.SetActive(true);
    }

    void addEventHandler()
    {
        DB.DBManager.inst.DB_AllianceFortress.onDataRemoved += OnRemove;
        DB.DBManager.inst.DB_AllianceSuperMine.onDataRemove += OnSuperMineDataRemove;
        cancelRall.AddEvent(OnMarchCollitionHandler);
    }

    void OnRemove(DB.AllianceFortressData data)
    {
        UpdateUI();
    }

    void removeEventHandler()
    {
        DB.DBManager.inst.DB_AllianceFortress.onDataRemoved -= OnRemove;
        DB.DBManager.inst.DB_AllianceSuperMine.onDataRemove -= OnSuperMineDataRemove;
        cancelRall.RemoveEvent(OnMarchCollitionHandler);
    }


    void OnSelectedHandler(int index)
    {
        UpdateUI();
    }

    void OnSuperMineDataRemove(DB.AllianceSuperMineData data)
    {
        UpdateUI();
    }

    /// <summary>
    /// Each row clears its icon and tick subscription before its object goes back to the pool; the
    /// list is then emptied.
    /// </summary>
    void Clear()
    {
        for (int index = 0; index < items.Count; index++)
        {
            items[index].Clear();
            pools.Release(items[index].gameObject);
        }
        items.Clear();
    }

    /// <summary>
    /// Takes an object from the pool as a child of gridTab2 and activates it; the prefab must carry
    /// an AllianceBuildingItem component.
    /// </summary>
    AllianceBuildingItem GetItem()
    {
        GameObject go = pools.AddChild(gridTab2.gameObject);
        AllianceBuildingItem item = go.GetComponent<AllianceBuildingItem>();
        NGUITools.SetActive(go, true);
        return item;
    }
}
