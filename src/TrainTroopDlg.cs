/*
 * Builds one render per unit that the parameter's unit's building can train, then keeps the chosen
 * unit and a count clamped to its training limit. OnCountChanged is the single recompute step: it
 * prices and times the count and rebuilds the required, lacking and gold figures that
 * OnTrainPressed reads, so those fields are only as fresh as its last run. It reruns on selection,
 * on typing, when this player's city data changes while shown, and before sending. A resource
 * shortfall goes to BuildingResPopUp first; training and cancelling send requests through
 * MessageHub and close on success.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

/// <summary>
/// The barracks' train dialog ("Barracks/TrainTroopDlg"), as links open it: the link's parameter
/// names the unit to train, and LinkerHub sends the player to that unit's building first. It lists
/// the units of that building, and for the chosen one the count to train (up to its training limit),
/// its cost against the city's resources and its time; training sends City:trainTroop, and while the
/// building trains, cancel asks (CancelTrainPopup) and sends City:cancelTrain.
/// </summary>
public class TrainTroopDlg : UI.Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public string UnitID;
    }

    public UnitRender unitTemplate;
    public UIGrid unitGrid;
    public UIScrollView unitScrollView;
    public UILabel unitName;
    public UIInput countInput;
    public UILabel limitLabel;
    public UILabel trainTimeLabel;
    public BarracksResourcesComponent costs;
    public UIButton trainButton;
    public UIButton cancelButton;

    private BuildingController building;
    private Unit_StatisticsInfo unit;
    private readonly List<UnitRender> renders = new List<UnitRender>();
    private int count;
    private Dictionary<string, int> lackItem = new Dictionary<string, int>();
    private Dictionary<string, long> lackRes = new Dictionary<string, long>();
    private Hashtable required = new Hashtable();
    private int gold;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        // The parameter is required: its UnitID picks the training building, and the unit list
        // below comes from that building.
        building = CitadelSystem.inst.GetTrainBuildingbyUnitID(param.UnitID);
        unitTemplate.gameObject.SetActive(false);
        List<Unit_StatisticsInfo> units = BarracksManager.Instance.GetAllUnitsCanTrain(building.mBuildingItem.mType);
        for (int i = 0; i < units.Count; i++)
        {
            // Renders are kept across showings and only added when this building has more units
            // than any earlier showing.
            if (i >= renders.Count)
                renders.Add(NGUITools.AddChild(unitGrid.gameObject, unitTemplate.gameObject).GetComponent<UnitRender>());
            renders[i].gameObject.SetActive(true);
            renders[i].UpdateUI(units[i], building.mBuildingID, OnUnitRenderClick, unitScrollView);
        }
        unitGrid.Reposition();
        Select(ConfigManager.inst.DB_Unit_Statistics.GetData(param.UnitID));
        // Paired with the removal in OnHide so a hidden dialog no longer recomputes on city
        // changes.
        DB.DBManager.inst.DB_City.onDataChanged += OnCityChanged;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DB.DBManager.inst.DB_City.onDataChanged -= OnCityChanged;
    }

    private void OnUnitRenderClick(UnitRender render)
    {
        Select(ConfigManager.inst.DB_Unit_Statistics.GetData(render.InternalID));
    }

    /// <summary>
    /// Shows the unit, its limit and what the city's resources allow; the count starts at none.
    /// </summary>
    private void Select(Unit_StatisticsInfo selected)
    {
        unit = selected;
        unitName.text = ScriptLocalization.Get(unit.Troop_Name_LOC_ID, true);
        limitLabel.text = "/" + unit.GetTrainLimit();
        countInput.value = "0";
        OnCountChanged();
    }

    /// <summary>
    /// The count typed, kept within 0 and the unit's limit: its cost against the resources, its time.
    /// </summary>
    public void OnCountChanged()
    {
        int typed;
        // Unparsable text leaves typed at 0, so the count becomes 0.
        int.TryParse(countInput.value, out typed);
        // With a limit of 500, typing 800 gives 500 and the input is rewritten to match.
        count = Mathf.Clamp(typed, 0, unit.GetTrainLimit());
        if (countInput.value != count.ToString())
            countInput.value = count.ToString();
        // Each cost is the per-unit cost times the count, e.g. 10 food a unit at 50 units is 500
        // food.
        costs.UpdateCostResources(unit.Wood * count, unit.Silver * count, unit.Food * count, unit.Ore * count);
        // The raw time, per-unit time times count, goes through the benefit calculation under the
        // unit's key before display.
        double secs = ConfigManager.inst.DB_BenefitCalc.GetFinalData(unit.Training_Time * count, unit.TRAIN_TIME_CAL_KEY);
        trainTimeLabel.text = Utils.ConvertSecsToString(secs);

        Hashtable resources = new Hashtable();
        resources.Add(ItemBag.ItemType.food, unit.Food * count);
        resources.Add(ItemBag.ItemType.wood, unit.Wood * count);
        resources.Add(ItemBag.ItemType.silver, unit.Silver * count);
        resources.Add(ItemBag.ItemType.ore, unit.Ore * count);
        // Replaced on every run so the popup and SendTrain see only the current count's needs.
        required = new Hashtable();
        required.Add("resources", resources);
        // gold, lackRes and lackItem are what OnTrainPressed decides on and hands to the popup.
        gold = ItemBag.CalculateCost(required);
        lackRes = ItemBag.CalculateLackResources(required);
        lackItem = ItemBag.CalculateLackItems(required);

        // While the building trains, the train button is off and cancel is shown; a count of 0
        // also disables training.
        bool training = BarracksManager.Instance.IsUnitTraining(building.mBuildingID);
        trainButton.isEnabled = count > 0 && !training;
        cancelButton.gameObject.SetActive(training);
    }

    private void OnCityChanged(long cityId)
    {
        // Only this player's city triggers a recompute, and only once a unit is selected.
        if (cityId == PlayerData.inst.cityId && unit != null)
            OnCountChanged();
    }

    /// <summary>
    /// More than the resources allow is not sent: the popup offers the missing resources for gold.
    /// </summary>
    public void OnTrainPressed()
    {
        // Recomputed first so the lack check uses the current resources and typed count.
        OnCountChanged();
        if (count <= 0)
            return;
        if (lackRes.Count > 0 || lackItem.Count > 0)
        {
            // The popup gets the lacks, the required resources and the gold figure, and calls
            // SendTrain as its buy callback.
            UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter
            {
                lackItem = lackItem,
                lackRes = lackRes,
                requireRes = required,
                action = Utils.XLAT("id_uppercase_train"),
                gold = gold,
                buyResourCallBack = SendTrain,
                title = ScriptLocalization.Get("train_notenoughresource_title"),
                content = ScriptLocalization.Get("train_notenoughresource_description"),
            });
            return;
        }
        SendTrain();
    }

    private void SendTrain(int gold = 0)
    {
        // A gold amount larger than the player's currency shows a toast and sends nothing.
        if (PlayerData.inst.hostPlayer.Currency < gold)
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_gold_not_enough"));
            return;
        }
        Hashtable postData = new Hashtable();
        postData["city_id"] = CityManager.inst.GetCityID();
        postData["building_id"] = building.mBuildingID;
        postData["troop_class"] = unit.ID;
        postData["troop_count"] = count;
        // Always a normal timed training, not an instant one; gold carries the amount passed in.
        postData["instant"] = false;
        postData["gold"] = gold;
        MessageHub.inst.GetPortByAction(PortType.CITY_TRAIN_TROOP).SendRequest(postData, (ret, data) =>
        {
            if (ret)
                OnCloseBtnPressed();
        }, true);
    }

    public void OnCancelPressed()
    {
        // The building id is taken now and captured by the confirm callback; the training job id
        // is read only when the player confirms.
        long buildingId = building.mBuildingID;
        CancelTrainPopup popup = PopupManager.Instance.Open<CancelTrainPopup>("Barracks/CancelTrainPopup");
        popup.Initialize("train_cancel_title", "train_cancel_description", "train_cancel_description_2", "id_uppercase_yes", "id_uppercase_no", () =>
        {
            Hashtable postData = new Hashtable();
            postData["city_id"] = CityManager.inst.GetCityID();
            postData["building_id"] = buildingId;
            postData["job_id"] = CityManager.inst.GetBuildingFromID(buildingId).mTrainingJobID;
            MessageHub.inst.GetPortByAction(PortType.CITY_CANCEL_TRAIN).SendRequest(postData, (ret, data) =>
            {
                if (ret)
                    OnCloseBtnPressed();
            }, true);
        }, null, buildingId);
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseDlg();
    }
}
