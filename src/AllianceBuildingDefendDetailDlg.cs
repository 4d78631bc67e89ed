/*
 * Shows a detail dialog for one alliance building on the map (warehouse, super mine, portal,
 * hospital or temple), chosen by coordinate and tile type. OnOpen stores both and focuses the
 * camera on the tile. It then fills the UI and subscribes to the database table that matches the
 * tile type, plus the once-per-second oscillator tick. Update events for the same coordinate
 * rebuild the whole view, remove events close the dialog, and the tick recomputes only the info
 * block. OnClose clears the child widgets and unsubscribes, so tileType must not change between
 * opening and closing or the wrong handlers are detached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DB;
using UI;
using UnityEngine;

public class AllianceBuildingDefendDetailDlg : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        /// <summary>
        /// Map coordinate of the building; it selects the tile data, matches database events by
        /// Location, and its K, X and Y parts are posted on demolish.
        /// </summary>
        public Coordinate cor;
        /// <summary>
        /// Selects which building data, database table, hint key and take-back action the dialog
        /// uses.
        /// </summary>
        public TileType type;
    }

    public AllianceBuildingConstructInfo info;
    public AllianceBuildingConstructSlotContainer container;
    public UILabel title;
    public UILabel hint;
    public UIWidget m_FocusTarget;
    public UIButton demolishBtn;

    private Coordinate allianceBuildingCoor;
    private TileType tileType;
    /// <summary>
    /// Set from Unity's OnDestroy; UpdateUI returns early once it is true, so an update event
    /// arriving after destruction does not touch the widgets.
    /// </summary>
    private bool isDestroy;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter parameter = orgParam as Parameter;
        // When the parameter is missing or of another type, the coordinate and tile type from an
        // earlier opening, or their defaults, stay in use.
        if (parameter != null)
        {
            allianceBuildingCoor = parameter.cor;
            tileType = parameter.type;
        }
        Vector3 worldPos = PVPMapData.MapData.ConvertTileKXYToWorldPosition(allianceBuildingCoor);
        PVPSystem.Instance.Map.FocusTile(worldPos, m_FocusTarget);
        UIManager.inst.CloseKingdomTouchCircle();
        // The UI is filled before subscribing, and AddEventHandler reads tileType, so both must
        // come after the parameter is copied.
        UpdateUI();
        AddEventHandler();
    }

    void OnDestroy()
    {
        isDestroy = true;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
        // RemoveEventHandler picks the table from tileType, so it detaches the same pair
        // AddEventHandler attached only while tileType is unchanged since OnOpen.
        RemoveEventHandler();
    }

    public void OnCloseHandler()
    {
        UIManager.inst.CloseDlg();
    }

    private void Clear()
    {
        info.Clear();
        container.Clear();
    }

    private void UpdateUI()
    {
        if (isDestroy)
        {
            return;
        }
        UpdateInfoData();
        // March ids for the building's tile feed the slot container; true is passed here where the
        // gather dialog passes false for the same argument.
        List<long> marchIds = AllianceBuildUtils.GetAllianceBuildingMarchData(tileType, allianceBuildingCoor);
        container.SetData(marchIds, true);
        title.text = GetTitle();

        hint.text = GetHintByTileType(tileType);

        UpdateDemolishBtnState();
    }

    private void UpdateInfoData()
    {
        // Stays 0 for any tile type the switch does not list, and that 0 is then passed to both
        // durability lookups.
        int configId = 0;
        // Each case reads the config id from the data object that matches the tile type on the
        // tile at this coordinate.
        TileData tileData = PVPMapData.MapData.GetReferenceAt(allianceBuildingCoor);
        switch (tileType)
        {
            case TileType.AllianceWarehouse:
                configId = tileData.WareHouseData.ConfigId;
                break;
            case TileType.AllianceSuperMine:
                configId = tileData.SuperMineData.ConfigId;
                break;
            case TileType.AlliancePortal:
                configId = tileData.PortalData.ConfigId;
                break;
            case TileType.AllianceHospital:
                configId = tileData.HospitalData.ConfigId;
                break;
            case TileType.AllianceTemple:
                configId = tileData.TempleData.ConfigId;
                break;
        }

        string state = AllianceBuildUtils.GetAllianceBuildingStateString(allianceBuildingCoor, tileType);
        // Built as current over full, for example 350 and 1000 give "350/1000".
        string durability = AllianceBuildUtils.CalcMyAllianceBuildingDurability(configId)
                            + "/" + AllianceBuildUtils.GetFullDurability(configId);
        // Same pattern for troops: 3 current and 5 maximum give "3/5".
        string count = AllianceBuildUtils.GetAllianceBuildingCurrentTroopCount(allianceBuildingCoor, tileType)
                       + "/" + AllianceBuildUtils.GetAllianceBuildingMaxTroopCount(allianceBuildingCoor, tileType);

        var infoData = new AllianceBuildingConstructInfo.InfoData();
        // Entries are added in the order state, durability, troop count.
        infoData.content.Add(state);
        infoData.content.Add(durability);
        infoData.content.Add(count);
        int remainingTime = AllianceBuildUtils.GetBuildingJobRemainedTime(allianceBuildingCoor, tileType);
        // A positive remaining job time turns the timer on with that value; zero or negative turns
        // it off.
        if (remainingTime > 0)
        {
            infoData.showtime = true;
            infoData.remaintime = remainingTime;
        }
        else
        {
            infoData.showtime = false;
        }
        info.SeedData(infoData);
    }
    private void AddEventHandler()
    {
        // Subscribes to the update and remove events of the one table that matches tileType; an
        // unlisted tile type subscribes to no table and gets only the tick.
        switch (tileType)
        {
            case TileType.AllianceWarehouse:
                DBManager.inst.DB_AllianceWarehouse.onDataUpdate += OnWareHouseUpdated;
                DBManager.inst.DB_AllianceWarehouse.onDataRemove += OnWareHouseRemoved;
                break;
            case TileType.AllianceSuperMine:
                DBManager.inst.DB_AllianceSuperMine.onDataUpdate += OnSuperMineUpdated;
                DBManager.inst.DB_AllianceSuperMine.onDataRemove += OnSuperMineRemoved;
                break;
            case TileType.AlliancePortal:
                DBManager.inst.DB_AlliancePortal.onDataUpdate += OnPortalUpdated;
                DBManager.inst.DB_AlliancePortal.onDataRemove += OnPortalRemoved;
                break;
            case TileType.AllianceHospital:
                DBManager.inst.DB_AllianceHospital.onDataUpdate += OnHospitalUpdated;
                DBManager.inst.DB_AllianceHospital.onDataRemove += OnHospitalRemoved;
                break;
            case TileType.AllianceTemple:
                DBManager.inst.DB_AllianceTemple.onDataUpdate += OnTempleUpdated;
                DBManager.inst.DB_AllianceTemple.onDataRemoved += OnTempleRemoved;
                break;
        }

        // The per-second tick calls Process, which rebuilds only the info block so the remaining
        // time is recomputed each second.
        Oscillator.Instance.secondEvent += Process;
    }

    private void RemoveEventHandler()
    {
        switch (tileType)
        {
            case TileType.AllianceWarehouse:
                DBManager.inst.DB_AllianceWarehouse.onDataUpdate -= OnWareHouseUpdated;
                DBManager.inst.DB_AllianceWarehouse.onDataRemove -= OnWareHouseRemoved;
                break;
            case TileType.AllianceSuperMine:
                DBManager.inst.DB_AllianceSuperMine.onDataUpdate -= OnSuperMineUpdated;
                DBManager.inst.DB_AllianceSuperMine.onDataRemove -= OnSuperMineRemoved;
                break;
            case TileType.AlliancePortal:
                DBManager.inst.DB_AlliancePortal.onDataUpdate -= OnPortalUpdated;
                DBManager.inst.DB_AlliancePortal.onDataRemove -= OnPortalRemoved;
                break;
            case TileType.AllianceHospital:
                DBManager.inst.DB_AllianceHospital.onDataUpdate -= OnHospitalUpdated;
                DBManager.inst.DB_AllianceHospital.onDataRemove -= OnHospitalRemoved;
                break;
            case TileType.AllianceTemple:
                DBManager.inst.DB_AllianceTemple.onDataUpdate -= OnTempleUpdated;
                DBManager.inst.DB_AllianceTemple.onDataRemoved -= OnTempleRemoved;
                break;
        }
        // The tick is detached only when the oscillator is available, so closing does not reach
        // for Oscillator.Instance when it is not.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= Process;
        }

    }

    /// <summary>
    /// Tick handler; the time argument is ignored and the info data is recomputed from scratch.
    /// </summary>
    private void Process(int time)
    {
        UpdateInfoData();
    }

    private void OnWareHouseRemoved(AllianceWareHouseData obj)
    {
        // Remove events fire for any building in the table, so only one whose Location equals this
        // dialog's coordinate closes it.
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            OnCloseHandler();
        }
    }

    private void OnWareHouseUpdated(AllianceWareHouseData obj)
    {
        // A change at this coordinate rebuilds the whole view: info, march slots, title, hint and
        // button state.
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            UpdateUI();
        }
    }
    private void OnSuperMineRemoved(AllianceSuperMineData obj)
    {
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            OnCloseHandler();
        }
    }

    private void OnSuperMineUpdated(AllianceSuperMineData obj)
    {
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            UpdateUI();
        }
    }
    private void OnPortalRemoved(AlliancePortalData obj)
    {
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            OnCloseHandler();
        }
    }

    private void OnPortalUpdated(AlliancePortalData obj)
    {
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            UpdateUI();
        }
    }

    private void OnHospitalRemoved(AllianceHospitalData obj)
    {
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            OnCloseHandler();
        }
    }

    private void OnHospitalUpdated(AllianceHospitalData obj)
    {
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            UpdateUI();
        }
    }

    private void OnTempleUpdated(AllianceTempleData obj)
    {
        if (allianceBuildingCoor.Equals(obj.Location))
        {
            UpdateUI();
        }
    }

    void OnTempleRemoved(AllianceTempleData data)
    {
        if (allianceBuildingCoor.Equals(data.Location))
        {
            OnCloseHandler();
        }
    }

    private string GetHintByTileType(TileType tileType)
    {
        string hint = string.Empty;
        string textId = string.Empty;
        // Maps the tile type to a localization key; super mine and portal share one key, and
        // hospital, like any unlisted type, takes the default branch with an empty key.
        switch (tileType)
        {
            case TileType.AllianceWarehouse:
                textId = "alliance_storehouse_resources_tip";
                break;
            case TileType.AllianceSuperMine:
                textId = "alliance_resource_building_gather_speed_tip";
                break;
            case TileType.AlliancePortal:
                textId = "alliance_resource_building_gather_speed_tip";
                break;
            case TileType.AllianceTemple:
                textId = "alliance_fort_troop_hospital_tip";
                break;
            default:
                textId = string.Empty;
                break;
        }

        hint = I2.Loc.ScriptLocalization.Get(textId);
        return hint;
    }

    public void OnDemolishBtnClicked()
    {
        // The building name is used as a localization key here and inserted into the confirmation
        // text through string.Format.
        string name = AllianceBuildUtils.GetAllianceBuildingName(tileType, allianceBuildingCoor);
        string buildName = I2.Loc.ScriptLocalization.Get(name);
        string description = string.Format(I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_demolish_description"), buildName);
        string title = I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_placement_button");
        string buttonOK = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        string buttonCancel = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel");
        // ConfirmDemolish is passed as the callback of the confirmation box.
        UIManager.inst.ShowConfirmationBox(title, description, buttonOK, buttonCancel, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmDemolish);
    }

    #region NetMethod

    private string GetTitle()
    {
        // Looks up the current player's alliance; without it the title is just the building name,
        // otherwise the acronym comes first in parentheses, e.g. ABC and Depot give "(ABC)Depot"
        // with no space.
        AllianceData data = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        StringBuilder titleBuilder = new StringBuilder();
        if (data != null)
        {
            titleBuilder.Append("(" + data.allianceAcronym + ")");
        }
        string tileName = AllianceBuildUtils.GetAllianceBuildingName(tileType, allianceBuildingCoor);
        titleBuilder.Append(tileName);
        return titleBuilder.ToString();
    }

    private void UpdateDemolishBtnState()
    {
        // Enabled when either rank check in Utils returns true, disabled otherwise; recomputed on
        // every UpdateUI.
        bool isEnable = Utils.IsR5Member() || Utils.IsR4Member();
        demolishBtn.isEnabled = isEnable;
    }

    private void ConfirmDemolish()
    {
        Hashtable postData = new Hashtable();
        postData["k"] = allianceBuildingCoor.K;
        postData["x"] = allianceBuildingCoor.X;
        postData["y"] = allianceBuildingCoor.Y;
        // Temples use their own take-back action; every other tile type uses the general alliance
        // building action.
        switch (tileType)
        {
            case TileType.AllianceTemple:
                MessageHub.inst.GetPortByAction("Map:takeBackAllianceTemple").SendRequest(postData, null);
                break;
            default:
                MessageHub.inst.GetPortByAction("Map:takeBackAllianceBuilding").SendRequest(postData, null);
                break;
        }
        // The request goes out with a null callback and the dialog closes at once, without waiting
        // for the server's reply.
        OnCloseButtonPress();
    }

    #endregion
}
