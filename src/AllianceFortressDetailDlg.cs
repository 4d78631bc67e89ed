/*
 * Shows the detail dialog for one alliance fortress tile. On open it takes the fortress record and
 * coordinate from its Parameter and centres the PVP map on that tile. It then loads the troop cap,
 * and only in that load's callback does UpdateUI fill the info panel, the slot list, the title,
 * the state hint and the demolish button. While open it listens to the fortress table: updates
 * with the same fortressId redraw it, and a removal, or a fortress no longer found at the
 * coordinate, closes it. Demolishing goes through a confirmation box and then a map request built
 * from the fortress location.
 */
using UI;
using UnityEngine;
using System.Text;
using I2.Loc;
public class AllianceFortressDetailDlg : Dialog
{
    /// <summary>
    /// Carries the fortress record and its map coordinate into OnOpen, which copies both into
    /// fields.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public DB.AllianceFortressData allianceFrotressData;
        public Coordinate cor;
    }

    public AllianceFortressInfo info;
    public AllianceFortressSlotContainer container;

    public UILabel title;
    public UILabel hint;
    public UIWidget m_FocusTarget;
    public UIButton demolishBtn;

    private Coordinate fortressCor;
    private DB.AllianceFortressData allianceFrotressData;

    /// <summary>
    /// Set when Unity destroys the object, so a LoadMaxTroopCount callback that arrives after that
    /// returns at once in UpdateUI instead of touching destroyed widgets.
    /// </summary>
    private bool isDestroy;
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // A missing or differently typed parameter gives null here, so the fields keep whatever
        // they held before.
        Parameter p = orgParam as Parameter;
        if (p!= null)
        {
            allianceFrotressData = p.allianceFrotressData;
            fortressCor = p.cor;
        }


        //GotoTile
        Vector3 position = PVPMapData.MapData.ConvertTileKXYToWorldPosition(fortressCor);
        PVPSystem.Instance.Map.FocusTile(position, m_FocusTarget, 0f);

        UIManager.inst.CloseKingdomTouchCircle();

        // Only members of the fortress's own alliance send the getAllianceMemberInfo request. Both
        // branches then load the maximum troop count and draw the UI only in its callback, so no
        // data is shown until that load completes.
        if (PlayerData.inst.allianceId == allianceFrotressData.allianceId)
        {
            System.Collections.Hashtable para = new System.Collections.Hashtable();
            para["alliance_id"] = PlayerData.inst.allianceId;
            MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(para, null, true);

            AllianceBuildUtils.LoadMaxTroopCount(allianceFrotressData, () =>
            {
                UpdateUI();
            });
        }
        else
        {
            AllianceBuildUtils.LoadMaxTroopCount(allianceFrotressData, () =>
            {
                UpdateUI();
            });
        }

        // Handlers are added on every open and removed again in OnClose, so each open subscribes
        // exactly once.
        AddEventHandler();
    }

    void OnDestroy()
    {
        isDestroy = true;
    }
    /// <summary>
    /// Clearing the child panels drops the info panel's per-second tick and destroys the slot rows;
    /// then the fortress events are unsubscribed.
    /// </summary>
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Clear();
        RemoveEventHandler();
    }

    public void OnCloseHandler()
    {
        UIManager.inst.CloseDlg(null);
    }

    private void Clear()
    {
        info.Clear();
        container.Clear();
    }

    /// <summary>
    /// The coordinate lookup is only a presence check: if the fortress is gone the dialog closes,
    /// otherwise drawing uses the stored allianceFrotressData.
    /// </summary>
    private void UpdateUI()
    {
        if (isDestroy)
        {
            return;
        }

        if (DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(fortressCor) == null)
        {
            OnCloseHandler();
            return;
        }
        info.SeedData(fortressCor, allianceFrotressData);
        container.SetData(allianceFrotressData);
        title.text = GetTitle();//基础信息
        hint.text = GetHintByState(allianceFrotressData.State);
        UpdateDemolishBtnState();
    }

    /// <summary>
    /// Builds a title such as "(ABC)Fort Name": the alliance acronym in parentheses if that
    /// alliance is cached, followed by the translated building name if its config exists. Either
    /// part may be absent.
    /// </summary>
    private string GetTitle()
    {
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(allianceFrotressData.allianceId);
        StringBuilder sb = new StringBuilder();
        if (allianceData != null)
        {
            sb.Append("(" + allianceData.allianceAcronym + ")");
        }

        var buildInfo = ConfigManager.inst.DB_AllianceBuildings.Get(allianceFrotressData.ConfigId);
        if (buildInfo != null)
        {
            sb.Append(Utils.XLAT(buildInfo.BuildName));
        }
        
        return sb.ToString();
    }


    /// <summary>
    /// Only a member of the fortress's alliance who also has demolish rights gets an enabled
    /// button; every other player sees it disabled.
    /// </summary>
    private void UpdateDemolishBtnState()
    {
        bool isEnabled = false;
        if (PlayerData.inst.allianceId == allianceFrotressData.allianceId)
        {
            isEnabled = AllianceBuildUtils.HasRightToDemolish();
        }
        else
        {
           isEnabled = false;
        }

        demolishBtn.isEnabled = isEnabled;
    }

    #region Events
    private void AddEventHandler()
    {
        DB.DBManager.inst.DB_AllianceFortress.onDataUpdate += OnFortressUpdated;
        DB.DBManager.inst.DB_AllianceFortress.onDataRemoved += OnFortressRemoved;
    }

    private void OnFortressRemoved(DB.AllianceFortressData fortressData)
    {
        // Matches on fortressId, so removal events for other fortresses are ignored.
        if(allianceFrotressData.fortressId == fortressData.fortressId)
        {
            OnCloseHandler();
        }
    }

    private void RemoveEventHandler()
    {
        DB.DBManager.inst.DB_AllianceFortress.onDataUpdate -= OnFortressUpdated;
        DB.DBManager.inst.DB_AllianceFortress.onDataRemoved -= OnFortressRemoved;
    }
    /// <summary>
    /// Same fortressId filter as removal; a matching update redraws the whole dialog through
    /// UpdateUI.
    /// </summary>
    private void OnFortressUpdated(DB.AllianceFortressData fortressData)
    {
        if(allianceFrotressData.fortressId == fortressData.fortressId)
        {
            UpdateUI();
        }
    }
    #endregion

    //Utils
    #region Hint
    private string GetHintByState(string sts)
    {
        string text = string.Empty;
        string name = string.Empty;

        // Players from another alliance get the same demolish tip whatever the fortress state.
        if(allianceFrotressData.allianceId != PlayerData.inst.allianceId)
        {
            text = ScriptLocalization.Get("alliance_fort_troop_demolish_tip", true);
            return text;
        }

        // building and repairing share one tip, and so do unComplete and broken; any other state
        // passes string.Empty to the lookup.
        switch (allianceFrotressData.State)
        {
            case "building"://正在建造中
            case "repairing"://正在修复中
                name = "alliance_fort_troop_construction_speed_tip";
                break;
            case "unDefend"://未驻防
                name = "alliance_fort_troop_garrison_tip";
                break;
            case "defending"://正在驻防中
                name = "alliance_fort_troop_hospital_tip";
                break;
            case "unComplete"://未完工
            case "broken"://已被破坏完工
                name = "alliance_fort_troop_repair_tip";
                break;
            case "demolishing"://正在拆除中
                name = "alliance_fort_troop_recapture_tip";
                break;
            default:
                name = string.Empty;
                break;
        }
        text = ScriptLocalization.Get(name, true);
        return text;
    }
    #endregion

    #region UI Event
    /// <summary>
    /// Returns silently if the building config is missing. Otherwise it shows a yes/no box with the
    /// translated building name inserted into the description's format placeholder, and
    /// ConfirmDemolish runs on yes.
    /// </summary>
    public void OnDemolishBtnClicked()
    {
        var config = ConfigManager.inst.DB_AllianceBuildings.Get(allianceFrotressData.ConfigId);
        if (config == null)
        {
            return;
        }

        var buildingType = ScriptLocalization.Get(config.BuildName, true);

        var content = string.Format(ScriptLocalization.Get("alliance_buildings_confirm_demolish_description", true), buildingType);
        var title = ScriptLocalization.Get("alliance_buildings_confirm_placement_button", true);
        var okText = ScriptLocalization.Get("id_uppercase_confirm", true);
        var cancelText = ScriptLocalization.Get("id_uppercase_cancel", true);
        UIManager.inst.ShowConfirmationBox(title, content, okText, cancelText, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmDemolish, null, null);
    }


  

    /// <summary>
    /// Sends the fortress's k, x and y location to Map:takeBackAllianceFortress with no callback
    /// and closes the dialog without waiting for the reply.
    /// </summary>
    private void ConfirmDemolish()
    {
        System.Collections.Hashtable table = new System.Collections.Hashtable();

        table["k"] = allianceFrotressData.Location.K;
        table["x"] = allianceFrotressData.Location.X;
        table["y"] = allianceFrotressData.Location.Y;

        MessageHub.inst.GetPortByAction("Map:takeBackAllianceFortress").SendRequest(table, null, true);

        OnCloseButtonPress();
    }
    #endregion
}
