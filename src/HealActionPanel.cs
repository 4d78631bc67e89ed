/*
 * Shows the heal order that the hospital dialog builds, and acts on it. Init receives the dialog's
 * list of HealTroopInfo entries, whose healing fields hold the queued counts. If a hospital
 * already runs a timed action, it shows the busy panel; otherwise it totals the resource, time and
 * gold costs of those counts. That cost pass fills the shortage maps and the gold figure that
 * OnHealPressed reads, so OnHealPressed runs it again first. Normal healing goes through
 * SendHealRequire, either directly or as the shortage popup's callback, while instant healing goes
 * through a gold confirmation popup into HealInstan.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class HealActionPanel : MonoBehaviour
{
    public UILabel mFoodValue;
    public UILabel mWoodValue;
    public UILabel mOreValue;
    public UILabel mSilverValue;

    public UILabel selectedCount;

    public GameObject healingGameobject;
    public GameObject toHealGameobject;
    public HealBusyPanel busyPanel;


    public UIButton queueBtn;
    public UIButton instantBtn;
    public UIButton normalBtn;

    public UILabel instantLabel;
    public UILabel normalLabel;

    /// <summary>
    /// This is the same list instance the dialog owns, and its render widgets write healing counts
    /// into these entries, so the panel always reads live values.
    /// </summary>
    private List<HealTroopInfo> healList;


    /// <summary>
    /// Holds the price that ItemBag.CalculateCost returns for the table once the time entry has
    /// been removed, so it covers the resources alone; it is handed to the shortage popup.
    /// </summary>
    private int gold;

    private System.Action OnQueueAllPressed;
    private Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
    private Dictionary<string, long> m_lackRes = new Dictionary<string, long>(4);
    /// <summary>
    /// Reused across cost passes: it is cleared each time and ends holding only the resources
    /// entry, which the shortage popup receives as the required resources.
    /// </summary>
    private Hashtable itemHT = new Hashtable();
    
    public void Init(List<HealTroopInfo> healList, System.Action OnQueueAllPressed)
    {
        this.healList = healList;
        this.OnQueueAllPressed = OnQueueAllPressed;
        // Each slider move or resource change re-enters here through the dialog, so the labels are
        // refreshed from the current counts.
        SwitchStatus();
    }

    private void SwitchStatus()
    {
        // A hospital with an action timer means a heal is already running, so the cost view is
        // swapped for the busy panel and no costs are computed.
        CityManager.BuildingItem busyHospital = CityManager.inst.GetBuildingWithActionTimer("hospital");
        this.toHealGameobject.SetActive(busyHospital == null);
        this.healingGameobject.SetActive(busyHospital != null);
        if (busyHospital != null)
        {
            this.busyPanel.Init();
        }
        else
        {
            CalculateCost();
        }
        // The selected total is updated in both the busy and the idle state.
        selectedCount.text = CalcTotalQueuedTroops().ToString();
    }

    private void CalculateCost()
    {
        double food = this.CalcTotalResourceCost(CityManager.ResourceTypes.FOOD);
        double wood = this.CalcTotalResourceCost(CityManager.ResourceTypes.WOOD);
        double silver = this.CalcTotalResourceCost(CityManager.ResourceTypes.SILVER);
        double ore = this.CalcTotalResourceCost(CityManager.ResourceTypes.ORE);

        UIUtils.FormatResourceRequireLabel(mFoodValue, food,DB.CityResourceInfo.ResourceType.FOOD);
        UIUtils.FormatResourceRequireLabel(mWoodValue, wood, DB.CityResourceInfo.ResourceType.WOOD);
        UIUtils.FormatResourceRequireLabel(mSilverValue, silver, DB.CityResourceInfo.ResourceType.SILVER);
        UIUtils.FormatResourceRequireLabel(mOreValue, ore, DB.CityResourceInfo.ResourceType.ORE);


        double secs = this.CalcHealTime();
        normalLabel.text = Utils.ConvertSecsToString(secs);

        // Both heal buttons need at least one troop queued, while queue-all only needs entries in
        // the list, even if every count is zero.
        instantBtn.isEnabled = normalBtn.isEnabled = this.CalcTotalQueuedTroops() > 0;

        queueBtn.isEnabled = healList.Count > 0;

        itemHT.Clear();
        // The cast truncates, so 90.8 seconds is priced as 90; the resource amounts below are
        // truncated the same way.
        itemHT.Add("time", (int)secs);

        Hashtable resourceHT = new Hashtable();
        resourceHT.Add(ItemBag.ItemType.food, (int)food);
        resourceHT.Add(ItemBag.ItemType.wood, (int)wood);
        resourceHT.Add(ItemBag.ItemType.silver, (int)silver);
        resourceHT.Add(ItemBag.ItemType.ore, (int)ore);

        itemHT.Add("resources", resourceHT);

        // Priced with both time and resources, this is the full instant-heal cost shown on the
        // button, and OnInstantHealPressed reads it back from the label.
        int instantCost = ItemBag.CalculateCost(itemHT);
        instantLabel.text = instantCost.ToString();
        // Removing the time entry leaves only the resources, so the second price covers just the
        // resources the order needs.
        itemHT.Remove("time");
        gold = ItemBag.CalculateCost(itemHT);

        // Both shortage maps come from the resources-only table, and when both are empty
        // OnHealPressed sends the request without the popup.
        m_lackRes = ItemBag.CalculateLackResources(itemHT);
        m_lackitem = ItemBag.CalculateLackItems(itemHT);
        
        
    }

    public void OnQueueAllBtnPressed()
    {
        // Null-checked because Init stores whatever callback it is given.
        if (this.OnQueueAllPressed != null)
        {
            this.OnQueueAllPressed();
        }
    }

    public void OnInstantHealPressed()
    {
        // The price is parsed from the label text CalculateCost wrote, so it matches what the
        // player saw.
        int goldNum =int.Parse(instantLabel.text);
        
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("num", goldNum.ToString());
        string desc = ScriptLocalization.GetWithPara("confirm_gold_spend_heal_instant_desc", para);
        
        UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter()
        {
            confirmButtonClickEvent=()=>
            {
                // Runs only after the player confirms in the gold popup.
                this.HealInstan();
            },
            description = desc,
            goldNum = goldNum
        });
    }

    private void HealInstan()
    {
       
        // The request targets the building currently selected in the city view.
        long buildingId = BuildingController.mSelectedBuildingItem.mID;

        MessageHub.inst.GetPortByAction("City:healTroops").SendRequest(Utils.Hash(
            "city_id", CityManager.inst.GetCityID(),
            "building_id", buildingId.ToString(),
            "troops", this.CollectQueuedTroops(),
            "instant", true
        ),
           (bool bSuccess, object data) =>
           {
               if (bSuccess == true)
               {
                   //heal success 
                   UIManager.inst.ShowBasicToast("toast_heal_timer_complete");

               }
               else
               {
               }

               // The dialog closes after a short delay whether or not the request succeeded; the
               // toast appears only on success.
               Utils.ExecuteInSecs(0.1f, () => { UIManager.inst.CloseDlg(); });
           }, true);
    }

    /// <summary>
    /// Maps each unit ID to its queued count, zero counts included; the IDs come from dictionary
    /// keys in the dialog, so no entry overwrites another.
    /// </summary>
    private Hashtable CollectQueuedTroops()
    {
        Hashtable table = new Hashtable();
        foreach (HealTroopInfo info in healList)
        {
            table[info.ID] = info.healing;
        }
        return table;
    }


    public void OnHealPressed()
    {
        // Recomputed here so the shortage maps and gold reflect the current counts and resources,
        // not those from when the panel was last drawn.
        this.CalculateCost();
       
        if (m_lackRes.Count> 0 || m_lackitem .Count > 0)
        {
            // With any shortage the request is deferred to the popup, which receives
            // SendHealRequire as a callback that takes a gold amount.
            UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter
            {
                lackItem =m_lackitem,
                lackRes = m_lackRes,
                requireRes = itemHT,
                action = Utils.XLAT("id_uppercase_instant_heal"),
                gold =gold,
                buyResourCallBack = SendHealRequire ,
                title = ScriptLocalization.Get("heal_notenoughresource_title"),
                content = ScriptLocalization.Get("heal_notenoughresource_description") ,
            }
            );  
        }
        else
        {
            // Nothing is missing, so the request goes out with the default gold of zero.
            this.SendHealRequire();
        }
    }

    private void SendHealRequire(int gold = 0)
    {
        // The gold amount must be affordable; otherwise only a toast is shown and no request is
        // sent.
        if (PlayerData.inst.hostPlayer.Currency < gold )
        {
            string content = ScriptLocalization.Get("toast_gold_not_enough");
            UIManager.inst.toast.Show(content);
        
            return;
        }

        // The hospital is looked up by building type.
        long buildingId = CityManager.inst.GetBuildingFromType("hospital").mID;

        MessageHub.inst.GetPortByAction("City:healTroops").SendRequest(Utils.Hash(
            "city_id", CityManager.inst.GetCityID(),
            "building_id", buildingId.ToString(),
            "troops", this.CollectQueuedTroops(),
            "gold", gold,
            "instant", false
        ),
            (bool bSuccess, object data) =>
            {
                // On success nothing happens here; the dialog closes itself through its
                // job-created handler once a healing job appears.
                if (bSuccess == true)
                {
                }
                else
                {
                    // On failure the dialog closes immediately.
                    UIManager.inst.CloseDlg();
                    //heath fail.
                }
            }, true);
    }


    private double CalcHealTime()
    {
        double totalTime = 0;
        foreach (HealTroopInfo info in this.healList) {
            Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID);
            // Each type's time is its count times the per-unit heal time, adjusted by the benefit
            // calculator with that unit's own key, and the adjusted times are summed; for example,
            // 10 units at 30 seconds give 300 before adjustment.
            totalTime += ConfigManager.inst.DB_BenefitCalc.GetFinalData(info.healing * unit.Heal_Time, unit.HEAL_TIME_CAL_LEY);
        }
        return totalTime;
    }

    private long CalcTotalQueuedTroops()
    {
        long totalCount = 0;

        foreach (HealTroopInfo info in healList)
        {
            // Zero counts add nothing, so the result is zero when nothing is queued or the list is
            // empty.
            totalCount += info.healing;
        }

        return totalCount;
    }

    private double CalcTotalResourceCost(CityManager.ResourceTypes resType, string excludeTroop = null)
    {
        double total = 0.0;
        foreach (HealTroopInfo info in this.healList)
        {
            switch (resType)
            {
                case CityManager.ResourceTypes.FOOD:
                    // The cost is the count times the unit's per-unit heal cost for this resource;
                    // for example, 10 units at 2.5 food add 25. Each call sums one resource, so
                    // CalculateCost walks the list four times.
                    total += info.healing * ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID).Heal_Food_Benifit;
                    break;
                case CityManager.ResourceTypes.WOOD:
                    total += info.healing * ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID).Heal_Wood_Benifit;
                    break;
                case CityManager.ResourceTypes.SILVER:
                    total += info.healing * ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID).Heal_Silver_Benifit;
                    break;
                case CityManager.ResourceTypes.ORE:
                    total += info.healing * ConfigManager.inst.DB_Unit_Statistics.GetData(info.ID).Heal_Ore_Benifit;
                    break;
            }
        }
        return total;
    }
}
