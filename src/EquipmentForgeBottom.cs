/*
 * Drives the bottom bar of the forge screen for the hero or dragon knight bag. Init shows one of
 * four states: forge building under construction, a running forge job, a selected scroll ready to
 * forge, or nothing. A running job shows a timer, the gold cost to speed up (refreshed each
 * second) and a preview of the item. A selected scroll shows normal and instant buttons with
 * computed costs. Job creation and removal events rebuild the bar or close the dialog, and
 * ClearEvent detaches them before each Init and on Dispose.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UI;

public class EquipmentForgeBottom : MonoBehaviour
{
    public GameObject forging;
    public GameObject normal;
    public GameObject hasEquipment;
    public TimerHUDUIItem timerHUDUIItem;
    public UIButton instantBtn;
    public UIButton normalBtn;
    public UILabel timeCost;
    public UILabel goldSpeedupLabel;
    public UILabel instantGoldLabel;
    public UILabel constructingLabel;
    public UILabel desLabel;
    public UITexture equipemntTextue;

    /// <summary>
    /// These are the last values passed to Init, which OnJobCreate and OnJobRemove reuse to rebuild
    /// the same view.
    /// </summary>
    private int scrollID;
    /// <summary>
    /// This stays null unless Init finds a config entry for a nonzero scrollID, and ConfigBtns
    /// needs it to be set.
    /// </summary>
    private ConfigEquipmentScrollInfo scrollInfo;
    /// <summary>
    /// instantGold prices resources, items and forge time, while normalGold prices only resources
    /// and items.
    /// </summary>
    private int instantGold;
    private int normalGold;
    private BagType bagType;

    /// <summary>
    /// ConfigBtns fills these shortfall tables. If either is non-empty, normal forging first opens
    /// the buy-resources popup.
    /// </summary>
    private Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
    private Dictionary<string, long> m_lackRes = new Dictionary<string, long>(4);
    /// <summary>
    /// One requirement table is shared by ConfigBtns, the cost calculations and the resource popup.
    /// It is cleared and refilled on each ConfigBtns call.
    /// </summary>
    private Hashtable requireHT = new Hashtable();

    public void Dispose()
    {
        ClearEvent();
        BuilderFactory.Instance.Release(equipemntTextue);
    }

    /// <summary>
    /// Removing a handler that is not attached does nothing, so this can run before every Init.
    /// Oscillator is only touched when IsAvailable reports true.
    /// </summary>
    void ClearEvent()
    {
        JobManager.Instance.OnJobCreated -= OnJobCreate;
        JobManager.Instance.OnJobRemove -= OnJobRemove;

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondHandler;
        }
    }

    /// <summary>
    /// Bag types other than Hero and DragonKnight map to TIMER_NONE here and to JOB_UNKNOWN in
    /// GetJobEvent.
    /// </summary>
    private TimerType GetTimerType()
    {
        if (bagType == BagType.Hero)
            return TimerType.TIMER_FORGE;

        if (bagType == BagType.DragonKnight)
            return TimerType.TIMER_DK_FORGE;

        return TimerType.TIMER_NONE;
    }

    private JobEvent GetJobEvent()
    {
        if (bagType == BagType.Hero)
            return JobEvent.JOB_FORGE;

        if (bagType == BagType.DragonKnight)
            return JobEvent.JOB_DK_FORGE;

        return JobEvent.JOB_UNKNOWN;
    }

    public void Init(BagType bagType, int scrollID)
    {
        // Init also runs from the job callbacks, so detaching first keeps each handler attached
        // only once.
        ClearEvent();
        scrollInfo = null;

        this.bagType = bagType;
        this.scrollID = scrollID;
        JobHandle forgingJob = JobManager.Instance.GetSingleJobByClass(GetJobEvent());
        constructingLabel.gameObject.SetActive(false);
        // Construction takes priority over a running job: all three panels are hidden and only the
        // tip shows.
        if (EquipmentManager.Instance.IsForgeConstructing(this.bagType))
        {
            forging.SetActive(false);
            normal.SetActive(false);
            hasEquipment.SetActive(false);
            constructingLabel.gameObject.SetActive(true);
            constructingLabel.text = Utils.XLAT("forge_building_upgrade_tip");
        }
        else
        {
            if (forgingJob != null)
            {
                forging.SetActive(true);
                normal.SetActive(false);
                hasEquipment.SetActive(false);
                double leftTime = forgingJob == null ? 0 : forgingJob.LeftTime();
                double totalTime = forgingJob == null ? 0 : forgingJob.Duration();
                double freetimeSeconds = 0;

                timerHUDUIItem.mJobID = forgingJob.GetJobID();
                timerHUDUIItem.mFreeTimeSecs = freetimeSeconds;
                timerHUDUIItem.SetDetails("time_bar_forging", string.Empty, GetTimerType(), leftTime, totalTime, 0, null, null);

                // Clearing before adding keeps a single speed-up handler across repeated Init
                // calls.
                timerHUDUIItem.speedUpBt.onClick.Clear();
                timerHUDUIItem.speedUpBt.onClick.Add(new EventDelegate(OnTimerSpeedUpBtnPressed));

                Oscillator.Instance.secondEvent += OnSecondHandler;

                // It is called once right away so the gold label is filled before the first tick.
                OnSecondHandler(0);

                // The job's data Hashtable carries the equipment config ID under
                // "item_property_id", parsed from its string form.
                int itemID = int.Parse((forgingJob.Data as Hashtable)["item_property_id"].ToString());

                ConfigEquipmentMainInfo equipment = ConfigManager.inst.GetEquipmentMain(bagType).GetData(itemID);
                string itemName = Utils.GetColoredString(equipment.LocName, EquipmentConst.QULITY_COLOR_MAP[equipment.quality]);
                desLabel.text = string.Format(Utils.XLAT("forge_in_process_notice"), itemName);

                BuilderFactory.Instance.Build(equipemntTextue, equipment.ImagePath, null, true, false);
            }
            else
            {
                forging.SetActive(false);

                // scrollID 0 means no scroll is chosen, so scrollInfo stays null and both panels
                // are hidden.
                if (scrollID != 0)
                {
                    scrollInfo = ConfigManager.inst.GetEquipmentScroll(bagType).GetData(scrollID);
                }

                if (scrollInfo == null)
                {
                    hasEquipment.SetActive(false);
                    normal.SetActive(false);
                }
                else
                {
                    hasEquipment.SetActive(false);
                    normal.SetActive(true);

                    normalBtn.onClick.Clear();
                    instantBtn.onClick.Clear();
                    normalBtn.onClick.Add(new EventDelegate(OnNormalBtnClick));
                    instantBtn.onClick.Add(new EventDelegate(OnInstBuildPressed));

                    ConfigBtns();
                }
            }
        }
        // These are subscribed in every state, including construction, so the bar reacts whenever
        // any job appears or ends.
        JobManager.Instance.OnJobCreated += OnJobCreate;
        JobManager.Instance.OnJobRemove += OnJobRemove;
    }

    /// <summary>
    /// Removing this bag's forge job closes the dialog. A building-construction job change rebuilds
    /// the bar so the construction state is checked again.
    /// </summary>
    void OnJobRemove(long jobId)
    {
        JobHandle jobHandle = JobManager.Instance.GetJob(jobId);
        if (jobHandle.GetJobEvent() == GetJobEvent())
        {
            UIManager.inst.CloseDlg();
        }
        else if (jobHandle.GetJobEvent() == JobEvent.JOB_BUILDING_CONSTRUCTION)
        {
            Init(bagType, scrollID);
        }
    }

    /// <summary>
    /// Any new job, whatever its type, rebuilds the whole bar.
    /// </summary>
    void OnJobCreate(long jobId)
    {
        Init(bagType, scrollID);
    }

    /// <summary>
    /// Builds the requirement table from the selected scroll. Steel comes from the enhance-level-0
    /// property after benefit adjustment, rounded up. Materials are keyed by their shop internal id
    /// as a string. Forge time also comes after benefit adjustment. The instant price includes
    /// time, then time is removed before pricing the normal path and finding shortfalls.
    /// </summary>
    private void ConfigBtns()
    {
        requireHT.Clear();
        Hashtable resourceHash = new Hashtable();

        ConfigEquipmentPropertyInfo propertyInfo = ConfigManager.inst.GetEquipmentProperty(bagType).GetDataByEquipIDAndEnhanceLevel(scrollInfo.equipmenID, 0);

        // CeilToInt rounds any fraction up, so an adjusted 120.2 costs 121 steel.
        int steel = Mathf.CeilToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData(propertyInfo.steelValue, "calc_crafting_steel_cost"));

        resourceHash[ItemBag.ItemType.steel] = steel;

        Hashtable itemHash = new Hashtable();
        List<Materials.MaterialElement> items = scrollInfo.Materials.GetMaterials();
        for (int i = 0; i < items.Count; i++)
        {
            ShopStaticInfo shopStaticInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(items[i].internalID);

            // Materials with no shop entry are left out of the table, so they add no cost and
            // never count as lacking.
            if (shopStaticInfo == null)
                continue;
            itemHash[shopStaticInfo.internalId.ToString()] = items[i].amount;
        }
        float orignTime = ConfigManager.inst.DB_BenefitCalc.GetFinalData(scrollInfo.forgeDuration, "calc_crafting_time");
        requireHT["time"] = orignTime;
        requireHT["resources"] = resourceHash;
        requireHT["items"] = itemHash;
        instantGold = ItemBag.CalculateCost(requireHT);
        Utils.SetPriceToLabel(instantGoldLabel, instantGold);

        // Once "time" is removed, normalGold and both lack tables cover only resources and items.
        requireHT.Remove("time");
        normalGold = ItemBag.CalculateCost(requireHT);
        m_lackRes = ItemBag.CalculateLackResources(requireHT);
        m_lackitem = ItemBag.CalculateLackItems(requireHT);

        timeCost.text = Utils.FormatTime((int)orignTime, false, false);

        // Both buttons are enabled and shown only when the player owns at least one scroll item.
        instantBtn.isEnabled = normalBtn.isEnabled = ItemBag.Instance.GetItemCount(scrollInfo.itemID) > 0;
        instantBtn.gameObject.SetActive(ItemBag.Instance.GetItemCount(scrollInfo.itemID) > 0);
        normalBtn.gameObject.SetActive(ItemBag.Instance.GetItemCount(scrollInfo.itemID) > 0);

    }


    /// <summary>
    /// On each tick this updates the timer and reprices the remaining time in gold. With no job, 0
    /// seconds is used, and negative costs are clamped to 0. The label is yellow when the player's
    /// currency covers the cost and red otherwise.
    /// </summary>
    void OnSecondHandler(int timeStamp)
    {
        timerHUDUIItem.OnUpdate(timeStamp);

        JobHandle job = JobManager.Instance.GetSingleJobByClass(GetJobEvent());
        int timeRemaining = job == null ? 0 : job.LeftTime();

        int goldValue = ItemBag.CalculateCost(timeRemaining, 0);
        if (goldValue < 0) goldValue = 0;

        goldSpeedupLabel.text = Utils.FormatThousands(goldValue.ToString());
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= goldValue)
        {
            goldSpeedupLabel.color = Color.yellow;
        }
        else
        {
            goldSpeedupLabel.color = Color.red;
        }
    }

    private void OnNormalBtnClick()
    {
        // When anything is lacking, the popup shows the shortfalls and normalGold, and its
        // callback calls SendForgeRequest with the gold amount. Otherwise the forge request goes
        // out directly with 0 gold.
        if (m_lackRes.Count > 0 || m_lackitem.Count > 0)
        {
            UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter()
            {
                lackItem = m_lackitem,
                lackRes = m_lackRes,
                requireRes = requireHT,
                action = Utils.XLAT("id_uppercase_forge"),
                gold = normalGold,
                buyResourCallBack = SendForgeRequest,
                title = ScriptLocalization.Get("id_uppercase_not_enough_resources"),
                content = ScriptLocalization.Get("forge_not_enough_resources_description")
            });
        }
        else
        {
            SendForgeRequest();
        }
    }

    private void SendForgeRequest(int result = 0)
    {
        // result is the gold spent covering shortfalls. If it exceeds the player's currency, a tip
        // is shown and no request is sent.
        if (result > GameEngine.Instance.PlayerData.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
        }
        else
        {
            // false selects normal, timed forging, and the dialog closes once the request
            // succeeds.
            EquipmentManager.Instance.ForgeEquipment(bagType, scrollID, false, result, delegate (bool arg1, object arg2) {
                if (arg1)
                {
                    UIManager.inst.CloseDlg();
                }
            });
        }
    }

    /// <summary>
    /// This charges instantGold. A successful response carries "equip_id", the config ID used for
    /// the chat announcement, and "item_id", passed to the success popup; both are parsed from
    /// strings.
    /// </summary>
    private void OnInstantBtnClick()
    {
        EquipmentManager.Instance.ForgeEquipment(bagType, scrollID, true, instantGold, delegate (bool arg1, object arg2) {
            if (arg1)
            {
                Hashtable data = arg2 as Hashtable;
                int itemID = int.Parse(data["equip_id"].ToString());
                ConfigEquipmentMainInfo info = ConfigManager.inst.GetEquipmentMain(bagType).GetData(itemID);

                if (bagType == BagType.Hero)
                {
                    ChatMessageManager.SendForgeSuccessMessage(info.LocNameId, info.quality, itemID, 0);
                }
                else
                {
                    ChatMessageManager.SendForgeDKSuccessMessage(info.LocNameId, info.quality, itemID, 0);
                }
                UIManager.inst.OpenPopup("Equipment/EquipmentForgeSuccessfullyPopup", new EquipmentForgeSuccessfullyPopup.Parameter()
                {
                    bagType = bagType,
                    equipmenItemID = int.Parse(data["item_id"].ToString())
                });
            }
        });
    }

    /// <summary>
    /// The gold must be confirmed first, and OnInstantBtnClick runs only from the confirm button.
    /// The "num" parameter puts the gold amount into the localized text.
    /// </summary>
    private void OnInstBuildPressed()
    {
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("num", instantGold.ToString());
        string description = ScriptLocalization.GetWithPara("confirm_gold_spend_forge_instant_desc", para);
        UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter() {
            confirmButtonClickEvent = () => { OnInstantBtnClick(); },
            description = description,
            goldNum = instantGold });
    }

    /// <summary>
    /// The cost is recomputed from the job's remaining time at the moment of the press, not read
    /// from the label. If the gold is short a toast is shown; otherwise "City:speedUpByGold" is
    /// sent with the job id and gold, and the dialog closes on success.
    /// </summary>
    private void OnTimerSpeedUpBtnPressed()
    {
        JobHandle jobHandle = JobManager.Instance.GetSingleJobByClass(GetJobEvent());
        if (jobHandle != null)
        {
            Hashtable param = new Hashtable();
            param.Add("time", jobHandle.LeftTime());
            int cost = ItemBag.CalculateCost(param);
            if (PlayerData.inst.hostPlayer.Currency < cost)
            {
                string flutterString = ScriptLocalization.Get("toast_gold_not_enough_speed_up");
                UIManager.inst.toast.Show(flutterString);
            }
            else
            {
                Hashtable postData = new Hashtable();
                postData.Add("job_id", jobHandle.GetJobID());
                postData.Add("gold", cost);
                RequestManager.inst.SendRequest("City:speedUpByGold", postData, delegate (bool success, object orgData) {
                    if (success)
                    {
                        UIManager.inst.CloseDlg();
                    }

                });
            }
        }
    }
}
