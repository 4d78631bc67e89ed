/*
 * Controls the kingdom (PVP) map view and turns player actions on it into march dialogs,
 * teleports, scouts and recalls. Setup must run before Show: Setup registers the database change
 * listeners, fills the troop view pool under this transform, sets up the map and stores the map
 * data, and Show, Hide and every handler read that stored data. Show and Hide switch the tile
 * camera and subscribe to the map data's kingdom block events, and IsReady turns true only once a
 * block has been entered. Database change handlers find the tile at the changed record's location
 * and refresh it. Most public action methods read Map.SelectedTile, check the march slot limit or
 * alliance conditions, and open MarchAllocDlg with a march type chosen from the tile type.
 */
using Troops;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;
using I2.Loc;

public class PVPController : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key marking that the kingdom info popup was already shown; OnEnterKingdomBlock
    /// checks only whether the key exists, so the stored value is not read.
    /// </summary>
    public const string SHOW_KINGDOM_INFO = "KingdomInfo";

	/// <summary>
	/// Map view that receives the map data in Setup; its SelectedTile is the target of every method
	/// whose name ends in CurTile.
	/// </summary>
	public PVPMap Map;

    /// <summary>
    /// Created together with the controller; Setup fills it with views parented to this
    /// controller's transform.
    /// </summary>
    private TroopViewPool m_TroopViewPool = new TroopViewPool();    

    /// <summary>
    /// Assigned at the end of Setup and set to null by Shutdown; Show, Hide, the tile handlers and
    /// Reinforce dereference it, so they need Setup to have run first.
    /// </summary>
    private DynamicMapData m_MapData;

    public TroopViewPool troopViewManager
    {
        get
        {
            return m_TroopViewPool;
        }
    }

    /// <summary>
    /// Set to true by OnEnterKingdomBlock and set back to false by Hide and Shutdown.
    /// </summary>
    private bool m_Ready;

    public bool IsReady
    {
        get
        {
            return this.m_Ready;
        }
    }

    /// <summary>
    /// Registers listeners, creates troop views, sets up the map, then stores the map data;
    /// Shutdown undoes the listener, map and data parts.
    /// </summary>
    public void Setup(DynamicMapData mapData)
    {
        RegisterListeners();

        m_TroopViewPool.CreateTroopViews(this.transform);

        this.Map.Setup(mapData);

        m_MapData = mapData;
    }

    /// <summary>
    /// Only removes the database listeners; the kingdom block event subscriptions are removed in
    /// Hide, so Hide should run before Shutdown when the view is showing.
    /// </summary>
    public void Shutdown()
    {
        UnregisterListeners();
        this.Map.Shutdown();
        this.m_MapData = null;
        this.m_Ready = false;
    }

    /// <summary>
    /// Each call adds the block event handlers again, and Hide removes them once, so Show and Hide
    /// must be called in pairs or a handler fires twice per event.
    /// </summary>
    public void Show(bool focusOnMyCity)
    {
        UI.UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.KINGDOM);
		UI.UIManager.inst.tileCamera.ActiveKingdomOnly = true;
        AudioManager.Instance.PlayBGM("bgm_kingdom2");		
        UI.UIManager.inst.tileCamera.gameObject.SetActive(true);

        m_MapData.OnRequestKingdomBlock += OnRequestKingdomBlock;
        m_MapData.OnEnterKingdomBlock += OnEnterKingdomBlock;
		
        // Resets the stored block coordinate to a default Coordinate and sets ForceUpdate before
        // any GotoLocation call below.
        this.Map.CurrentKXY = new Coordinate();
        this.Map.ForceUpdate = true;
		
        if (focusOnMyCity)
        {
            // Focus is skipped when the player's city sits in a kingdom that MapUtils.IsPitWorld
            // reports as a pit world; the map then stays where it is.
            if (!MapUtils.IsPitWorld(PlayerData.inst.CityData.Location.K))
            {
                Map.GotoLocation(PlayerData.inst.CityData.Location, false);
            }
        }
    }

    /// <summary>
    /// Clears m_Ready, so IsReady stays false until OnEnterKingdomBlock runs again after the next
    /// Show.
    /// </summary>
    public void Hide()
    {
		UI.UIManager.inst.tileCamera.gameObject.SetActive(false);
		
        m_MapData.OnRequestKingdomBlock -= OnRequestKingdomBlock;
        m_MapData.OnEnterKingdomBlock -= OnEnterKingdomBlock;
		
        m_Ready = false;

        UI.UIManager.inst.CloseKingdomTouchCircle();
    }

    /// <summary>
    /// Both onCreated and onUpdated of zone borders go to OnFortressBorderUpdated; each
    /// subscription here needs a matching removal in UnregisterListeners.
    /// </summary>
    private void RegisterListeners()
    {
        DB.DBManager.inst.DB_City.onDataChanged += OnCityDataChanged;

        DB.DBManager.inst.DB_ZoneBorder.onCreated += OnFortressBorderUpdated;
        DB.DBManager.inst.DB_ZoneBorder.onUpdated += OnFortressBorderUpdated;
        DB.DBManager.inst.DB_AllianceFortress.onDataRemoved += OnFortressDataRemoved;
        DB.DBManager.inst.DB_AllianceFortress.onDataUpdate += OnFortressUpdated;
        DB.DBManager.inst.DB_AllianceHospital.onDataChanged += OnHospitalDataChanged;
        DB.DBManager.inst.DB_AllianceBoss.onDataChanged += OnBossDataChanged;
        DB.DBManager.inst.DB_AllianceTemple.onDataChanged += OnTempleDataChanged;

    }

    /// <summary>
    /// Mirrors RegisterListeners entry for entry; a handler added there and not removed here keeps
    /// being called after Shutdown.
    /// </summary>
    private void UnregisterListeners()
    {
        DB.DBManager.inst.DB_City.onDataChanged -= OnCityDataChanged;

        DB.DBManager.inst.DB_ZoneBorder.onCreated -= OnFortressBorderUpdated;
        DB.DBManager.inst.DB_ZoneBorder.onUpdated -= OnFortressBorderUpdated;
        DB.DBManager.inst.DB_AllianceFortress.onDataRemoved -= OnFortressDataRemoved;
        DB.DBManager.inst.DB_AllianceFortress.onDataUpdate -= OnFortressUpdated;
        DB.DBManager.inst.DB_AllianceHospital.onDataChanged -= OnHospitalDataChanged;
        DB.DBManager.inst.DB_AllianceBoss.onDataChanged -= OnBossDataChanged;
        DB.DBManager.inst.DB_AllianceTemple.onDataChanged -= OnTempleDataChanged;
    }


    /// <summary>
    /// Ignores a null record, and does nothing when the map data has no tile at the temple
    /// location.
    /// </summary>
    private void OnTempleDataChanged(DB.AllianceTempleData templeData)
    {
        if(templeData != null)
        {
            TileData tData = m_MapData.GetTileAt(templeData.Location);
            if (tData != null)
            {
                tData.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Looks up the city by id and refreshes effects and then UI of the PVP tile at its location;
    /// nothing happens when that tile is not present in the map data.
    /// </summary>
    private void OnCityDataChanged(long cityid)
    {
        DB.CityData city = DB.DBManager.inst.DB_City.Get(cityid);
        PVPTile pvpTile = m_MapData.GetPVPTile(city.cityLocation);
        if (pvpTile != null)
        {
            pvpTile.UpdateVFX();
            pvpTile.UpdateUI();
        }
    }

    /// <summary>
    /// Rebuilds the border mesh of the tile at the border location, for both created and updated
    /// border records.
    /// </summary>
    private void OnFortressBorderUpdated(DB.ZoneBorderData borderData)
    {
        TileData tData = m_MapData.GetTileAt(borderData.Location);
        if (tData != null)
        {
            tData.BuildZoneBorderMesh(borderData);
        }
    }

    /// <summary>
    /// Refreshes the UI of the tile at the fortress location, if that tile is present.
    /// </summary>
    void OnFortressUpdated(DB.AllianceFortressData fortressData)
    {
        TileData tData = m_MapData.GetTileAt(fortressData.Location);
        if (tData != null)
        {
            tData.UpdateUI();
        }
    }

    /// <summary>
    /// Refreshes the UI of the tile at the hospital location, if that tile is present.
    /// </summary>
    void OnHospitalDataChanged(DB.AllianceHospitalData hospitalData)
    {
        TileData tData = m_MapData.GetTileAt(hospitalData.Location);
        if (tData != null)
        {
            tData.UpdateUI();
        }
    }

    /// <summary>
    /// The bossData argument is not read; the tile refreshed is the one at the alliance portal's
    /// location, and nothing happens when there is no portal data or no tile there.
    /// </summary>
    void OnBossDataChanged(DB.AllianceBossData bossData)
    {
        DB.AlliancePortalData portalData = DB.DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();

        if (portalData != null)
        {
            TileData tData = m_MapData.GetTileAt(portalData.Location);
            if (tData != null)
            {
                tData.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Lets the tile at the removed fortress location handle the removal through OnDestroyFortress.
    /// </summary>
    void OnFortressDataRemoved(DB.AllianceFortressData fortressData)
    {
        TileData tData = m_MapData.GetTileAt(fortressData.Location);
        if (tData != null)
        {
            tData.OnDestroyFortress();
        }
    }

    /// <summary>
    /// Adds the march id to the tile returned by GetReferenceAt for the location; no-op when that
    /// returns null.
    /// </summary>
    public void AddAttacker(long marchId, Coordinate location)
    {
        TileData tData = m_MapData.GetReferenceAt(location);
        if (tData != null)
        {            
            tData.AddAttacker(marchId);
        }
    }

    /// <summary>
    /// Counterpart of AddAttacker, removing the march id from the same tile lookup.
    /// </summary>
    public void RemoveAttacker(long marchId, Coordinate location)
    {
        TileData tData = m_MapData.GetReferenceAt(location);
        if (tData != null)
        {
            tData.RemoveAttacker(marchId);
        }
    }
    /// <summary>
    /// Shows the kingdom loading spinner while the map data requests a block; OnEnterKingdomBlock
    /// hides it.
    /// </summary>
    void OnRequestKingdomBlock()
    {
        UI.UIManager.inst.publicHUD.KingdomSpin.SetActive(true);
    }

    /// <summary>
    /// Loads the march scene, hides the spinner half a second later if it is visible, marks the
    /// controller ready, and may show the first-time info popup.
    /// </summary>
    void OnEnterKingdomBlock()
    {
        GameEngine.Instance.marchSystem.LoadScene();
        if (UI.UIManager.inst.publicHUD.KingdomSpin.activeSelf)
        {
            Utils.ExecuteInSecs(0.5f, () =>
            {
                // Any exception from the delayed hide is swallowed, so a failed SetActive does not
                // escape the timer callback.
                try
                {
                    UI.UIManager.inst.publicHUD.KingdomSpin.SetActive(false);
                }
                catch { }
            });
        }
		
        m_Ready = true;

        // The info popup is shown at most once per PlayerPrefs store, and never while the tutorial
        // is running.
        if (!TutorialManager.Instance.IsRunning && !PlayerPrefs.HasKey(SHOW_KINGDOM_INFO))
        {                
            UI.UIManager.inst.OpenPopup("InfoKingdom", new InfoKingdom.Parameter());
            PlayerPrefs.SetInt(SHOW_KINGDOM_INFO, 1);
        }
    }

    /// <summary>
    /// Plays the attack click sound and opens the march dialog with the given type; it does no
    /// march slot check itself.
    /// </summary>
    public void Attack(Coordinate target, MarchAllocDlg.MarchType inMarchType)
    {
        AudioManager.Instance.PlaySound("sfx_kingdom_click_player_attack", false);
        UI.UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = target,
            marchType = inMarchType
        }, true, true, true);
    }

    /// <summary>
    /// Rejects the action when owned marches already fill the slots, e.g. 3 marches with 3 slots
    /// shows the max slot message and stops; otherwise maps the selected tile type to an attack
    /// march type.
    /// </summary>
    public void AttackCurTile()
    {
        if (DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }

        // Resource tiles and pit mines share gatherAttack, and wonders and wonder towers share
        // wonderAttack; tile types not listed do nothing.
        switch (Map.SelectedTile.TileType)
        {
            case TileType.City:
                Attack(Map.SelectedTile.Location, MarchAllocDlg.MarchType.cityAttack);
                break;
            case TileType.Camp:
                Attack(Map.SelectedTile.Location, MarchAllocDlg.MarchType.encampAttack);
                break;
            case TileType.Digsite:
                Attack(Map.SelectedTile.Location, MarchAllocDlg.MarchType.digAttack); break;
            case TileType.Resource1:
            case TileType.Resource2:
            case TileType.Resource3:
            case TileType.Resource4:
            case TileType.PitMine:
                Attack(Map.SelectedTile.Location, MarchAllocDlg.MarchType.gatherAttack);
                break;
            case TileType.AllianceFortress:
                Attack(Map.SelectedTile.Location, MarchAllocDlg.MarchType.fortressAttack);  
                break;
            case TileType.AllianceTemple:
                Attack(Map.SelectedTile.Location, MarchAllocDlg.MarchType.templeAttack);
                break;
            case TileType.Wonder:
            case TileType.WonderTower:
                Attack(Map.SelectedTile.Location, MarchAllocDlg.MarchType.wonderAttack);
                break;
        }
    }

    /// <summary>
    /// Opens the gather dialog for the target with no slot or level checks; GatherCurTile adds
    /// those.
    /// </summary>
    public void Gather(Coordinate target)
    {
        UI.UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = target,
            marchType = MarchAllocDlg.MarchType.gather
        }, true, true, true);
    }

    /// <summary>
    /// For alliance super mines, reads the config entry "stronghold_level_unlock_" plus the
    /// building's resource type and blocks gathering when that level is above the player's
    /// stronghold level, e.g. 15 against 12 shows a four second toast naming the required level; a
    /// missing entry skips this check, and the march slot check follows.
    /// </summary>
    public void GatherCurTile()
    {
        var data = DBManager.inst.DB_AllianceSuperMine.GetDataByCoordinate(Map.SelectedTile.Location);
        if (data != null)
        {
            var allianceBuild = ConfigManager.inst.DB_AllianceBuildings.Get(data.ConfigId);
            var globalResourceTypeStrongholdLimit =
                ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_" + allianceBuild.ResourceType);
            if (globalResourceTypeStrongholdLimit != null
                && globalResourceTypeStrongholdLimit.ValueInt > PlayerData.inst.CityData.mStronghold.mLevel)
            {
                var pamars = new Dictionary<string, string>();
                pamars["1"] = globalResourceTypeStrongholdLimit.ValueString;
                string content = I2.Loc.ScriptLocalization.GetWithPara("toast_resource_not_available_gather_description", pamars, true);
                UIManager.inst.toast.Show(content, null, 4.0f, true);
                return;
            }
        }
        if (DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }
        Gather(Map.SelectedTile.Location);
    }
    /// <summary>
    /// Passes the selected tile's location straight to Dig.
    /// </summary>
    public void DigCurTile()
    {
        Dig(Map.SelectedTile.Location);
    }

    /// <summary>
    /// Opens the march dialog with the dig march type for the given location.
    /// </summary>
    public void Dig(Coordinate location)
    {
        UI.UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = location,
            marchType = MarchAllocDlg.MarchType.dig
        }, true, true, true);
    }

    /// <summary>
    /// Opens the march dialog with the encamp march type for the target.
    /// </summary>
    public void Encamp(Coordinate target)
    {
        UI.UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = target,
            marchType = MarchAllocDlg.MarchType.encamp
        }, true, true, true);
    }

    public void EncampCurTile()
    {
        Encamp(Map.SelectedTile.Location);
    }

    /// <summary>
    /// Opens the alliance dialog with its selected index set to 1.
    /// </summary>
    public void OnInviteTeleport()
    {
        var param = new AllianceDlg.Parameter();
        param.selectedIndex = 1;
        UIManager.inst.OpenDlg("Alliance/AllianceDlg", param, true, true, true);
    }

    /// <summary>
    /// Opens the march dialog with the monster attack type; no slot check is made here.
    /// </summary>
    public void AttackMonster(Coordinate target)
    {
        UI.UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = target,
            marchType = MarchAllocDlg.MarchType.monsterAttack
        }, true, true, true);
    }

    /// <summary>
    /// Opens the march dialog with the mini wonder attack type; no slot check is made here.
    /// </summary>
    public void AttackMiniWonder(Coordinate target)
    {
        UI.UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = target,
            marchType = MarchAllocDlg.MarchType.miniWonderAttack
        }, true, true, true);
    }

    /// <summary>
    /// Picks the pit teleport mode when the player is in the pit and the normal advanced mode
    /// otherwise; the 0 and false arguments are the same in both branches.
    /// </summary>
    public void Teleport(Coordinate target)
    {
		if (PlayerData.inst.IsInPit)
			Map.EnterTeleportMode(target, TeleportMode.ADVANCE_PIT_TELEPORT, 0, false);
		else
			Map.EnterTeleportMode(target, TeleportMode.ADVANCE_TELEPORT, 0, false);
    }

    public void Teleport2CurTile()
    {
        Teleport(Map.SelectedTile.Location);
    }

    /// <summary>
    /// Builds the request from the selected tile's kingdom id and map coordinates and hands it to
    /// the force teleport popup, which calls UseKingdomTeleportCallBack on confirm.
    /// </summary>
    public void KingdomTeleport()
    {
        Coordinate location = Map.SelectedTile.Location;
        Hashtable request = new Hashtable();
        request["kingdom_id"] = location.K;
        request["map_x"] = location.X;
        request["map_y"] = location.Y;
        var popupParameter = new ForceTeleportPopup.Parameter();
        popupParameter.request = request;
		popupParameter.onConfirm = UseKingdomTeleportCallBack;
        UI.UIManager.inst.OpenPopup("Teleport/ForceTeleportPopup", popupParameter);
    }
    /// <summary>
    /// On success, marks the game for a deep restart; on failure nothing happens here.
    /// </summary>
    private void UseKingdomTeleportCallBack(bool ret,object orgData)
    {
        if(ret)
        {
            GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Deep);
        }
    }

    /// <summary>
    /// Enters teleport mode for returning to the home kingdom at the selected tile.
    /// </summary>
    public void KingdomTeleportBack()
    {
        Map.EnterTeleportMode(Map.SelectedTile.Location, TeleportMode.KINGDOM_TELEPORT_BACK, 0, false);
    }

    /// <summary>
    /// Only shows a warning box; the teleport itself runs in OnYseCallBack when the yes button is
    /// pressed.
    /// </summary>
    public void BeginnerTeleport()
    {
        Coordinate location = Map.SelectedTile.Location;
        MessageBoxWith2Buttons.Parameter mBoxPar = new MessageBoxWith2Buttons.Parameter();
        mBoxPar.title = ScriptLocalization.Get("id_uppercase_warning", true);
        mBoxPar.content = ScriptLocalization.Get("teleport_beginner_change_kingdom_description", true);
        mBoxPar.yes = ScriptLocalization.Get("id_uppercase_yes", true);
        mBoxPar.no = ScriptLocalization.Get("id_uppercase_no", true);
        mBoxPar.yesCallback = OnYseCallBack;
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", mBoxPar);
    }

    /// <summary>
    /// Reads the selected tile again at confirm time, so a selection changed while the box was open
    /// becomes the destination.
    /// </summary>
    private void OnYseCallBack()
    {
        Coordinate location = Map.SelectedTile.Location;
        Hashtable request = new Hashtable();
        request["kingdom_id"] = location.K;
        request["map_x"] = location.X;
        request["map_y"] = location.Y;
        // On success, marks a lite restart; on failure, reads errno from the returned Hashtable,
        // and a missing or non-numeric errno leaves the code at 0 and falls to the default branch.
        ItemBag.Instance.UseItem("item_beginnertele", request, (ret, orgData) =>
        {
            if (ret)
            {
                GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Lite);
            }
            else
            {
                Hashtable data = orgData as Hashtable;
                if (data != null && data.ContainsKey("errno"))
                {
                    var errorCode = 0;
                    int.TryParse(data["errno"].ToString(), out errorCode);
                    switch (errorCode)
                    {
                        // Only this error code opens the blocker; every other code ends without a
                        // message.
                        case 1400081:
                            UIManager.inst.ShowSystemBlocker("CommonBlocker", new CommonBlocker.Parameter()
                            {
                                type = CommonBlocker.CommonBlockerType.confirmation,
                                displayType = 11,
                                title = Utils.XLAT("exception_title"),
                                buttonEventText = Utils.XLAT("exception_button"),
                                descriptionText = string.Format(Utils.XLAT("exception_1400080"), 5),
                                buttonEvent = null,
                            });
                            break;
                        default:
                            break;
                    }
                }
            }
        }, 1);
    }

    /// <summary>
    /// Opens the rally dialog for the target with no checks; RallyCurTile does the checking.
    /// </summary>
    public void Rally(Coordinate target)
    {
		UI.UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = target,
            marchType = MarchAllocDlg.MarchType.startRally
        }, true, true, true);
    }

    /// <summary>
    /// Opens the rally dialog only when the player has a war_rally building above level 0, belongs
    /// to an alliance and has a free march slot; otherwise the march system's CanRally status for
    /// the tile is turned into a warning popup.
    /// </summary>
    public void RallyCurTile()
    {
        if (CityManager.inst.GetHighestBuildingLevelFor("war_rally") > 0 && PlayerData.inst.allianceId != 0
           && DBManager.inst.DB_March.marchOwner.Count < PlayerData.inst.playerCityData.marchSlot)
        {
            Rally(Map.SelectedTile.Location);
        }
        else
        {
            var status = GameEngine.Instance.marchSystem.CanRally(Map.SelectedTile.Location);
            UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
            {
                title = Utils.XLAT("id_uppercase_warning"),
                description = GameEngine.Instance.marchSystem.GetCheckTypeMsg(status)
            });
        }
    }

    /// <summary>
    /// Static, so it can run without a controller; returns silently when there is no portal data,
    /// and rallies at the portal's location with a fixed energy cost of 20.
    /// </summary>
    public static void RallyAllianceBoss()
    {
        var bossData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        if (bossData == null)
        {
            return;
        }

        // Unlike RallyCurTile, this path does not check the march slot count before opening the
        // dialog.
        if (CityManager.inst.GetHighestBuildingLevelFor("war_rally") > 0 && PlayerData.inst.allianceId != 0)
        {
            UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
            {
                location = bossData.Location,
                marchType = MarchAllocDlg.MarchType.startRabRally,
                energyCost = 20,
            }, true, true, true);
        }
        else
        {
            var status = GameEngine.Instance.marchSystem.CanRally(bossData.Location);
            UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
            {
                title = Utils.XLAT("id_uppercase_warning"),
                description = GameEngine.Instance.marchSystem.GetCheckTypeMsg(status)
            });
        }
    }

