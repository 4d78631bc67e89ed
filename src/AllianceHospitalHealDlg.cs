/*
 * Drives the alliance hospital heal dialog. It reads the player's hospital record from DBManager,
 * builds one AllianceHealItem row for each wounded unit type, and keeps the picked count of each
 * unit in m_selectCounter. Computed properties turn that selection into honor, time and gold
 * costs. UpdateUI writes those costs to the labels and switches between the idle panel and the
 * healing-in-progress panel by whether the hospital has a job id. Heal, instant heal, cancel and
 * speed-up requests go out through MessageHub or RequestManager, and a successful reply either
 * closes or refreshes the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using DB;

public class AllianceHospitalHealDlg : Dialog 
{
       
    [SerializeField]
    protected AllianceHealItem m_healItemTemplate;
    [SerializeField]
    protected UIScrollView m_healItemScrollView;
    [SerializeField]
    protected UIGrid m_healItemGrid;

    [SerializeField]
    protected UILabel m_capicityLabel;
    [SerializeField]
    protected UISlider m_capicitySlider;
    [SerializeField]
    protected GameObject m_rootEmptyTip;

    [SerializeField]
    protected UILabel m_honorLabel;
    [SerializeField]
    protected UILabel m_selectedCountLabel;
    [SerializeField]
    protected GameObject m_rootNotUnderHealing;
    [SerializeField]
    protected UILabel m_instantHealCostLabel;
    [SerializeField]
    protected UILabel m_healTimeLabel;
    [SerializeField]
    protected UIButton m_healButton;
    [SerializeField]
    protected UIButton m_instantHealButton;

    [SerializeField]
    protected UISlider m_healingSlider;
    [SerializeField]
    protected GameObject m_rootUnderHealing;
    [SerializeField]
    protected UILabel m_leftHealingTimeLabel;
    [SerializeField]
    protected UILabel m_instantFinishHealingCost;
    [SerializeField]
    protected UILabel m_warning;

    /// <summary>
    /// Owns the instantiated row objects; RemoveAllHealItems destroys them and empties this list
    /// before every rebuild.
    /// </summary>
    protected List<AllianceHealItem> m_allHealItems = new List<AllianceHealItem>();
    /// <summary>
    /// Maps unit id to selected count. Every cost property and both heal requests read from it, and
    /// UpdateHealList clears and reseeds it on each rebuild.
    /// </summary>
    protected Dictionary<string, int> m_selectCounter = new Dictionary<string, int>();

    /// <summary>
    /// Starts true, so the ToggleQuickSelect call in OnOpen flips it to false and applies the
    /// honor-limited selection rather than the maximum.
    /// </summary>
    protected bool m_selectAll = true;

    /// <summary>
    /// A nonzero MyJobId means a heal job is running; missing hospital data counts as not healing.
    /// </summary>
    protected bool UnderHealing
    {
        get
        {
            var myHospital = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
            if (myHospital == null)
                return false;
            return myHospital.MyJobId == 0 ? false : true;
        }    
    }

    /// <summary>
    /// For each selected unit, count times Heal_Time goes through the unit's own benefit key and
    /// then through the alliance hospital time key, and the per-unit results are summed. Unit ids
    /// with no statistics add nothing.
    /// </summary>
    protected int HealTimeCost
    {
        get
        {
            int result = 0;
            foreach (var troop in m_selectCounter)
            {
                var data = ConfigManager.inst.DB_Unit_Statistics.GetData(troop.Key);
                if (data != null)
                {
                    var timecost = ConfigManager.inst.DB_BenefitCalc.GetFinalData(troop.Value * data.Heal_Time, data.HEAL_TIME_CAL_LEY);
                    result += ConfigManager.inst.DB_BenefitCalc.GetFinalData(timecost, "calc_alliance_hospital_healing_time");
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Rounds up per unit type before summing. For example, 3 units at 0.5 honor each cost 2, not
    /// 1.5, so the total can exceed rounding the overall sum.
    /// </summary>
    protected int HonorCost
    {
        get
        {
            int result = 0;
            foreach (var troop in m_selectCounter)
            {
                var data = ConfigManager.inst.DB_Unit_Statistics.GetData(troop.Key);
                if (data != null)
                {
                    result += Mathf.CeilToInt(troop.Value * data.Heal_Honor_Benifit);
                }
            }
            return result;
        }
    }

    protected int TotalHonor
    {
        get
        {
            return (int)PlayerData.inst.userData.currency.honor;
        }
    }

    protected int SelectCount
    {
        get
        {
            int selectedCount = 0;
            foreach (var troop in m_selectCounter)
            {
                selectedCount += troop.Value;
            }
            return selectedCount;
        }   
    }

    /// <summary>
    /// Capacity is the alliance hospital building's Param1 adjusted by the capacity benefit, or 0
    /// when that building config is missing.
    /// </summary>
    protected int TroopsCapicityInAllianceHospital
    {
        get
        {
            var ahc = ConfigManager.inst.DB_AllianceBuildings.Get(ConfigManager.inst.DB_AllianceBuildings.AllianceHospitalConfigId);
            if (ahc == null)
            {
                return 0;
            }

            return ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)(ahc.Param1), "calc_alliance_hospital_capacity");
        }            
    }

    /// <summary>
    /// Sums the total field of every healing entry, so it counts both troops being healed and
    /// troops still waiting.
    /// </summary>
    protected int TroopsInAllianceHospital
    {
        get
        {
            var myHospital = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
            if (myHospital == null)
                return 0;
            var healingData = myHospital.GetMyHealingData();
            if (healingData == null)
                return 0;
            int count = 0;
            foreach(var healing in healingData)
            {
                count += (int)healing.Value.total;
            }
            return count;
        }
    }

    /// <summary>
    /// Returns 0 when there is no hospital, no job id, or JobManager no longer holds the job.
    /// </summary>
    protected int LeftHealingTime
    {
        get 
        {
            var myHospital = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
            if (myHospital != null)
            {
                if (myHospital.MyJobId != 0)
                {
                    var job = JobManager.Instance.GetJob(myHospital.MyJobId);
                    if (job != null)
                    {
                        return job.LeftTime();
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Elapsed fraction of the job. For example, 30 left of a 120 duration gives 1 - 0.25 = 0.75,
    /// clamped to the range 0 to 1.
    /// </summary>
    protected float HealingProgress
    {
        get
        {
            var myHospital = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
            if (myHospital != null)
            {
                if (myHospital.MyJobId != 0)
                {
                    var job = JobManager.Instance.GetJob(myHospital.MyJobId);
                    if (job != null)
                    {
                        return Mathf.Clamp(1 - (float)job.LeftTime() / job.Duration(), 0f, 1f);
                    }
                }
            }
            return 0f;
        }
    }

    /// <summary>
    /// Gold needed to skip the remaining time of the running job, priced by ItemBag.CalculateCost.
    /// </summary>
    protected int InstantFinishHealingCost
    {
        get
        {
            Hashtable param = new Hashtable 
            { 
                {"time", LeftHealingTime }, 
            };           
            int result = ItemBag.CalculateCost(param);
            return result;
        }
    }

    /// <summary>
    /// Instant heal pays gold for both the heal time and any honor shortfall.
    /// </summary>
    protected int InstantHealCost
    {
        get
        {
            Hashtable param = new Hashtable
            {
                {"time", HealTimeCost} ,               
            };          
            int time = ItemBag.CalculateCost(param);
            return time + HealCostForHonor;           
        }
    }

    /// <summary>
    /// Converts the honor shortfall to gold, rounding up. For example, 250 honor short at 100 honor
    /// per gold needs 3 gold; the cost is 0 when owned honor covers it.
    /// </summary>
    protected int HealCostForHonor
    {
        get
        {
            int notEnoughHonor = Mathf.Max(0, HonorCost - TotalHonor);
            
            int goldNeed = (int)Mathf.Ceil((float)notEnoughHonor / (float)ConfigManager.inst.DB_GameConfig.GetData("honor_per_gold").ValueInt);
            
            return goldNeed;
        }      
    }

    /// <summary>
    /// Paired with OnDisable. The per-second tick only refreshes labels, while job completion and
    /// troop dismissal rebuild the rows.
    /// </summary>
    public void OnEnable()
    {
        Oscillator.Instance.secondEvent += SecondTick;
        MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
        MessageHub.inst.GetPortByAction("Alliance:dismissHospitalTroops").AddEvent(OnDismissTroops);
    }
    public void OnDisable()
    {
        // Skips detaching from the oscillator when its instance is no longer available.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= SecondTick;
        MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
        MessageHub.inst.GetPortByAction("Alliance:dismissHospitalTroops").RemoveEvent(OnDismissTroops);
    }

    protected void OnDismissTroops(object data)
    {
        UpdateUI(true);
    }

    protected void OnJobCompleted(object data)
    {
        UpdateUI(true);
    }

    /// <summary>
    /// Passes false so the rows and the player's current selection survive the tick.
    /// </summary>
    protected void SecondTick(int delta)
    {
        UpdateUI(false); 
    }

    /// <summary>
    /// The default UpdateUI rebuilds the list, seeding each row with its healing count. When no job
    /// is running, quick select then replaces that seed with the honor-limited selection.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        UpdateUI();

        if (!UnderHealing)
        {
            ToggleQuickSelect();
        }
    }

    /// <summary>
    /// Shared refresh. The caller chooses whether the rows are rebuilt, and a rebuild resets the
    /// selection.
    /// </summary>
    protected void UpdateUI(bool rebuildList = true)
    {
        var myHospital = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
        if (myHospital == null)
        {
            D.error("there is no hospital data");
            return;
        }

        // The warning shows while the hospital's ClearAway value is nonzero.
        m_warning.gameObject.SetActive(myHospital.ClearAway != 0);
        m_selectedCountLabel.text = SelectCount.ToString();
        m_rootUnderHealing.SetActive(UnderHealing);
        m_rootNotUnderHealing.SetActive(!UnderHealing);
        m_capicityLabel.text = string.Format("{0}/{1}", TroopsInAllianceHospital, TroopsCapicityInAllianceHospital);
        // Caps the bar at full when the stored troops exceed capacity.
        m_capicitySlider.value = Mathf.Min((float)TroopsInAllianceHospital / TroopsCapicityInAllianceHospital, 1f );
        
        if (!UnderHealing)
        {           
            // Wraps the cost in NGUI color markup so it turns red when it exceeds owned honor.
            string honorcoststr = HonorCost > TotalHonor ? "[ff0000]" + "{0}" + "[-]" + "/{1}" : "{0}/{1}";
            m_honorLabel.text = string.Format(honorcoststr, HonorCost, TotalHonor);
            m_instantHealCostLabel.text = InstantHealCost.ToString();
            m_healTimeLabel.text = Utils.FormatTime(HealTimeCost, false, false);
            // Both heal buttons stay disabled until at least one troop is selected.
            m_healButton.isEnabled = SelectCount > 0;
            m_instantHealButton.isEnabled = SelectCount > 0;           
        }
        else
        {
            m_leftHealingTimeLabel.text = Utils.FormatTime(LeftHealingTime, false, false);
            m_healingSlider.value = HealingProgress;          
            m_instantFinishHealingCost.text = InstantFinishHealingCost.ToString();
        }

        if (rebuildList)
            UpdateHealList();
    }

    /// <summary>
    /// Inserts a new entry or overwrites an existing one, so each unit id keeps one count.
    /// </summary>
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

    /// <summary>
    /// Clearing the counter first drops units that have left the hospital. If hospital data is
    /// missing, the dialog is left with no rows and an empty selection.
    /// </summary>
    protected void UpdateHealList()
    {
        ClearSelectCounter();

        RemoveAllHealItems();

        var myHospital = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
        if(myHospital ==null)
            return;
        var healingData = myHospital.GetMyHealingData();
        if (healingData == null || healingData.Count <= 0)
        {           
            m_rootEmptyTip.SetActive(true);
            return;           
        }

        m_rootEmptyTip.SetActive(false);

        foreach (var data in healingData)
        {
            // Units with no troops get no row.
            if (data.Value.total <= 0)
                continue;

            var item = CreateHealItem();
            item.SetData(data.Key, (int)data.Value.healing, (int)data.Value.total, UnderHealing, DissmissHealTroopPopup.HospitalType.AllianceHospital );
            // Seeds the selection with the data's healing count, which matches the value just
            // given to the row.
            SetSelectCounter(data.Key, (int)data.Value.healing);
            // Each row is a fresh instance, so this handler is attached once per row.
            item.OnValueChanged += OnValueChanged;
        }

        // Orders rows by higher Troop_Tier first, then by ascending Priority within a tier. Pairs
        // missing unit info compare as equal.
        m_allHealItems.Sort((AllianceHealItem a, AllianceHealItem b) =>
        {
            var infoA = a.UnitInfo;
            var infoB = b.UnitInfo;
            if (infoA == null || infoB == null)
                return 0;
            if(infoA.Troop_Tier == infoB.Troop_Tier)
            {                 
                return infoA.Priority.CompareTo(infoB.Priority);               
            }
            return infoB.Troop_Tier.CompareTo(infoA.Troop_Tier);
        });

        AttachAllHealItems();

        // Lays out the grid after the rows are parented, then scrolls back to the top with no
        // leftover motion.
        m_healItemGrid.repositionNow = true;
        m_healItemGrid.Reposition();
        m_healItemScrollView.ResetPosition();
        m_healItemScrollView.currentMomentum = Vector3.zero;
    }

    /// <summary>
    /// Updates the counter and refreshes labels without a rebuild, because a rebuild would reset
    /// the selection to the data's healing counts.
    /// </summary>
    protected void OnValueChanged(AllianceHealItem healItem)
    {
        SetSelectCounter(healItem.GetUnitId(), healItem.CurrenCount);
        UpdateUI(false);
    }

    protected void RemoveAllHealItems()
    {
        foreach (var item in m_allHealItems)
        {
            GameObject.Destroy(item.gameObject);
        }
        m_allHealItems.Clear();
    }

    protected AllianceHealItem CreateHealItem()
    {
        // Clones the template and records the row before the caller sets its data.
        GameObject newItem = GameObject.Instantiate<GameObject>(m_healItemTemplate.gameObject);
        AllianceHealItem healItem = newItem.GetComponent<AllianceHealItem>();
        m_allHealItems.Add(healItem);
        return healItem; 
    }

    /// <summary>
    /// Rows become visible only here, after sorting. Reparenting keeps world scale, so the local
    /// scale is reset to one.
    /// </summary>
    protected void AttachAllHealItems()
    {
        foreach (var item in m_allHealItems)
        {
            GameObject i = item.gameObject;
            i.SetActive(true);
            i.transform.SetParent(m_healItemGrid.transform);
            i.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Flips between selecting every row's maximum and a greedy selection that fits the player's
    /// current honor.
    /// </summary>
    protected void ToggleQuickSelect()
    {
        m_selectAll = !m_selectAll;

        if (m_selectAll)
        {
            foreach (var item in m_allHealItems)
            {
                item.CurrenCount = item.MaxCount;
            }
        }
        else
        {
            int totalHonor = TotalHonor;
            foreach (var item in m_allHealItems)
            {
                // Fills rows in their sorted order. Each row takes as many units as the remaining
                // honor buys, capped at MaxCount, and their cost is deducted. For example, 1000
                // honor at 3 per unit with a max of 500 gives 333 units, leaving 1 honor for the
                // following rows.
                int count = Mathf.Min(item.MaxCount, (int)(totalHonor / ConfigManager.inst.DB_Unit_Statistics.GetData(item.GetUnitId()).Heal_Honor_Benifit));
                totalHonor -= (int)(count * ConfigManager.inst.DB_Unit_Statistics.GetData(item.GetUnitId()).Heal_Honor_Benifit);
                item.CurrenCount = count;
            }
        }
    }

    public void OnQuickSelectClicked()
    {
        ToggleQuickSelect();
    }

    /// <summary>
    /// When honor is short, opens the resource popup with the shortfall and its gold price, and
    /// buying there sends the heal with that gold. Otherwise the heal is sent with 0 gold.
    /// </summary>
    public void OnHealButtonClicked()
    {
        if (HealCostForHonor > 0)
        {
            Dictionary<string, long> lackRes = new Dictionary<string, long>();
            lackRes.Add("Texture/Alliance/alliance_honor", (HonorCost - TotalHonor));
            var data = new BuildingResPopUp.Parameter()
            {
                lackItem = new Dictionary<string, int>(),
                lackRes = lackRes,
                requireRes = new Hashtable(),
                action = Utils.XLAT("id_uppercase_instant_heal"),
                gold = HealCostForHonor,
                buyResourCallBack = SendHealRequestMessage,
                title = I2.Loc.ScriptLocalization.Get("heal_notenoughresource_title", true),
                content = I2.Loc.ScriptLocalization.Get("heal_notenoughresource_description", true),
            };
            UIManager.inst.OpenPopup("BuildingResPopUp", data);
        }
        else
        {
            SendHealRequestMessage(0);
        }

    }

    /// <summary>
    /// Builds a timed, non-instant heal request. Zero counts are left out of troops, and gold
    /// covers any honor shortfall.
    /// </summary>
    public void SendHealRequestMessage(int gold)
    {
        var parameter = new Hashtable();
        parameter["city_id"] = CityManager.inst.GetCityID();
        var troops = new Hashtable();
        foreach (var pair in m_selectCounter)
        {
            if (pair.Value > 0)
            {
                troops.Add(pair.Key, pair.Value);
            }
        }
        parameter["troops"] = troops;
        parameter["gold"] = gold;
        parameter["instant"] = false;
        parameter["alliance_id"] = PlayerData.inst.allianceId;
        MessageHub.inst.GetPortByAction("Alliance:healTroops").SendRequest(parameter, OnHealResultReceived);
    }

    /// <summary>
    /// Closes the dialog on success; on failure it stays open with its selection.
    /// </summary>
    public void OnHealResultReceived(bool result, object data)
    {
        if (result)
        {
            OnCloseButtonPress();
        }
    }

    /// <summary>
    /// The shown cost is computed when the popup opens.
    /// </summary>
    public void OnInstantHealButtonClicked()
    {
        var popup = UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter()
        {
            confirmButtonClickEvent = () => { OnConfirmedInstantHeal(); },
            description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_heal_instant_desc", new Dictionary<string, string> 
            { 
                { "num", InstantHealCost.ToString() } 
            }, true),
            goldNum = InstantHealCost,
        });      
    }

    /// <summary>
    /// Sends the same troop set as a timed heal but with instant set and no gold field.
    /// </summary>
    protected void OnConfirmedInstantHeal()
    {
        var parameter = new Hashtable();
        parameter["city_id"] = CityManager.inst.GetCityID();
        var troops = new Hashtable();
        foreach (var pair in m_selectCounter)
        {
            if (pair.Value > 0)
            {
                troops.Add(pair.Key, pair.Value);
            }
        }
        parameter["troops"] = troops;
        parameter["instant"] = true;
        parameter["alliance_id"] = PlayerData.inst.allianceId;
        MessageHub.inst.GetPortByAction("Alliance:healTroops").SendRequest(parameter, OnInstantHealReceived);
    }

    protected void OnInstantHealReceived(bool result, object data)
    {
        if (result)
        {
            UIManager.inst.ShowBasicToast("toast_heal_timer_complete");
            OnCloseButtonPress();
        }
    }

    /// <summary>
    /// Casts the popup and hands it the confirm callback.
    /// </summary>
    public void OnCancelHealingButtonClicked()
    {
        var dlg = UIManager.inst.OpenPopup(@"CancelHealConfirmPopup", null) as CancelHealConfirmPopup;
        dlg.Init(OnCancelHealConfirmed);
    }

    public void OnCancelHealConfirmed()
    {
        var param = new Hashtable();
        param["alliance_id"] = PlayerData.inst.allianceId;
        MessageHub.inst.GetPortByAction("Alliance:cancelHealing").SendRequest(param, OnCancelHealReceived);
    }

    /// <summary>
    /// Rebuilds on success, which switches back to the idle panel once the job id is cleared.
    /// </summary>
    protected void OnCancelHealReceived(bool result, object data)
    {
        if(result)
        {
            UpdateUI(true);
        }
    }

    /// <summary>
    /// Does nothing unless a heal job is running.
    /// </summary>
    public void OnInstantFinishHealingButtonClicked()
    {
        var myHospital = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
        if (myHospital == null)
            return;
        if (myHospital.MyJobId == 0)
            return;
        
        int needGoldNum = InstantFinishHealingCost;
        var data = new GoldConsumePopup.Parameter();
        data.confirmButtonClickEvent = OnConfirmInstantFinishHealing;
        data.lefttime = LeftHealingTime;
        data.goldNum = needGoldNum;
        data.freetime = 0;
        data.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", new Dictionary<string, string>
        {
            {"num", needGoldNum.ToString()}
        }, true);
        UIManager.inst.OpenPopup("GoldConsumePopup", data);
    }

    /// <summary>
    /// Recomputes the cost at confirm time, because time has passed since the popup opened. It
    /// checks the job again, skips a cost of zero or less, and compares against the player's gold
    /// before sending the speed-up request.
    /// </summary>
    protected void OnConfirmInstantFinishHealing()
    {
        var myHospital = DBManager.inst.DB_AllianceHospital.GetMyHospitalData();
        if (myHospital == null)
            return;
        if (myHospital.MyJobId == 0)
            return;
        int needGoldNum = InstantFinishHealingCost;
        if (needGoldNum <= 0)
            return;

        if (needGoldNum > PlayerData.inst.hostPlayer.Currency)
        {
            UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("toast_insufficient_gold_tip", true), null, 4f, false);
            return;
        }

        Hashtable send = new Hashtable();
        send.Add("job_id", myHospital.MyJobId);
        send.Add("gold", needGoldNum);
        RequestManager.inst.SendRequest("City:speedUpByGold", send, OnInstantFinishHealingReceived);
    }

    /// <summary>
    /// The rebuild refreshes the panels and rows from the updated hospital data.
    /// </summary>
    protected void OnInstantFinishHealingReceived(bool result, object data)
    {
        if (result)
        {
            UIManager.inst.ShowBasicToast("toast_heal_timer_complete");
            UpdateUI(true);
        }
    }

}
