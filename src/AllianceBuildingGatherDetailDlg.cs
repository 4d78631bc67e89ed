/*
 * Shows a detail dialog for one alliance super mine, identified by a coordinate and a building
 * config id passed in. OnOpen focuses the tile, fills the UI and subscribes, and OnClose clears
 * widgets and unsubscribes, in the same order as the defend dialog. Here the tile type is fixed to
 * super mine, and the info block reports state, remaining resources, gathering speed and gathered
 * resources. Database events are matched by config id rather than coordinate, and a
 * once-per-second tick rebuilds the info block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AllianceBuildingGatherDetailDlg : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        public Coordinate cor;
        /// <summary>
        /// Config id of the mine; it drives the resource and speed lookups and is the key for
        /// matching update and remove events.
        /// </summary>
        public int buildingConfigId;
    }

    public AllianceBuildingConstructInfo info;
    public AllianceBuildingConstructSlotContainer container;
    public UILabel title;
    public UILabel hint;
    public UIWidget m_FocusTarget;
    public UIButton demolishBtn;

    private Coordinate allianceBuildingCoor;
    private int allianceBuildingConfigId;
    private bool isDestroy;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            allianceBuildingCoor = parameter.cor;
            allianceBuildingConfigId = parameter.buildingConfigId;
        }
        Vector3 worldPos = PVPMapData.MapData.ConvertTileKXYToWorldPosition(allianceBuildingCoor);
        PVPSystem.Instance.Map.FocusTile(worldPos, m_FocusTarget);
        UIManager.inst.CloseKingdomTouchCircle();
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
        List<long> marchIds = AllianceBuildUtils.GetAllianceBuildingMarchData(TileType.AllianceSuperMine, allianceBuildingCoor);
        // False is passed where the defend dialog passes true for the same argument.
        container.SetData(marchIds, false);
        title.text = GetTitle();
        hint.text = Utils.XLAT("alliance_resource_building_gather_speed_tip");
        UpdateDemolishBtnState();
    }

    private void UpdateInfoData()
    {
        int configId = 0;
        // Fixed to super mine, so the switch below always takes the super mine branch.
        TileType tileType = TileType.AllianceSuperMine;
        TileData tileData = PVPMapData.MapData.GetReferenceAt(allianceBuildingCoor);
        MarchData marchData = DBManager.inst.DB_March.Get(tileData.MarchID);
        switch (tileType)
        {
            case TileType.AllianceWarehouse:
                configId = tileData.WareHouseData.ConfigId;
                break;
            case TileType.AllianceSuperMine:
                configId = tileData.SuperMineData.ConfigId;
                break;
        }

        // Gathered amount, remaining resources and speed are all looked up with the config id from
        // the parameter.
        long gatheredResource = AllianceBuildUtils.GetSuperMineGatheredResources(allianceBuildingConfigId);
        string state = AllianceBuildUtils.GetAllianceBuildingStateString(allianceBuildingCoor, tileType);
        string remainResource = Utils.FormatThousands(AllianceBuildUtils.GetSuperMineRemainingResources(allianceBuildingConfigId).ToString());
        string speed = AllianceBuildUtils.GetSuperMineGatheringSpeed(allianceBuildingConfigId, allianceBuildingCoor);

        var infoData = new AllianceBuildingConstructInfo.InfoData();
        // Entries go in the order state, remaining resources, speed, with a fourth for the
        // gathered amount when it is present.
        infoData.content.Add(state);
        infoData.content.Add(remainResource);
        infoData.content.Add(speed);
        // An amount of zero or more turns showtime on with updateTime off and adds the amount,
        // formatted with thousands separators, as the fourth entry; a negative amount turns
        // showtime off.
        if (gatheredResource >= 0)
        {
            infoData.showtime = true;
            infoData.updateTime = false;
            string time = Utils.FormatThousands(gatheredResource.ToString());
            infoData.content.Add(time);
        }
        else
        {
            infoData.showtime = false;
        }
        info.SeedData(infoData);
    }

    // process called by oscillator each second. update remain resource and gathered resource time.
    private void UpdateInfoEachSec(int time)
    {
        UpdateInfoData();
    }

    private void AddEventHandler()
    {
        // Only the super mine table is watched, plus the per-second tick.
        DBManager.inst.DB_AllianceSuperMine.onDataUpdate += OnSuperMineUpdated;
        DBManager.inst.DB_AllianceSuperMine.onDataRemove += OnSuperMineRemoved;
        Oscillator.Instance.secondEvent += UpdateInfoEachSec;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_AllianceSuperMine.onDataUpdate -= OnSuperMineUpdated;
        DBManager.inst.DB_AllianceSuperMine.onDataRemove -= OnSuperMineRemoved;
        // Detached only when the oscillator is available, so closing does not reach for
        // Oscillator.Instance when it is not.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateInfoEachSec;
        }
    }


    private void OnSuperMineRemoved(AllianceSuperMineData obj)
    {
        // Matching is by config id, so a removed super mine with the same config id closes this
        // dialog.
        if (allianceBuildingConfigId == obj.ConfigId)
        {
            OnCloseHandler();
        }
    }

    private void OnSuperMineUpdated(AllianceSuperMineData obj)
    {
        if (allianceBuildingConfigId == obj.ConfigId)
        {
            UpdateUI();
        }
    }

    #region NetMethod

    public void OnDemolishBtnClicked()
    {
        string name = AllianceBuildUtils.GetAllianceBuildingName(TileType.AllianceSuperMine, allianceBuildingCoor);
        string buildName = I2.Loc.ScriptLocalization.Get(name);
        string description = string.Format(I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_demolish_description"), buildName);
        string title = I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_placement_button");
        string buttonOK = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm");
        string buttonCancel = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel");
        UIManager.inst.ShowConfirmationBox(title, description, buttonOK, buttonCancel, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmDemolish);
    }

    private string GetTitle()
    {
        AllianceData data = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        StringBuilder titleBuilder = new StringBuilder();
        if (data != null)
        {
            titleBuilder.Append("(" + data.allianceAcronym + ")");
        }
        string tileName = AllianceBuildUtils.GetAllianceBuildingName(TileType.AllianceSuperMine, allianceBuildingCoor);
        titleBuilder.Append(tileName);
        return titleBuilder.ToString();
    }


    private void UpdateDemolishBtnState()
    {
        bool isEnable = Utils.IsR5Member() || Utils.IsR4Member();
        demolishBtn.isEnabled = isEnable;
    }


    private void ConfirmDemolish()
    {
        Hashtable postData = new Hashtable();
        postData["k"] = allianceBuildingCoor.K;
        postData["x"] = allianceBuildingCoor.X;
        postData["y"] = allianceBuildingCoor.Y;
        // Always the general take-back action with k, x and y; the request has a null callback and
        // the dialog closes at once.
        MessageHub.inst.GetPortByAction("Map:takeBackAllianceBuilding").SendRequest(postData, null);
        OnCloseButtonPress();
    }

    #endregion
}