#region button event for raw bg
    /// <summary>
    /// Instance wrapper so a UI button can call the static RallyAllianceBoss.
    /// </summary>
    public void RallyToAllianceBoss()
    {
        RallyAllianceBoss();
    }
#endregion

    /// <summary>
    /// Picks the branch from Map.SelectedTile.TileType but uses target for every lookup, so callers
    /// must pass the selected tile's location or the two can disagree.
    /// </summary>
    public void Reinforce(Coordinate target)
    {
        if (DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }

        switch (Map.SelectedTile.TileType)
        {
            case TileType.City:
                UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                {
                    location = target, marchType = MarchAllocDlg.MarchType.reinforce
                }, true, true, true);
                break;
            case TileType.AllianceFortress:
                {
                    DB.AllianceFortressData data = DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(target);
                    // The dialog opens only after the fortress's maximum troop count has been
                    // loaded; a maximum of 0 gives desTroopCount -1, otherwise the remaining room,
                    // e.g. 1000 maximum with 600 present gives 400.
                    AllianceBuildUtils.LoadMaxTroopCount(data, () =>
                    {
                        UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                        {
                            location = target,
                            desTroopCount = (int)(data.MaxTroopsCount == 0 ? -1 : data.MaxTroopsCount - AllianceBuildUtils.GetCurrentTroopCount(data)),
                            marchType = MarchAllocDlg.MarchType.fortressReinforce
                        }, true, true, true);
                    });
                }
              
                break;
            case TileType.AllianceWarehouse:
                {
                    var warehouesData = DBManager.inst.DB_AllianceWarehouse.GetWarehouseDataByCoordinate(target);
                    if (warehouesData != null)
                    {
                        // Skipped entirely when no warehouse record is found at the target; the
                        // troop room is computed like the fortress branch but from the record's
                        // own CurrentTroopsCount.
                        AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount(target, TileType.AllianceWarehouse, () =>
                        {           
                            UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                            {
                                location = target,
                                desTroopCount = (int)(warehouesData.MaxTroopsCount == 0 ? -1 : warehouesData.MaxTroopsCount - warehouesData.CurrentTroopsCount),
                                marchType = MarchAllocDlg.MarchType.allianceCityBuild
                            }, true, true, true);
                        });
                    }
                }
                break;
            case TileType.AllianceSuperMine:
                {
                    var superMineData = DBManager.inst.DB_AllianceSuperMine.GetDataByCoordinate(target);
                    if (superMineData != null)
                    {
                        AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount(target, TileType.AllianceSuperMine, () =>
                        {
                            // A completed super mine gets the reinforce march type; any other
                            // state gets the build type.
                            UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                            {
                                location = target,
                                desTroopCount = (int)(superMineData.MaxTroopsCount == 0 ? -1 : superMineData.MaxTroopsCount - superMineData.CurrentTroopsCount),
                                marchType = superMineData.CurrentState == DB.AllianceSuperMineData.State.COMPLETE ? MarchAllocDlg.MarchType.allianceMineReinforce : MarchAllocDlg.MarchType.allianceMineBuild
                            }, true, true, true);
                        });
                    }
                }
                break;
            case TileType.AlliancePortal:
                {
                    var portalData = DBManager.inst.DB_AlliancePortal.GetDataByCoordinate(target);
                    if (portalData != null)
                    {
                        AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount(target, TileType.AlliancePortal,
                            () =>
                            {
                                // Portals reuse the alliance mine reinforce and build march types,
                                // chosen by whether the portal is complete.
                                UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                                {
                                    location = target,
                                    desTroopCount = (int)(portalData.MaxTroopsCount == 0 ? -1 : portalData.MaxTroopsCount - portalData.CurrentTroopsCount),
                                    marchType = portalData.CurrentState == DB.AlliancePortalData.State.COMPLETE ? MarchAllocDlg.MarchType.allianceMineReinforce : MarchAllocDlg.MarchType.allianceMineBuild
                                }, true, true, true);
                            });
                    }
                }
                break;
            case TileType.AllianceHospital:
                {
                    var hospitalData = DBManager.inst.DB_AllianceHospital.GetDataByCoordinate(target);
                    if (hospitalData != null)
                    {
                        AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount(target, TileType.AllianceHospital, () =>
                        {
                            // Hospitals also reuse the alliance mine reinforce and build march
                            // types, chosen by whether the hospital is complete.
                            UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                            {
                                location = target,
                                desTroopCount = (int)(hospitalData.MaxTroopsCount == 0 ? -1 : hospitalData.MaxTroopsCount - hospitalData.CurrentTroopsCount),
                                marchType = hospitalData.CurrentState == DB.AllianceHospitalData.State.COMPLETE ? MarchAllocDlg.MarchType.allianceMineReinforce : MarchAllocDlg.MarchType.allianceMineBuild
                            }, true, true, true);
                        });
                    }
                }
                break;
            case TileType.AllianceTemple:
                {
                    var templeData = DBManager.inst.DB_AllianceTemple.GetDataByCoordinate(target);
                    if (templeData != null)
                    {
                        AllianceBuildUtils.LoadAllianceBuildingMaxTroopCount(target, TileType.AllianceTemple, () =>
                        {
                            // Temples always get the temple reinforce type, with the same room
                            // calculation as the other alliance buildings.
                            UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                            {
                                location = target,
                                desTroopCount = (int)(templeData.MaxTroopsCount == 0 ? -1 : templeData.MaxTroopsCount - templeData.CurrentTroopsCount),
                                marchType = MarchAllocDlg.MarchType.templeReinforce
                            }, true, true, true);
                        });
                    }
                }
                break;
            // Asks the server for the wonder's capacity before opening the dialog; the dialog
            // opens even when the request fails, using whatever maximum the wonder data already
            // holds.
            case TileType.Wonder:
                var tileData = m_MapData.GetReferenceAt(target);
                var param = new Hashtable();
                param.Add("world_id", tileData.WonderData.WORLD_ID);
                RequestManager.inst.SendRequest("wonder:getWonderCapacity", param, (arg1, arg2) =>
                {
                    if (arg1)
                    {
                        var setParam = arg2 as Hashtable;
                        string capacity = string.Empty;
                        if (setParam != null && setParam.ContainsKey("capacity"))
                        {
                            capacity = setParam["capacity"].ToString();
                        }

                        // A capacity that parses overwrites the maximum and a negative result is
                        // clamped to 0, e.g. "-5" becomes 0 and gives desTroopCount -1, while
                        // "5000" with 3200 present gives 1800; a capacity that does not parse
                        // leaves the old maximum.
                        if (tileData.WonderData != null && !string.IsNullOrEmpty(capacity))
                        {
                            int cap = 0;
                            if (int.TryParse(capacity, out cap))
                            {
                                tileData.WonderData.MaxTroopsCount = cap;
                            }

                            if (tileData.WonderData.MaxTroopsCount < 0)
                            {
                                tileData.WonderData.MaxTroopsCount = 0;
                            }
                        }
                    }

                    UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                    {
                        location = target, 
                        desTroopCount = (int)(tileData.WonderData.MaxTroopsCount == 0 ? -1 : tileData.WonderData.MaxTroopsCount - tileData.WonderData.CurrentTroopsCount),
                        marchType = MarchAllocDlg.MarchType.wonderReinforce
                    }, true, true, true);
                }, true);
                break;
            // Same flow as the wonder branch, with the tower id added to the capacity request.
            case TileType.WonderTower:
                var towerTileData = m_MapData.GetReferenceAt(target);
                var towerParam = new Hashtable();
                towerParam.Add("world_id", towerTileData.WonderTowerData.WORLD_ID);
                towerParam.Add("tower_id", towerTileData.WonderTowerData.TOWER_ID);
                RequestManager.inst.SendRequest("wonder:getWonderCapacity", towerParam, (arg1, arg2) =>
                {
                    if (arg1)
                    {
                        var setParam = arg2 as Hashtable;
                        string capacity = string.Empty;
                        if (setParam != null && setParam.ContainsKey("capacity"))
                        {
                            capacity = setParam["capacity"].ToString();
                        }

                        if (towerTileData.WonderTowerData != null && !string.IsNullOrEmpty(capacity))
                        {
                            int cap = 0;
                            if (int.TryParse(capacity, out cap))
                            {
                                towerTileData.WonderTowerData.MaxTroopsCount = cap;
                            }

                            if (towerTileData.WonderTowerData.MaxTroopsCount < 0)
                            {
                                towerTileData.WonderTowerData.MaxTroopsCount = 0;
                            }
                        }
                    }

                    UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
                    {
                        location = target,
                        desTroopCount = (int)(towerTileData.WonderTowerData.MaxTroopsCount == 0 ? -1 : towerTileData.WonderTowerData.MaxTroopsCount - towerTileData.WonderTowerData.CurrentTroopsCount),
                        marchType = MarchAllocDlg.MarchType.wonderReinforce
                    }, true, true, true);
                }, true);
                break;
            // Tile types not listed open no dialog.
            default:
                break;
        }
    }

    /// <summary>
    /// Checks march slots before calling Reinforce, which repeats the same check.
    /// </summary>
    public void ReinforceCurTile()
    {
        if (DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }
        Reinforce(Map.SelectedTile.Location);
    }

    /// <summary>
    /// After the slot check, opens the occupy dialog for the selected tile's location.
    /// </summary>
    public void OccupyWonder()
    {
        if (DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }

        UI.UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            location = Map.SelectedTile.Location,
            marchType = MarchAllocDlg.MarchType.wonderOccupy
        }, true, true, true);
    }
	
    /// <summary>
    /// Recalls the march recorded on the selected tile.
    /// </summary>
    public void RecallFromCurTile()
    {
        long marchId = Map.SelectedTile.MarchID;
        GameEngine.Instance.marchSystem.Recall(marchId);
    }

    /// <summary>
    /// Finds the player's own troop at the selected alliance building or wonder and recalls it;
    /// each type reads the troop id from a different place, and nothing happens when the record is
    /// missing or the type is not listed.
    /// </summary>
    public void RecallFromCurFortress()
    {
        switch (Map.SelectedTile.TileType)
        {
            case TileType.AllianceFortress:
                {
                    var data = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(Map.SelectedTile.Location);
                    if (data != null)
                    {
                        // Fortress records get the troop id through AllianceBuildUtils, while the
                        // other branches read an id field from the record.
                        var marchId = AllianceBuildUtils.GetMyTroopId(data);
                        GameEngine.Instance.marchSystem.Recall(marchId);
                    }
                }
                break;
            case TileType.AllianceWarehouse:
                {
                    var data = DBManager.inst.DB_AllianceWarehouse.GetWarehouseDataByCoordinate(Map.SelectedTile.Location);
                    if (data != null)
                    {
                        var marchId = data.MyTroopId;
                        GameEngine.Instance.marchSystem.Recall(marchId);
                    }
                }
                break;
            case TileType.AllianceSuperMine:
                {
                    var data = DBManager.inst.DB_AllianceSuperMine.GetDataByCoordinate(Map.SelectedTile.Location);
                    if (data != null)
                    {
                        // Super mines expose their troop through CurrentTroopId rather than
                        // MyTroopId.
                        var marchId = data.CurrentTroopId;
                        GameEngine.Instance.marchSystem.Recall(marchId);
                    }
                }
                break;
            case TileType.AllianceHospital:
                {
                    var data = DBManager.inst.DB_AllianceHospital.GetDataByCoordinate(Map.SelectedTile.Location);
                    if (data != null)
                    {
                        var marchId = data.MyTroopId;
                        GameEngine.Instance.marchSystem.Recall(marchId);
                    }
                }
                break;
            case TileType.AllianceTemple:
                {
                    // Temples are looked up by X and Y only; the kingdom part of the location is
                    // not passed.
                    var data = DBManager.inst.DB_AllianceTemple.Get(Map.SelectedTile.Location.X, Map.SelectedTile.Location.Y);
                    if (data != null)
                    {
                        var marchId = data.MyTroopId;
                        GameEngine.Instance.marchSystem.Recall(marchId);
                    }
                }
                break;
            case TileType.Wonder:
                {
                    // Wonder and tower data come from the selected tile itself, not from a
                    // database table.
                    var data = Map.SelectedTile.WonderData;
                    if (data != null)
                    {
                        var marchId = data.MyTroopId;
                        GameEngine.Instance.marchSystem.Recall(marchId);
                    }
                }
                break;
            case TileType.WonderTower:
                {
                    var data = Map.SelectedTile.WonderTowerData;
                    if (data != null)
                    {
                        var marchId = data.MyTroopId;
                        GameEngine.Instance.marchSystem.Recall(marchId);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Closes the current dialog before starting the scout march at the target.
    /// </summary>
    public void Scout(Coordinate target)
    {
        UI.UIManager.inst.CloseDlg(null);
        GameEngine.Instance.marchSystem.StartScout(target);
    }

    /// <summary>
    /// Passes the map data to the confirm dialog together with the target location.
    /// </summary>
    public void OpenScoutDlg(Coordinate target)
    {
        UI.UIManager.inst.OpenDlg("scoutConfirmDlg", new ScoutConfirmDlg.Parameter()
            {
                targetLocation = target,
                mapData = m_MapData
            }, true, true, true);
    }

    /// <summary>
    /// Opens the scout confirmation for the selected tile's location.
    /// </summary>
    public void ScoutCurTile()
    {
        OpenScoutDlg(Map.SelectedTile.Location);
    }

    /// <summary>
    /// Shows the march detail popup for the march recorded on the selected tile.
    /// </summary>
    public void ViewMyEncamp()
    {
        UI.UIManager.inst.OpenPopup("MarchDetailPopUp", new MarchDetailPopUp.Parameter()
        {
            marchId = Map.SelectedTile.MarchID
        });
    }

    /// <summary>
    /// Recalls the selected tile's march, the same call RecallFromCurTile makes.
    /// </summary>
    public void RecallMyEncamp()
    {
        GameEngine.Instance.marchSystem.Recall(Map.SelectedTile.MarchID);
    }

    /// <summary>
    /// Uses the tile held by KingdomTouchCircle rather than Map.SelectedTile; the resource dialog
    /// opens only for a march owned by this player that is gathering, and every other case,
    /// including no march, opens the kingdom info popup.
    /// </summary>
    public void OnShowTileInfo()
    {
        TileData tData = m_MapData.GetTileAt(KingdomTouchCircle.Instance.Para.tData.Location);

        DB.MarchData march = DB.DBManager.inst.DB_March.Get(tData.MarchID);
        if (march == null || march.ownerUid != PlayerData.inst.uid || (march != null && march.state != DB.MarchData.MarchState.gathering))
        {
            UI.UIManager.inst.OpenPopup("InfoKingdom", new InfoKingdom.Parameter());
        }
        else
        {
            UIManager.inst.OpenDlg("ResourceInfoDlg", new ResourceTileDlg.Parameter()
            {
                location = KingdomTouchCircle.Instance.Para.tData.Location,
            }, true, true, true);
        }
    }

    /// <summary>
    /// Opens the help popup with the help_treasure_map entry.
    /// </summary>
    public void OnDigsiteInfo()
    {
        UI.UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter(){ id = "help_treasure_map"});
    }

    /// <summary>
    /// The switch to city mode is passed as the callback to CoverCloud rather than made directly.
    /// </summary>
    private void ShowCity()
    {
        UIManager.inst.Cloud.CoverCloud(() =>
        {
            GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
            return;
        });
    }
}
