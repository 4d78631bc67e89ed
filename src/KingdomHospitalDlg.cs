/*
 * Kingdom hospital dialog for wounded troops. It lists one row per unit type with wounded troops,
 * lets the player choose how many of each to heal, and starts a timed or gold-paid instant heal.
 * While a heal is running it instead shows progress, time left, the gold cost to finish now, and a
 * cancel option. m_selectCounter maps each unit id to its chosen count and is the single source
 * for heal time, gold cost and the request payloads. UpdateUI refreshes the labels and by default
 * rebuilds the rows, which resets the selection to the server's healing counts; the per-second
 * tick and row edits refresh labels only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;
using I2.Loc;
using UI;
using DB;

public class KingdomHospitalDlg : Dialog
{
    [SerializeField] protected AllianceHealItem m_healItemTemplate = null;
    [SerializeField] protected UIScrollView m_healItemScrollView = null;
    [SerializeField] protected UIGrid m_healItemGrid = null;
    [SerializeField] protected UILabel m_capicityLabel = null;
    [SerializeField] protected GameObject m_rootEmptyTip = null;
    [SerializeField] protected UILabel m_selectedCountLabel = null;
    [SerializeField] protected GameObject m_rootNotUnderHealing = null;
    [SerializeField] protected UILabel m_instantHealCostLabel = null;
    [SerializeField] protected UILabel m_healTimeLabel = null;
    [SerializeField] protected UIButton m_healButton = null;
    [SerializeField] protected UIButton m_instantHealButton = null;
    [SerializeField] protected UISlider m_healingSlider = null;
    [SerializeField] protected GameObject m_rootUnderHealing = null;
    [SerializeField] protected UILabel m_leftHealingTimeLabel = null;
    [SerializeField] protected UILabel m_instantFinishHealingCost = null;

    protected List<AllianceHealItem> m_allHealItems = new List<AllianceHealItem>();
    /// <summary>
    /// Unit id to selected count. It is cleared and refilled from healingCount on every list
    /// rebuild, and row edits change it through OnValueChanged.
    /// </summary>
    protected Dictionary<string, int> m_selectCounter = new Dictionary<string, int>();

    protected CityData m_citydata;
    protected bool m_selectAll = true;

    protected bool UnderHealing
    {
        // Any troops in healing means a heal job is running; this flag switches between the two
        // panels.
        get { return m_citydata.kingdomTroops.healingTroopsCount > 0; }
    }

    protected int HealTimeCost
    {
        get
        {
            // For each selected unit, count × Heal_Time goes through the benefit calculation with
            // that unit's key and is added up; unit ids not found in config add nothing.
            int timeCost = 0;
            foreach (var healingItem in m_selectCounter)
            {
                Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(healingItem.Key);
                if (unitInfo != null)
                {
                    int healTime = ConfigManager.inst.DB_BenefitCalc.GetFinalData(healingItem.Value * unitInfo.Heal_Time, unitInfo.HEAL_TIME_CAL_LEY);
                    timeCost += healTime;
                }
            }
            GameConfigInfo game_config = ConfigManager.inst.DB_GameConfig.GetData("abyss_healing_speed_rate");
            if (game_config != null)
            {
                // If abyss_healing_speed_rate is configured, the total is scaled by it and rounded
                // up, for example 333 × 0.5 = 166.5 → 167. Without that config the total is left
                // unscaled.
                timeCost = Mathf.CeilToInt((float)(timeCost * game_config.Value));
            }
            return timeCost;
        }
    }

    protected int SelectCount
    {
        get
        {
            int count = 0;
            foreach (var healingItem in m_selectCounter)
            {
                count += healingItem.Value;
            }
            return count;
        }
    }

    protected int TroopsInKingdomHospital
    {
        get
        {
            int troopsCount = 0;
            foreach (var healingData in AllHealingData)
            {
                // The capacity label counts each type's totalCount, not only the part being
                // healed.
                troopsCount += (int)healingData.Value.totalCount;
            }
            return troopsCount;
        }
    }

    protected int LeftHealingTime
    {
        get
        {
            // Job id 0 means no heal job, and an id the JobManager does not know also gives 0
            // seconds.
            if (m_citydata.kingdomHospitalHealJob != 0)
            {
                JobHandle jobHandle = JobManager.Instance.GetJob(m_citydata.kingdomHospitalHealJob);
                if (jobHandle != null)
                {
                    return jobHandle.LeftTime();
                }
            }
            return 0;
        }
    }

    protected float HealingProgress
    {
        get
        {
            if (m_citydata.kingdomHospitalHealJob != 0)
            {
                JobHandle jobHandle = JobManager.Instance.GetJob(m_citydata.kingdomHospitalHealJob);
                if (jobHandle != null)
                {
                    // Progress is the elapsed fraction, clamped to 0..1; for example, 30 seconds
                    // left of 120 gives 1 − 0.25 = 0.75.
                    return Mathf.Clamp(1.0f - (float)jobHandle.LeftTime() / jobHandle.Duration(), 0.0f, 1.0f);
                }
            }
            return 0;
        }
    }

    protected int InstantFinishHealingCost
    {
        get
        {
            // The remaining time goes under the "time" key, and ItemBag.CalculateCost converts it
            // to a gold price.
            Hashtable totalCost = new Hashtable();
            totalCost.Add("time", LeftHealingTime);
            int gold = ItemBag.CalculateCost(totalCost);
            return gold;
        }
    }

    protected int InstantHealCost
    {
        get
        {
            Hashtable totalCost = new Hashtable();
            totalCost.Add("time", HealTimeCost);
            int gold = ItemBag.CalculateCost(totalCost);
            return gold;
        }
    }

    private Dictionary<string, CityHealingTroopInfo> AllHealingData
    {
        get
        {
            // A missing table reads as a new empty dictionary on each access, so callers can
            // enumerate without a null check.
            if (m_citydata.kingdomTroops.healingTroops != null)
            {
                return m_citydata.kingdomTroops.healingTroops;
            }
            else
            {
                return new Dictionary<string, CityHealingTroopInfo>();
            }
        }
    }

    public void OnEnable()
    {
        // Each subscription here is undone in OnDisable; OnDisable checks Oscillator.IsAvailable
        // before it touches Oscillator.Instance.
        Oscillator.Instance.secondEvent += SecondTick;
        MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
        MessageHub.inst.GetPortByAction("city:dismissKingdomHospitalTroops").AddEvent(OnDismissTroops);
    }

    public void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= SecondTick;
        }
        MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
        MessageHub.inst.GetPortByAction("city:dismissKingdomHospitalTroops").RemoveEvent(OnDismissTroops);
    }

    protected void OnDismissTroops(object data)
    {
        UpdateUI();
    }

    protected void OnJobCompleted(object data)
    {
        UpdateUI();
    }

    protected void SecondTick(int delta)
    {
        // The per-second refresh skips the rebuild, so the player's chosen counts are not reset
        // every second.
        UpdateUI(false);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // The template stays hidden; its clones are activated in AttachAllHealItems.
        m_healItemTemplate.gameObject.SetActive(false);
        // m_citydata must be set before UpdateUI, because every property it reads goes through it.
        m_citydata = PlayerData.inst.playerCityData;
        UpdateUI();
        if (!UnderHealing)
        {
            // Setting false before toggling makes ToggleQuickSelect flip to true and fill every
            // row to its maximum when no heal is running.
            m_selectAll = false;
            ToggleQuickSelect();
        }
    }

    protected void ToggleQuickSelect()
    {
        m_selectAll = !m_selectAll;
        if (m_selectAll)
        {
            foreach (var healItem in m_allHealItems)
            {
                healItem.CurrenCount = healItem.MaxCount;
            }
        }
        else
        {
            foreach (var healItem in m_allHealItems)
            {
                healItem.CurrenCount = 0;
            }
        }
    }

    protected void UpdateUI(bool rebuildList = true)
    {
        // The capacity label is the localized prefix followed by the total wounded count.
        m_capicityLabel.text = Utils.XLAT("event_fire_kingdom_wounded_troops_amount") + TroopsInKingdomHospital;
        m_selectedCountLabel.text = SelectCount.ToString();
        m_rootUnderHealing.SetActive(UnderHealing);
        m_rootNotUnderHealing.SetActive(!UnderHealing);

        // While idle, the cost and time show the current selection, and both heal buttons are
        // disabled when nothing is selected.
        if (!UnderHealing)
        {
            m_instantHealCostLabel.text = InstantHealCost.ToString();
            m_healTimeLabel.text = Utils.FormatTime(HealTimeCost);
            m_healButton.isEnabled = SelectCount > 0;
            m_instantHealButton.isEnabled = SelectCount > 0;
        }
        else
        {
            m_leftHealingTimeLabel.text = Utils.FormatTime(LeftHealingTime);
            m_healingSlider.value = HealingProgress;
            m_instantFinishHealingCost.text = InstantFinishHealingCost.ToString();
        }

        if (rebuildList)
        {
            UpdateHealList();
        }
    }

    protected void SetSelectCounter(string unitId, int count)
    {
        if (m_selectCounter.ContainsKey(unitId))
        {
            m_selectCounter[unitId] = count;
        }
        else
        {
            m_selectCounter.Add(unitId, count);
        }
    }

    protected void ClearSelectCounter()
    {
        m_selectCounter.Clear();
    }

    protected void UpdateHealList()
    {
        // The selection is cleared along with the rows, then refilled below from each type's
        // healingCount.
        ClearSelectCounter();
        RemoveAllHealItems();
        // AllHealingData is never null, so only the empty case counts here; it shows the empty tip
        // and returns with no rows.
        if (AllHealingData == null || AllHealingData.Count <= 0)
        {
            m_rootEmptyTip.SetActive(true);
            return;
        }

        m_rootEmptyTip.SetActive(false);

        foreach (var healingData in AllHealingData)
        {
            // Types with no wounded troops get neither a row nor a selection entry.
            if (healingData.Value.totalCount <= 0)
            {
                continue;
            }

            AllianceHealItem healItem = CreateHealItem();
            healItem.SetData(healingData.Key, (int)healingData.Value.healingCount, (int)healingData.Value.totalCount, UnderHealing, DissmissHealTroopPopup.HospitalType.KingdomHospital);
            SetSelectCounter(healingData.Key, (int)healingData.Value.healingCount);
            healItem.OnValueChanged += OnValueChanged;
        }

        // Higher Troop_Tier sorts first, and within a tier a lower Priority comes first; for
        // example, tier 5 comes before tier 3, and two tier-4 units with priority 1 and 2 keep
        // that order. A row without unit info compares as equal.
        m_allHealItems.Sort((AllianceHealItem a, AllianceHealItem b) =>
        {
            Unit_StatisticsInfo unitA = a.UnitInfo;
            Unit_StatisticsInfo unitB = b.UnitInfo;

            if (unitA == null || unitB == null)
            {
                return 0;
            }

            if (unitA.Troop_Tier == unitB.Troop_Tier)
            {
                return unitA.Priority.CompareTo(unitB.Priority);
            }
            else
            {
                return unitB.Troop_Tier.CompareTo(unitA.Troop_Tier);
            }
        });

        // Rows are parented after sorting, so they join the grid in the sorted list order.
        AttachAllHealItems();

        // After layout the scroll view is reset to its start and its momentum is stopped, so the
        // rebuilt list does not keep drifting.
        m_healItemGrid.repositionNow = true;
        m_healItemGrid.Reposition();
        m_healItemScrollView.ResetPosition();
        m_healItemScrollView.currentMomentum = Vector3.zero;
    }

    protected void OnValueChanged(AllianceHealItem healItem)
    {
        // Only the edited entry changes, and the list is not rebuilt, since a rebuild would reset
        // every selection.
        SetSelectCounter(healItem.GetUnitId(), healItem.CurrenCount);
        UpdateUI(false);
    }

    protected void RemoveAllHealItems()
    {
        foreach (AllianceHealItem healItem in m_allHealItems)
        {
            // Destroy is deferred to the end of the frame, but the list is emptied at once so new
            // rows can be added in the same call.
            GameObject.Destroy(healItem.gameObject);
        }
        m_allHealItems.Clear();
    }

    protected AllianceHealItem CreateHealItem()
    {
        GameObject goHealItem = GameObject.Instantiate(m_healItemTemplate.gameObject) as GameObject;
        AllianceHealItem healItem = goHealItem.GetComponent<AllianceHealItem>();
        m_allHealItems.Add(healItem);
        return healItem;
    }

    protected void AttachAllHealItems()
    {
        foreach (AllianceHealItem healItem in m_allHealItems)
        {
            GameObject goHealItem = healItem.gameObject;
            goHealItem.SetActive(true);
            // SetParent keeps the world transform by default, so the scale is set back to one
            // under the grid.
            goHealItem.transform.SetParent(m_healItemGrid.transform);
            goHealItem.transform.localScale = Vector3.one;
        }
    }

    public void OnQuickSelectClicked()
    {
        ToggleQuickSelect();
    }

    public void OnHealButtonClicked()
    {
        SendHealRequestMessage(0);
    }

    /// <summary>
    /// Only counts above zero are sent; the normal heal button passes gold 0 with instant false.
    /// </summary>
    public void SendHealRequestMessage(int gold)
    {
        Hashtable postData = new Hashtable();
        postData["city_id"] = CityManager.inst.GetCityID();
        Hashtable healHashTable = new Hashtable();
        foreach (var healingItem in m_selectCounter)
        {
            if (healingItem.Value > 0)
            {
                healHashTable.Add(healingItem.Key, healingItem.Value);
            }
        }
        postData["troops"] = healHashTable;
        postData["gold"] = gold;
        postData["instant"] = false;
        MessageHub.inst.GetPortByAction("city:healKingdomHospitalTroops").SendRequest(postData, OnHealResultReceived);
    }

    public void OnHealResultReceived(bool result, object data)
    {
        if (result)
        {
            // A successful request closes the dialog.
            OnCloseButtonPress();
        }
    }

    public void OnInstantHealButtonClicked()
    {
        // The gold cost comes from the current selection, and it is computed once for the text and
        // again for the popup's goldNum.
        string desc = ScriptLocalization.GetWithPara("confirm_gold_spend_heal_instant_desc",
            new Dictionary<string, string>()
            {
                { "num", InstantHealCost.ToString() }
            }, true);

        UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter()
        {
            confirmButtonClickEvent = () => OnConfirmedInstantHeal(),
            description = desc,
            goldNum = InstantHealCost
        });
    }

    /// <summary>
    /// This payload sets instant to true and sends no gold field; success shows a toast and closes
    /// the dialog.
    /// </summary>
    protected void OnConfirmedInstantHeal()
    {
        Hashtable postData = new Hashtable();
        postData["city_id"] = CityManager.inst.GetCityID();
        Hashtable healHashTable = new Hashtable();
        foreach (var healingItem in m_selectCounter)
        {
            if (healingItem.Value > 0)
            {
                healHashTable.Add(healingItem.Key, healingItem.Value);
            }
        }
        postData["troops"] = healHashTable;
        postData["instant"] = true;
        MessageHub.inst.GetPortByAction("city:healKingdomHospitalTroops").SendRequest(postData, OnInstantHealReceived);
    }

    protected void OnInstantHealReceived(bool result, object data)
    {
        if (result)
        {
            UIManager.inst.ShowBasicToast("toast_heal_timer_complete");
            OnCloseButtonPress();
        }
    }

    public void OnCancelHealingButtonClicked()
    {
        MessageBoxWith2ButtonsPopup.Parameter message = new MessageBoxWith2ButtonsPopup.Parameter();
        message.titleString = Utils.XLAT("hospital_uppercase_heal");
        message.contentString = ScriptLocalization.Get("hospital_heal_troop_cancel", true);
        message.leftLabelString = Utils.XLAT("id_uppercase_confirm");
        message.rightLabelString = Utils.XLAT("id_uppercase_cancel");
        // The left button confirms, and only that button sends the cancel request, which carries
        // an empty payload.
        message.onLeftBtnClick = () => OnCancelHealConfirmed();
        UIManager.inst.OpenPopup("MessageBoxWith2ButtonsPopup", message);
    }

    public void OnCancelHealConfirmed()
    {
        Hashtable postData = new Hashtable();
        MessageHub.inst.GetPortByAction("city:cancelHealingKingdomHospitalTroops").SendRequest(postData, OnCancelHealReceived);
    }

    protected void OnCancelHealReceived(bool result, object data)
    {
        if (result)
        {
            // After a successful cancel, the list is rebuilt from the updated city data.
            UpdateUI();
        }
    }

    public void OnInstantFinishHealingButtonClicked()
    {
        // With no heal job running there is nothing to finish, so no popup is opened.
        if (m_citydata.kingdomHospitalHealJob == 0)
            return;

        int total = InstantFinishHealingCost;

        GoldConsumePopup.Parameter goldConsumeParameter = new GoldConsumePopup.Parameter();
        goldConsumeParameter.confirmButtonClickEvent = OnConfirmInstantFinishHealing;
        goldConsumeParameter.lefttime = LeftHealingTime;
        goldConsumeParameter.goldNum = total;
        goldConsumeParameter.freetime = 0;
        goldConsumeParameter.description = ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", new Dictionary<string, string>() {
                {"num", total.ToString()},
        }, true);
        UIManager.inst.OpenPopup("GoldConsumePopup", goldConsumeParameter);
    }

    protected void OnConfirmInstantFinishHealing()
    {
        // The cost is computed again at confirm time because time has passed since the popup
        // opened; a cost of zero or less sends nothing, and a cost above the player's currency
        // shows a 4-second toast instead.
        if (m_citydata.kingdomHospitalHealJob == 0)
            return;

        int total = InstantFinishHealingCost;
        if (total <= 0)
        {
            return;
        }

        if (total <= PlayerData.inst.hostPlayer.Currency)
        {
            Hashtable postData = new Hashtable();
            postData.Add("job_id", m_citydata.kingdomHospitalHealJob);
            postData.Add("gold", total);
            // This speed-up goes through RequestManager with the job id and the gold amount, not
            // through a MessageHub port.
            RequestManager.inst.SendRequest("City:speedUpByGold", postData, OnInstantFinishHealingReceived);
        }
        else
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_insufficient_gold_tip", true), null, 4f);
        }
    }

    protected void OnInstantFinishHealingReceived(bool result, object data)
    {
        if (result)
        {
            UIManager.inst.ShowBasicToast("toast_heal_timer_complete");
            UpdateUI();
        }
    }
}
