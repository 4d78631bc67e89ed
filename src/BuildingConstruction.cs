/*
 * Runs a dialog for building or upgrading one building level: it shows the cost, the requirements
 * and the rewards, and starts a normal build, an instant build for gold, or a queue purchase.
 * OnOpen stores the building id, the target level and the plot. OnShow subscribes to city, job and
 * benefit events, creates the plot preview and calls Init. Init reads the config for the level,
 * computes time and gold costs, and calls SetDetails, whose ResetData destroys the old rows. It
 * then rebuilds the rows downward through the shared _requirementsY cursor and leaves speedTime,
 * gold, the shortfall maps and the popup flags for the button handlers. Each subscribed event
 * re-runs Init, and OnHide unsubscribes.
 */
using DB;
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class BuildingConstruction : Dialog
{
    /// <summary>
    /// Argument for OnOpen. The plot may be null; OnShow and Init skip the plot-specific work when
    /// it is.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public string buildingid;
        /// <summary>
        /// Init treats a value above 1 as an upgrade and also loads the config for this level minus
        /// one, so it can show reward deltas.
        /// </summary>
        public int tarLevel;
        public GameObject targetPlot;
    }

    /// <summary>
    /// Each value other than NONE picks a template row in AddRequirement, which clones it under the
    /// template's own parent.
    /// </summary>
    public enum Requirement
    {
        NONE,
        FOOD,
        WOOD,
        SILVER,
        ORE,
        BUILDING,
        ITEM,
        QUEUE,
        LIMIT,
    }

    /// <summary>
    /// HERO_XP and POWER rows show only "+new value". DEFAULT rows show the old value and a signed
    /// delta for one property.
    /// </summary>
    public enum Rewards
    {
        NONE,
        HERO_XP,
        POWER,
        DEFAULT,
    }

    [Tooltip("The build zoom distance")]
    public float zoomFocusDis = 0.8f;
    public float strongholdZoomFocusDis = 0.8f;
    public UITexture mBuildingIcon;
    public UILabel mTargetLevel;
    public UILabel mCurLevel;
    public UILabel mConstructionTimeBoost;
    public UILabel mInstantBuildValue;
    public UILabel mDialogTitle;
    public UILabel msmallTitle;
    /// <summary>
    /// Hidden templates for the requirement rows. mQueueFullReqBtn also fixes where the first row
    /// starts, in ResetData.
    /// </summary>
    public GameObject mQueueFullReqBtn;
    public GameObject mBuildingReqBtn;
    public GameObject mWoodReqBtn;
    public GameObject mFoodReqBtn;
    public GameObject mSilverReqBtn;
    public GameObject mOreReqBtn;
    public GameObject mItemReqBtn;
    public GameObject mBuildLimitReqBtn;
    /// <summary>
    /// Positioned by Init with AdjustHeight after the last requirement row, so it sits between the
    /// requirements and the rewards.
    /// </summary>
    public GameObject mRewardHeader;
    public GameObject mRewardHeroXP;
    public GameObject mRewardPower;
    public GameObject mRewardDefault;
    public UIButton mBuildBtn;
    public UIButton mInstBuidBtn;
    public UILabel mBuildLabel;
    public UILabel mInstBuildLabel;
    /// <summary>
    /// Init sets its width and alpha according to whether the target plot has a SuperPlotController
    /// parent.
    /// </summary>
    public UITexture dynaBG;
    public GameObject mQueueSpeedupPopup;
    public UIScrollView sv;
    /// <summary>
    /// Receives every benefit reward row, plus one final call with the last row made.
    /// </summary>
    public ConstructionInfoComponent consructionInfo;
    private GameObject _targetPlot;

    /// <summary>
    /// Holds every cloned row, requirement and reward alike, so ResetData can destroy them all in
    /// one pass.
    /// </summary>
    private List<GameObject> _requirements = new List<GameObject>();
    private string _buildingClass = string.Empty;

    private Action _onFinished;
    /// <summary>
    /// Full instant cost that SetDetails copies from Init. InstantSpendGold compares it against the
    /// player's currency.
    /// </summary>
    private int _instBuildAmount = 0;

    // buildings' actions
    private event Action gotobtnDelegate;

    // is the queue is full ?
    private bool bQueueIsFull;
    /// <summary>
    /// Layout cursor that moves down, decreasing, as AdjustHeight places each row. ResetData resets
    /// it, and Init re-bases it before the property rows.
    /// </summary>
    private float _requirementsY;
    private float _rewardsY;

    // cache benefit data
    private CityManager.BuildingItem _buildingItem = null;
    /// <summary>
    /// Construction seconds after benefits, from Init. It drives the queue-full check and is passed
    /// to the create and upgrade calls.
    /// </summary>
    private double speedTime = 0;
    /// <summary>
    /// Gold price of the resources and items alone. Init computes it after removing "time" from
    /// requireHT.
    /// </summary>
    private int gold = 0;

	/// <summary>
	/// Passed with m_lackRes to the resource popup. Init clears both maps on every run.
	/// </summary>
	Dictionary<string, int> m_lackitem   = new Dictionary<string, int>(1);
	/// <summary>
	/// Maps an icon path to a shortfall amount. Dictionary.Add throws on a repeated key, so each
	/// icon path may appear only once per Init run.
	/// </summary>
	Dictionary<string, long> m_lackRes   = new Dictionary<string, long>(4);
    /// <summary>
    /// Handle kept so OnBenefitChange can close the open resource popup and reopen it with
    /// recomputed data.
    /// </summary>
    private UI.Popup resPopUp;
    /// <summary>
    /// Set by BuildItemRequirement when the player is short of a required item that has no shop
    /// entry. While it is set, both build buttons show the insufficient-items popup instead of
    /// building.
    /// </summary>
    private ItemStaticInfo itemLackCannotBuy = null;
    private int itemLackNeedValue = 0;
    /// <summary>
    /// Instant cost including construction time. OnInstBuildPressed shows it in the gold
    /// confirmation.
    /// </summary>
    private int instBuildAmount = 0;
	/// <summary>
	/// Filled by Init with "time", "resources" and "items" for ItemBag.CalculateCost. "time" is
	/// removed before the gold price is computed, so the popup receives the table without it.
	/// </summary>
	System.Collections.Hashtable requireHT = new System.Collections.Hashtable();
	/// <summary>
	/// Set by Init when any resource or item is short. OnBuildPressed then opens the resource popup
	/// instead of calling NormalBuild directly.
	/// </summary>
	bool bshowPopup = false;
    private string _buildingid;
    private int _level;
	static Action<bool,object> bbu = null;
	/// <summary>
	/// Filled by GetWillUnlockedHero, which appends and never clears the list.
	/// </summary>
	List<LegendInfo> unlockLegends = new List<LegendInfo>();

    public void SetDetails( CityManager.BuildingItem buildingItem, string iconStr, int buildingLevel, double normalSeconds,
                            double boostSeconds, int instBuildAmount, string buildingName, GameObject targetPlot, int iLevel,
                            string buildingClass, Action onFinished)
    {
		// The cached building item decides whether NormalBuild and the instant paths upgrade an
		// existing building or create a new one on _targetPlot.
		_buildingItem = buildingItem;
        _targetPlot = targetPlot;
        _buildingClass = buildingClass;
        _onFinished = onFinished;
        _instBuildAmount = instBuildAmount;
		// Cleared on each refresh and set again by SetQueueFull when Init adds a queue row.
		bQueueIsFull = false;

        mTargetLevel.text = buildingLevel.ToString();
        // The level before the target. For example, target 5 shows 4 as the current level.
        mCurLevel.text = (buildingLevel - 1).ToString();
        mConstructionTimeBoost.text = Utils.ConvertSecsToString(boostSeconds);
        mInstantBuildValue.text = Utils.FormatThousands(instBuildAmount.ToString());
        mDialogTitle.text = I2.Loc.ScriptLocalization.Get(buildingName);
        msmallTitle.text = mDialogTitle.text;
        // Destroys the previous rows and resets the layout cursor, so SetDetails must run before
        // any AddRequirement or AddRewards call.
        ResetData();
    }

    public void SetQueueFull()
    {
        bQueueIsFull = true;
    }

    // Pre-conditions that should be met before continuing
    public GameObject AddRequirement(Requirement requirement, string icon, string name,
                                     double amount, double need, EventDelegate ed = null,
                                     double originNeed = 0)
    {
        // Clones the template for the type, places it with AdjustHeight, replaces the get-more
        // button's handlers with ed, and fills the row. A row is met when amount >= need, except
        // queue and limit rows, which are met when amount < need. The row is recorded for cleanup.
        GameObject toAdd = null;

        switch (requirement)
        {
            case Requirement.FOOD:
                toAdd = NGUITools.AddChild(mFoodReqBtn.transform.parent.gameObject, mFoodReqBtn);
                break;
            case Requirement.WOOD:
                toAdd = NGUITools.AddChild(mWoodReqBtn.transform.parent.gameObject, mWoodReqBtn);
                break;
            case Requirement.SILVER:
                toAdd = NGUITools.AddChild(mSilverReqBtn.transform.parent.gameObject, mSilverReqBtn);
                break;
            case Requirement.ORE:
                toAdd = NGUITools.AddChild(mOreReqBtn.transform.parent.gameObject, mOreReqBtn);
                break;
            case Requirement.QUEUE:
                toAdd = NGUITools.AddChild(mQueueFullReqBtn.transform.parent.gameObject, mQueueFullReqBtn);
                break;
            case Requirement.LIMIT:
                toAdd = NGUITools.AddChild(mBuildLimitReqBtn.transform.parent.gameObject, mBuildLimitReqBtn);
                break;
            case Requirement.BUILDING:
                toAdd = NGUITools.AddChild(mBuildingReqBtn.transform.parent.gameObject, mBuildingReqBtn);
                break;
            case Requirement.ITEM:
                toAdd = NGUITools.AddChild(mItemReqBtn.transform.parent.gameObject, mItemReqBtn);
                break;
            default:
                break;
        }

        toAdd.SetActive(true);
        AdjustHeight(ref toAdd);

        // request btn script
        ConstructionRequirementBtn row = toAdd.GetComponent<ConstructionRequirementBtn>();
        UIButton gotobtn = row.mGetMoreBtn.GetComponent<UIButton>();
        // Removes any handlers carried over from the template, so only ed runs. With ed null the
        // button has no click handler.
        gotobtn.onClick.Clear();
        if (ed != null){
            gotobtn.onClick.Add(ed);
        }

        switch (requirement)
        {
            case Requirement.ITEM:
                {
                    // name holds a numeric id. If a shop entry has that id, the item comes from
                    // the entry's item id; otherwise the id is used as the item id. int.Parse
                    // throws on a non-numeric name.
                    int itemid = int.Parse(name);
					ShopStaticInfo shopdata = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(itemid);
					ItemStaticInfo item_info = ConfigManager.inst.DB_Items.GetItem(shopdata == null ? itemid : shopdata.Item_InternalId);
					row.SetDetails(icon, amount.ToString() + "/" + need.ToString(), Utils.XLAT(item_info.Loc_Name_Id), amount >= need);
					row.SetShopInfo(shopdata);
					row.SetItemInfo(item_info);
					row.SetRequirement(amount, need);

					// Only a short row gets the get-more label.
					if (amount < need)
                        row.SetLabel(I2.Loc.ScriptLocalization.Get("construction_requirements_get_more"));
                }
                break;
            case Requirement.BUILDING:
                {
                	// Need shows as "LV.n". BuildItemRequirement passes -1 as the amount when no
                	// such building exists, which fails the check.
                	row.SetDetails(icon, "LV." + need.ToString(), name, amount >= need);
                    row.SetLabel(I2.Loc.ScriptLocalization.Get("construction_requirements_go_to"));
                }
                break;
            case Requirement.FOOD:
            case Requirement.WOOD:
            case Requirement.SILVER:
            case Requirement.ORE:
                {
                    // Init passes the benefit-adjusted cost as need and the base cost as
                    // originNeed, and DecurateString colours the text from that comparison.
                    row.SetDetails(icon, DecurateString(amount, need, originNeed), null, amount >= need);
                }
                break;
            case Requirement.QUEUE:
                {
                    // Amount is the number of buildings in progress and need the allowed queue
                    // count. For example, 2/2 is unmet and shows the queue-full label.
                    row.SetDetails(icon, Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need),
                                   amount < need ? "QUEUE" : I2.Loc.ScriptLocalization.Get("id_uppercase_queue_full"), amount < need);
					// The button label follows the same remaining-time test as
					// OnSpeedUpBtnPressed, so the text matches what the click does.
					row.SetLabel(GetQueueRequireLabelString());
                }
                break;
            case Requirement.LIMIT:
                {
                    row.SetDetails(icon, Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need),
                                   amount < need ? "LIMIT" : "LIMIT FULL", amount < need, false);
                }
                break;
        }

        _requirements.Add(toAdd);

        return toAdd;
    }

    /// <summary>
    /// Builds the "amount/need" text with NGUI colour tags. Amount is red when below need. Need is
    /// green when benefits lowered it below the original, red when above, and untagged when equal.
    /// For example, amount 500, need 800 and original 1000 give [e71200]500[-]/[00ff00]800, with
    /// the numbers formatted by ConvertNumberToNormalString.
    /// </summary>
    private string DecurateString(double amount, double need, double originNedd = 0)
    {
        string redStr = "[e71200]";
        string endStr = "[-]";
        string greenStr = "[00ff00]";
        string fmt = "{0}{1}{2}/{3}{4}";

        string startAmountoRed = amount < need ? redStr : string.Empty;
        string amountStr = Utils.ConvertNumberToNormalString((long)amount);
        string amountToEnd = amount < need ? endStr : string.Empty;

        string startNeedToGreenOrRed = string.Empty;
        if (need < originNedd)
        {
            startNeedToGreenOrRed = greenStr;
        }
        else if (need > originNedd)
        {
            startNeedToGreenOrRed = redStr;
        }

        string needStr = Utils.ConvertNumberToNormalString((long)need);

        return string.Format(fmt, startAmountoRed, amountStr, amountToEnd, startNeedToGreenOrRed, needStr);
    }

    /// <summary>
    /// Adjust the height after a new prefab was added.  This is used to
    /// adjust the dialog dynamically
    /// </summary>
    /// <param name="prefab"></param>
    private void AdjustHeight(ref GameObject prefab)
    {
        // Steps down half the height, centres the row there, then steps down the other half, so
        // rows stack edge to edge. For example, cursor 100 and height 40 place the row at 80 and
        // leave the cursor at 60. Height is an int, so an odd height drops one unit.
        _requirementsY -= prefab.GetComponent<UIWidget>().height / 2;
        Utils.SetLPY(prefab, _requirementsY);
        _requirementsY -= prefab.GetComponent<UIWidget>().height / 2;
    }

    /// <summary>
    /// Clones the matching reward template and places it with AdjustHeight like the requirement
    /// rows. For HERO_XP and POWER, before is ignored.
    /// </summary>
    public GameObject AddRewards(Rewards reward, string icon, string name, double now, double before)
    {
        GameObject toAdd = null;

        switch (reward)
        {
            case Rewards.HERO_XP:
                {
                    toAdd = NGUITools.AddChild(mRewardHeroXP.transform.parent.gameObject, mRewardHeroXP);
                    toAdd.SetActive(true);
                    AdjustHeight(ref toAdd);

                    ConstructionRewardBtn row = toAdd.GetComponent<ConstructionRewardBtn>();
                    row.SetDetails(null, "+" + Utils.ConvertNumberToNormalString((long)now), null);
                }
                break;
            case Rewards.POWER:
                {
                    toAdd = NGUITools.AddChild(mRewardPower.transform.parent.gameObject, mRewardPower);
                    toAdd.SetActive(true);
                    AdjustHeight(ref toAdd);

                    ConstructionRewardBtn row = toAdd.GetComponent<ConstructionRewardBtn>();
                    row.SetDetails(null, "+" + Utils.ConvertNumberToNormalString((long)now), null);
                }
                break;
            case Rewards.DEFAULT:
                {
                    // name must be a numeric property id. int.Parse throws otherwise, and with no
                    // definition no row is made.
                    PropertyDefinition pd = ConfigManager.inst.DB_Properties[int.Parse(name)];
                    if (pd != null)
                    {
                        toAdd = NGUITools.AddChild(mRewardDefault.transform.parent.gameObject, mRewardDefault);
                        // Takes x and z from the template; AdjustHeight then sets y.
                        toAdd.transform.localPosition = mRewardDefault.transform.localPosition;
                        toAdd.SetActive(true);
                        AdjustHeight(ref toAdd);

                        ConstructionRewardBtn row = toAdd.GetComponent<ConstructionRewardBtn>();
                        // The sign comes from comparing now with before, and the magnitude from
                        // Abs. For a Percent property, before 0.10 and now 0.15 show 10% then +5%.
                        string addsymbole = (now >= before) ? "+" : "-";
                        if (pd.Format == PropertyDefinition.FormatType.Integer)
                        {
                            row.SetDetails(null, "[B4B4B4]" + Utils.ConvertNumberToNormalString((long)before) + "[-]" +
                                "[54AE07]" + addsymbole + Utils.ConvertNumberToNormalString((long)Math.Abs(now - before)) + "[-]", pd.Name);
                        }
                        else if (pd.Format == PropertyDefinition.FormatType.Percent)
                        {
                            row.SetDetails(null, "[B4B4B4]" + Utils.ConvertNumberToNormalString3(before * 100) + "%[-]" +
                                "[54AE07]" + addsymbole + Utils.ConvertNumberToNormalString3(Math.Abs(now - before) * 100) + "%[-]", pd.Name);
                        }
                    }
                }
                break;
            default:
                break;
        }
        // toAdd is null when no row was made, and that null goes into the list too.
        _requirements.Add(toAdd);

        return toAdd;
    }

    public void ResetData()
    {
        // Cleared so that Init decides afresh whether an unbuyable item blocks building.
        itemLackCannotBuy = null;

        // remove the objects from the scene
        for (int i = _requirements.Count-1; i >= 0 ; --i)
        {
            // Unity destroys objects at the end of the frame, so old rows stay until then, even
            // though new rows are added at once.
            UnityEngine.Object.Destroy(_requirements[i]);
        }
        _requirements.Clear();

        // reset y position
        _requirementsY = mQueueFullReqBtn.transform.localPosition.y + mQueueFullReqBtn.GetComponent<UIWidget>().height / 2;
        _rewardsY = mRewardHeroXP.transform.localPosition.y;
    }

    public void OnCloseBtnPressed()
    {
        // The rows are destroyed before the dialog closes.
        ResetData();
        UIManager.inst.CloseDlg();
    }

    public void OnBackBtnPressed()
    {
        ResetData();
        UIManager.inst.BackToPreDlg();
    }

    public void OnGetMoreFoodBtnPressed()
    {
        // The four get-more handlers publish the city HUD resource-click event with their own
        // resource type.
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.FOOD);
    }

    public void OnGetMoreWoodBtnPressed()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.WOOD);
    }

    public void OnGetMoreSilverBtnPressed()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.SILVER);
    }

    public void OnGetMoreOreBtnPressed()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.ORE);
    }

    public void GetMoreOfItemPressed()
    {		
		// Finds the row through the clicked button's parent, so the get-more button must be a
		// direct child of the row.
		ConstructionRequirementBtn row = UICamera.selectedObject.transform.parent.GetComponent<ConstructionRequirementBtn>();
		if (row.GetShopInfo() != null ) 
		{
			ItemUseOrBuyPopup.Parameter _parameter = new ItemUseOrBuyPopup.Parameter();
			_parameter.shop_id = row.GetShopInfo().internalId;
			_parameter.type = ItemUseOrBuyPopup.Parameter.Type.BuyItem;
			// After a successful purchase, OnBuyCallBack re-runs Init, which refreshes the item
			// counts and button states.
			_parameter.onUseOrBuyCallBack = OnBuyCallBack;
			UIManager.inst.OpenPopup("ItemUseOrBuyPopup", _parameter);

		}
        else{
			// The item has no shop entry, so the player gets an insufficient-items popup with the
			// needed count instead of a purchase.
			UseItemCannotGoldPopup.Parameter _parameter = new UseItemCannotGoldPopup.Parameter ();
			ItemStaticInfo itemStaticInfo = row.GetItemInfo();
			_parameter.itemStaticInfo =itemStaticInfo;
			_parameter.btnText = Utils.XLAT("id_uppercase_get_more");
			_parameter.needvalue = Convert.ToInt32(row.GetNeeded());
			_parameter.contentText = itemStaticInfo.LocDescription;
			_parameter.titleText =  Utils.XLAT("id_uppercase_insufficient_items");
			UIManager.inst.OpenPopup ("UseItemCannotGoldPopup", _parameter);
		}
    }

    private void OnBuyCallBack(bool success, object data)
    {
        if (success)
        {
            Init();
        }
    }

    public void OnGotoBtnPressed()
    {
        if (gotobtnDelegate != null)
        {
            gotobtnDelegate();
        }
    }

    /// <summary>
    /// Bound to the queue row's button. If any building is in progress, the player is charged gold
    /// for the remaining time minus the free speed-up time. For example, 600 left and 300 free
    /// charges for 300. With 200 left and 300 free, the building's timer bar runs its free action
    /// instead. With no building in progress, the player is offered queue time.
    /// </summary>
    public void OnSpeedUpBtnPressed()
    {
        if (CityManager.inst.GetBuildingsInFlux() >= 1)
        {
            CityManager.BuildingItem buildingItem = CityManager.inst.FindFreeBuildQueueFluxBuilding();

            GoldConsumePopup.Parameter para = new GoldConsumePopup.Parameter();
            //cache
            Hashtable table = new Hashtable();

            // Assumes FindFreeBuildQueueFluxBuilding returns a building with an unfinished job.
            JobHandle job = JobManager.Instance.GetUnfinishedJob(buildingItem.mBuildingJobID);
            int leftTime = job.LeftTime();
            int freeTime = CityManager.inst.GetFreeSpeedUpTime();

            int needTime = leftTime - freeTime;

            //free
            if (needTime <= 0)
            {
                BuildingController con = CitadelSystem.inst.GetBuildControllerFromBuildingItem(buildingItem);
                CityTimerbar ctb = con.transform.gameObject.GetComponentInChildren<CityTimerbar>();
                if (null != ctb)
                {
                    // The free action runs after a 0.01 second delay rather than at once.
                    Utils.ExecuteInSecs(0.01f, () =>
                        {
                            ctb.OnFreeBtnPressed();
                        });
                }

                return;
            }

            table.Add("time", needTime);

            // The cost comes from the "time" entry alone.
            int goldNum = ItemBag.CalculateCost(table);

            // The confirmation callback recomputes the time and cost at click time, not at the
            // values shown here.
            para.confirmButtonClickEvent = ConFirmCallBack;
            para.lefttime = leftTime;
            para.goldNum = goldNum;
            para.freetime = freeTime;
            Dictionary<string, string> pars = new Dictionary<string, string>();
            pars.Add("num", goldNum.ToString());
            para.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc",pars);

            UIManager.inst.OpenPopup("GoldConsumePopup", para);
        }
        else
        {
			ShopStaticInfo shopInfo =  ConfigManager.inst.DB_Shop.GetShopData("shopitem_build_queue_middle");
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
			BuildQueuePopup.Parameter t = new BuildQueuePopup.Parameter();
			t.showLimit = true;
			t.needTimeString = Utils.FormatTime((int)speedTime, false, false);
			t.remainTimeString =  Utils.FormatTime(BuildQueueManager.Instance.GetRemainQueueTime(),false,false);
			// At least one queue item is bought; the rest is the missing seconds divided by the
			// seconds one item adds, rounded up, e.g. (7200 -
			// 3000) / 3600 gives 2.
			t.buyCount = Mathf.Max(1,Mathf.CeilToInt(((int)speedTime - BuildQueueManager.Instance.GetRemainQueueTime())/itemInfo.Value));
			BuildQueueManager.Instance.GetMoreQueueTime(t);
        }
    }

    /// <summary>
    /// Recomputes the remaining time minus free time and the gold price, then sends
    /// City:speedUpByGold. If the job has no positive server id, the building's own job id is sent.
    /// With no unfinished job, the timer bar's free action runs instead.
    /// </summary>
    private void ConFirmCallBack()
    {
        CityManager.BuildingItem buildingItem = CityManager.inst.FindFreeBuildQueueFluxBuilding();

        if (buildingItem != null)
        {
            BuildingController con = CitadelSystem.inst.GetBuildControllerFromBuildingItem(buildingItem);
            JobHandle job = JobManager.Instance.GetUnfinishedJob(buildingItem.mBuildingJobID);
            if (job != null)
            {
                Hashtable table = new Hashtable();

                int leftTime = job.LeftTime();
                int freeTime = CityManager.inst.GetFreeSpeedUpTime();
                leftTime = leftTime - freeTime;

                table.Add("time", leftTime);

                int goldNum = ItemBag.CalculateCost(table);

                Hashtable postData = new Hashtable();
                long jobId = job.ServerJobID;
                if (jobId <= 0)
                {
                    jobId = buildingItem.mBuildingJobID;
                }
                postData.Add("job_id", jobId);
                postData.Add("gold", goldNum);
                RequestManager.inst.SendRequest("City:speedUpByGold", postData, (bool ret, object data) =>
                {
                    if (ret)
                    {
                    }
                });
            }
            else
            {
                CityTimerbar byGold = con.transform.gameObject.GetComponentInChildren<CityTimerbar>();
                if (null != byGold)
                {
                    byGold.OnFreeBtnPressed();
                }
            }
        }
        else
        {
            D.warn("No construction happening.");
        }

    }

    /// <summary>
    /// Picks the queue row's button text: speed-up when time would remain after the free allowance,
    /// free when it would not, and get-more when nothing is in progress.
    /// </summary>
    private string GetQueueRequireLabelString()
    {
        if (CityManager.inst.GetBuildingsInFlux() >= 1)
        {
            CityManager.BuildingItem buildingItem = CityManager.inst.FindFreeBuildQueueFluxBuilding();
            JobHandle job = JobManager.Instance.GetJob(buildingItem.mBuildingJobID);
            int leftTime = job.LeftTime();
            int freeTime = CityManager.inst.GetFreeSpeedUpTime();

            if ((leftTime - freeTime) > 0)
            {
                return I2.Loc.ScriptLocalization.Get("id_uppercase_speedup");
            }
            else
            {
                return Utils.XLAT("id_uppercase_free");
            }
        }
        else{
            return Utils.XLAT("id_uppercase_get_more");
        }
    }

    /// <summary>
    /// Hides the inline queue popup, then asks the timer bar of the building
    /// FindShortestFluxBuilding returns to run its speed-up.
    /// </summary>
    public void OnQueueSpeedUpConfirmed()
    {
        OnQueueSpeedUpClosed();

        CityManager.BuildingItem buildingItem = CityManager.inst.FindShortestFluxBuilding();

        if (buildingItem != null)
        {
            BuildingController con = CitadelSystem.inst.GetBuildControllerFromBuildingItem(buildingItem);
            CityTimerbar byGold = con.transform.gameObject.GetComponentInChildren<CityTimerbar>();
            if (null != byGold)
            {
                byGold.OnSpeedUpBtnPressed();
            }
        }
        else
        {
            D.warn("No construction happening.");
        }
    }

    public void OnQueueSpeedUpClosed()
    {
        mQueueSpeedupPopup.SetActive(false);
    }

    /// <summary>
    /// The checks run in order: an unbuyable missing item blocks first, then a full queue offers
    /// queue time, then any shortage opens the resource popup. Only when none applies is
    /// NormalBuild called, with no extra gold.
    /// </summary>
    public void OnBuildPressed()
    {
        if (null != itemLackCannotBuy)
        {
			UseItemCannotGoldPopup.Parameter _parameter = new UseItemCannotGoldPopup.Parameter ();
			_parameter.itemStaticInfo =itemLackCannotBuy;
			_parameter.btnText = Utils.XLAT("id_uppercase_get_more");
			_parameter.needvalue = itemLackNeedValue;
			_parameter.contentText = itemLackCannotBuy.LocDescription;
			_parameter.titleText =  Utils.XLAT("id_uppercase_insufficient_items");
			UIManager.inst.OpenPopup ("UseItemCannotGoldPopup", _parameter);
            return;
        }
        // The queue test uses speedTime, so a longer construction can be blocked when a shorter
        // one would fit.
        if (BuildQueueManager.Instance.IsBuildQueueFull(speedTime))
        {
			ShopStaticInfo shopInfo =  ConfigManager.inst.DB_Shop.GetShopData("shopitem_build_queue_middle");
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
			BuildQueuePopup.Parameter t = new BuildQueuePopup.Parameter();
			t.showLimit = true;
			t.needTimeString = Utils.FormatTime((int)speedTime, false, false);
			t.remainTimeString =  Utils.FormatTime(BuildQueueManager.Instance.GetRemainQueueTime(),false,false);
			t.buyCount = Mathf.Max(1,Mathf.CeilToInt(((int)speedTime - BuildQueueManager.Instance.GetRemainQueueTime())/itemInfo.Value));
			BuildQueueManager.Instance.GetMoreQueueTime(t);
        }
        else
        {
			if (bshowPopup)
			{
				// The popup receives the shortfalls, the gold price and NormalBuild as its buy
				// callback, so the build starts from inside the popup.
				resPopUp = UIManager.inst.OpenPopup("BuildingResPopUp",new BuildingResPopUp.Parameter(){lackItem = m_lackitem,
				    lackRes = m_lackRes, action = mBuildLabel.text, requireRes = requireHT, gold = gold,buyResourCallBack = NormalBuild,
                    title = I2.Loc.ScriptLocalization.Get("construction_build_notenoughresource"),
                    content = I2.Loc.ScriptLocalization.Get("construction_build_notenoughresource_description")});
			}
			else
			{
				NormalBuild();
			}
        }
    }
    /// <summary>
    /// The gold parameter is what the player pays to cover shortfalls and hides the gold field. The
    /// dialog closes before the request goes out.
    /// </summary>
    void NormalBuild(int gold = 0)
    {
		// Stops before any request when the player cannot afford the extra gold.
		if (gold > PlayerData.inst.hostPlayer.Currency)
		{
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		if (null != _buildingItem)
		{
            OnCloseBtnPressed();
            // The false argument marks a normal build; the request carries speedTime and the gold.
            CityManager.inst.UpgradeBuilding(_buildingItem.mID, false, speedTime, gold);
			Utils.FindClass<CitadelSystem>().OnCityMapClicked();
		}
		else
		{
            // Send to server to build
            OnCloseBtnPressed();
			// Requires a non-null _targetPlot with a CityPlotController when no building item is
			// cached.
			CityManager.inst.CreateBuilding(_buildingid, _targetPlot.GetComponent<CityPlotController>().SlotId, 0, false, speedTime, gold);
			Utils.FindClass<CitadelSystem>().OnCityMapClicked();
		}

        AudioManager.Instance.PlaySound("sfx_building_begin", false);
    }

    /// <summary>
    /// Unless an unbuyable item is missing, the player confirms instBuildAmount in
    /// GoldConsumePopup. The confirm action then upgrades or creates with the instant flag set and
    /// zero time and gold. _buildingItem is read when the player confirms, not when the popup
    /// opens.
    /// </summary>
    public void OnInstBuildPressed()
    {
        string content = string.Empty;
        Dictionary<string, string> param = new Dictionary<string, string> { { "num", instBuildAmount.ToString() } };
        content = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_upgrade_instant_desc", param);
		if (itemLackCannotBuy != null)
		{
			UseItemCannotGoldPopup.Parameter _parameter = new UseItemCannotGoldPopup.Parameter ();
			_parameter.itemStaticInfo =itemLackCannotBuy;
			_parameter.btnText = Utils.XLAT("id_uppercase_get_more");
			_parameter.needvalue = itemLackNeedValue;
			_parameter.contentText = itemLackCannotBuy.LocDescription;
			_parameter.titleText =  Utils.XLAT("id_uppercase_insufficient_items");
			UIManager.inst.OpenPopup ("UseItemCannotGoldPopup", _parameter);
		}
        else{
            UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter()
            {
                confirmButtonClickEvent = ()=>{
                    if (null != _buildingItem)
                    {
                         OnCloseBtnPressed();
                        CityManager.inst.UpgradeBuilding(_buildingItem.mID, true, 0, 0);
                        Utils.FindClass<CitadelSystem>().OnCityMapClicked();
                    }
                    else
                    {
                        // Send to server to build
                         OnCloseBtnPressed();
                        CityManager.inst.CreateBuilding(_buildingid, _targetPlot.GetComponent<CityPlotController>().SlotId, 0, true, 0d, 0);
                        Utils.FindClass<CitadelSystem>().OnCityMapClicked();
                    }
                },
                description = content,goldNum = instBuildAmount
            });
        }


    }

    /// <summary>
    /// Same instant action without a confirmation. It compares currency with _instBuildAmount, and
    /// when the player is short it publishes the gold HUD click.
    /// </summary>
    public void InstantSpendGold()
    {
		if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= _instBuildAmount)
        {
			if (null != _buildingItem)
			{
			    OnCloseBtnPressed();
				CityManager.inst.UpgradeBuilding(_buildingItem.mID, true, 0, 0);
				Utils.FindClass<CitadelSystem>().OnCityMapClicked();
			}
			else
			{
				// Send to server to build
			    OnCloseBtnPressed();
				CityManager.inst.CreateBuilding(_buildingid, _targetPlot.GetComponent<CityPlotController>().SlotId, 0, true, 0, 0);
				Utils.FindClass<CitadelSystem>().OnCityMapClicked();
            }
		}
        else
        {
                GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.GOLD);
        }
    }

    private void Init()
    {
		// do dynamic data
		if (null != _targetPlot)
        {
            // A plot inside a SuperPlotController gets a narrower, opaque background. Any other
            // plot gets a wider, translucent one.
            SuperPlotController con = _targetPlot.GetComponentInParent<SuperPlotController>();
            if (null != con)
            {
                dynaBG.width = 1712;
                dynaBG.alpha = 1f;
            }
            else
            {

                dynaBG.width = 2800 + 336;
                dynaBG.alpha = 0.57254905f;
            }
        }

		// With no config for this level, Init returns before SetDetails, so the previous rows and
		// values stay.
		BuildingInfo data = ConfigManager.inst.DB_Building.GetData(_buildingid, _level);
		if (data == null)
			return;

        sv.ResetPosition();

		BuildingInfo lastData = null;
		string iconKey = data.Building_ImagePath + "_l" + CityManager.inst.GetIconLevelFromBuildingLevel(_level + 1, null);
		// An upgrade needs the previous level's config for the reward deltas and a selected
		// building to focus the camera on. If either is missing, Init returns before any row is
		// built.
		if (_level > 1)
		{
            mBuildLabel.text = Utils.XLAT("id_uppercase_upgrade");
			mInstBuildLabel.text = Utils.XLAT("id_uppercase_instant_upgrade");
			lastData = ConfigManager.inst.DB_Building.GetData(_buildingid, _level - 1);
			if (lastData == null)
				return;

            if (null == BuildingController.mSelectedBuildingItem || null == BuildingController.mSelectedBuildingController)
                return;

            if ("stronghold" == BuildingController.mSelectedBuildingItem.mType)
            {
                CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, mBuildingIcon, strongholdZoomFocusDis);
            }
            else
            {
                CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, mBuildingIcon, zoomFocusDis);
            }

            mBuildingIcon.gameObject.SetActive(false);
		}
		else
		{
            mBuildLabel.text = Utils.XLAT("id_uppercase_build");
			mInstBuildLabel.text = Utils.XLAT("id_uppercase_instant_build");
			mBuildingIcon.gameObject.SetActive(false);
		}

       
        // Cleared before any row is rebuilt, because the maps use Add and would throw on keys left
        // from an earlier run.
        m_lackRes.Clear();
        m_lackitem.Clear();
		requireHT.Clear();
        int numInFlux = CityManager.inst.GetBuildingsInFlux();
		System.Collections.Hashtable rss = new System.Collections.Hashtable();
		// The resource costs are the benefit-adjusted values. Items map each requirement id to its
		// value, so a repeated id keeps only the later value.
		rss[ItemBag.ItemType.food] = data.BenefitFood;
		rss[ItemBag.ItemType.wood] = data.BenefitWood;
		rss[ItemBag.ItemType.silver] = data.BenefitSilver;
		rss[ItemBag.ItemType.ore] = data.BenefitOre;
		
		System.Collections.Hashtable items = new System.Collections.Hashtable();
		items[data.Requirement_ID_1] =  data.Requirement_Value_1;
		items[data.Requirement_ID_2] =  data.Requirement_Value_2;
		items[data.Requirement_ID_3] =  data.Requirement_Value_3;
		items[data.Requirement_ID_4] =  data.Requirement_Value_4;
		items[data.Requirement_ID_5] =  data.Requirement_Value_5;
		
		double time = data.Build_Time;
		// Passes the config build time through the construction benefit calculation.
		speedTime = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)time, "calc_construction_time");
		requireHT["time"] = speedTime;
		requireHT["resources"] = rss;
		requireHT["items"] = items;
		
		// The first cost includes time, for the instant build. The second leaves time out and
		// prices only the resources and items.
		instBuildAmount = ItemBag.CalculateCost(requireHT);
		requireHT.Remove("time");
		gold = ItemBag.CalculateCost(requireHT);
		// Wipes the old rows and the cursor before the new rows. The selected building item it
		// stores decides upgrade versus create later.
		SetDetails( BuildingController.mSelectedBuildingItem, iconKey, _level,  time, speedTime, instBuildAmount,
                   data.Building_LOC_ID, _targetPlot, data.Building_Lvl, _buildingid, null);
		int allowedBuildQueue = BuildQueueManager.Instance.AllowedBuildQueue(0);
		bool isreqMet = true;
		bool isbuildMeet = true;
		bshowPopup = false;
		GameObject resReq = null;
		bool bResourceEmpty = false;
        // A queue row appears once the buildings in progress reach the allowed count. For example,
        // 2 in progress with 2 allowed adds it and marks the queue full, but the build button is
        // disabled only at PossibleMaxQueue.
        if (numInFlux >= allowedBuildQueue)
		{
			resReq = AddRequirement (Requirement.QUEUE, "Texture/BuildingConstruction/item_speed_ups", null, numInFlux, allowedBuildQueue, new EventDelegate (OnSpeedUpBtnPressed), 0);
            SetQueueFull();
        }
		if (numInFlux >= BuildQueueManager.Instance.PossibleMaxQueue){
			isreqMet = false;
		}

		// Only the first three requirement slots gate the buttons. Slots 4 and 5 still add rows
		// and shortfalls but never disable anything.
		if(!BuildItemRequirement(data.Requirement_ID_1, data.Requirement_Value_1,ref bResourceEmpty))
		{
			isbuildMeet = false;
			isreqMet = false;
		}
		if(!BuildItemRequirement(data.Requirement_ID_2, data.Requirement_Value_2, ref bResourceEmpty))
		{
			isbuildMeet = false;
			isreqMet = false;
		}
		if(!BuildItemRequirement(data.Requirement_ID_3, data.Requirement_Value_3, ref bResourceEmpty))
		{
			isbuildMeet = false;
			isreqMet = false;
		}
		BuildItemRequirement(data.Requirement_ID_4, data.Requirement_Value_4, ref bResourceEmpty);
		BuildItemRequirement(data.Requirement_ID_5, data.Requirement_Value_5, ref bResourceEmpty);

        CityData cd = DB.DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);

        // Resource rows appear only for a positive base cost, and the current stock is compared
        // with the adjusted cost. For example, base 1000, adjusted 800 and stock 500 show 500 in
        // red over 800 in green and record a shortfall of 300. Shortfalls do not disable the
        // buttons.
        if (data.Food > 0)
        {
            string iconPath = "Texture/BuildingConstruction/food_icon";
            double currentFood = cd.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
            resReq = AddRequirement(Requirement.FOOD, iconPath, null,
                                    currentFood, data.BenefitFood,
                                    new EventDelegate(OnGetMoreFoodBtnPressed), data.Food);
			if(currentFood < data.BenefitFood)
			{
				bshowPopup = true;
				m_lackRes.Add(iconPath,  Convert.ToInt32(data.BenefitFood - currentFood));
			}
        }
        if (data.Wood > 0)
        {
            string iconPath = "Texture/BuildingConstruction/wood_icon";
            double currentWood = cd.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
            resReq = AddRequirement(Requirement.WOOD, iconPath, null,
                                    currentWood, data.BenefitWood,
                                    new EventDelegate(OnGetMoreWoodBtnPressed), data.Wood);
			if(currentWood < data.BenefitWood)
			{
				bshowPopup = true;
				m_lackRes.Add(iconPath, Convert.ToInt32(data.BenefitWood - currentWood));
			}

        }
        if (data.Silver > 0)
        {
            string iconPath = "Texture/BuildingConstruction/silver_icon";
            double currentSilver = cd.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
            resReq = AddRequirement(Requirement.SILVER, iconPath, null,
                                    currentSilver, data.BenefitSilver,
                                    new EventDelegate(OnGetMoreSilverBtnPressed), data.Silver);
			if(currentSilver < data.BenefitSilver )
			{
				bshowPopup = true;
				m_lackRes.Add(iconPath, Convert.ToInt32(data.BenefitSilver - currentSilver));
			}
        }
        if (data.Ore > 0)
        {
            string iconPath = "Texture/BuildingConstruction/ore_icon";
            double currentOre = cd.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);
            resReq = AddRequirement(Requirement.ORE, iconPath, null,
                                    currentOre, data.BenefitOre,
                                    new EventDelegate(OnGetMoreOreBtnPressed), data.Ore);
			if( currentOre< data.BenefitOre)
			{
				bshowPopup = true;
				m_lackRes.Add(iconPath, Convert.ToInt32(data.BenefitOre - currentOre));
			}
        }

        // buttons
        mBuildBtn.isEnabled = isreqMet;
        // Reaching PossibleMaxQueue disables only the normal build, while unmet building
        // requirements disable both buttons.
        mInstBuidBtn.isEnabled = isbuildMeet;

        /*Populate Rewards*/
        AdjustHeight(ref mRewardHeader);
        // For a new building, the before value is 0, so the full value counts as the gain.
        resReq = AddRewards(Rewards.HERO_XP, null, null, data.Hero_XP, _level > 1 ? lastData.Hero_XP : 0);
        resReq = AddRewards(Rewards.POWER, null, null, data.Power, _level > 1 ? lastData.Power : 0);

        /*Populate Properties*/
        _requirementsY = mRewardDefault.transform.localPosition.y + mRewardDefault.GetComponent<UIWidget>().height / 2;
		// Property rows start from the top of the property template, whatever rows came before.
		// Each of the four benefit slots shows when it has an id and its display flag.
		if (data.Benefit_ID_1.Length > 0 && data.Benefit_Display_1)
		{
            resReq = AddRewards(Rewards.DEFAULT, null, data.Benefit_ID_1, data.Benefit_Value_1,
                                _level > 1 ? lastData.Benefit_Value_1 : 0);
            consructionInfo.FeedContent(data, resReq);
        }
        if (data.Benefit_ID_2.Length > 0 && data.Benefit_Display_2)
		{
            resReq = AddRewards(Rewards.DEFAULT, null, data.Benefit_ID_2, data.Benefit_Value_2,
                                _level > 1 ? lastData.Benefit_Value_2 : 0);
            consructionInfo.FeedContent(data, resReq);
        }
        if (data.Benefit_ID_3.Length > 0 && data.Benefit_Display_3)
		{
            resReq = AddRewards(Rewards.DEFAULT, null, data.Benefit_ID_3, data.Benefit_Value_3,
                                _level > 1 ? lastData.Benefit_Value_3 : 0);
            consructionInfo.FeedContent(data, resReq);
        }
		if (data.Benefit_ID_4.Length > 0 && data.Benefit_Display_4)
		{
			resReq = AddRewards(Rewards.DEFAULT, null, data.Benefit_ID_4, data.Benefit_Value_4,
				_level > 1 ? lastData.Benefit_Value_4 : 0);
			consructionInfo.FeedContent(data, resReq);
		}
        consructionInfo.FeedContent(data, resReq);
    }

	/// <summary>
	/// Adds the row for one requirement slot. It returns false only when a building requirement is
	/// unmet, so item shortfalls return true. A value of 0 or less adds nothing and returns true.
	/// The id is tried as a shop entry, then as an item, then as a building config; a failed parse
	/// leaves id at 0.
	/// </summary>
	private bool BuildItemRequirement(string idStr, int reqValue, ref bool bResourceEmpty)
	{
		bool closeQueue = true;
		if (reqValue > 0)
		{
			int id = -1;
			bool isIdValid = int.TryParse(idStr, out id);
			// A purchasable item: the count uses the shop's item id, and a shortfall is recorded
			// without blocking, since GetMoreOfItemPressed can buy it.
			if (null != ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id))
			{
                ShopStaticInfo shopdata = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
                ItemStaticInfo item_info = ConfigManager.inst.DB_Items.GetItem(shopdata.Item_InternalId);

                int have_account = ItemBag.Instance.GetItemCount(shopdata.Item_InternalId);
                int need_account = reqValue;

				string iconPath = string.Format("Texture/ItemIcons/{0}", shopdata.Image);
				var resReq = AddRequirement(Requirement.ITEM, iconPath, idStr, have_account,
						need_account,new EventDelegate(GetMoreOfItemPressed), 0);
				if(have_account < need_account)
				{
					bshowPopup = true;
					m_lackRes.Add(iconPath,Convert.ToInt32(need_account - have_account));
				}
			}
			else if (null != ConfigManager.inst.DB_Items.GetItem(id))
			{
                ItemStaticInfo item_info = ConfigManager.inst.DB_Items.GetItem(id);

                int have_account = ItemBag.Instance.GetItemCount(item_info.internalId);
                int need_account = reqValue;

				string iconPath = string.Format("Texture/ItemIcons/{0}", item_info.Image);

				var resReq = AddRequirement(Requirement.ITEM, iconPath, idStr, have_account,
					                            need_account,new EventDelegate(GetMoreOfItemPressed), 0);

				if(have_account < need_account)
				{
					if (itemLackCannotBuy != null)
					{
						D.warn("more than one item cannot buy lack");
					}
					itemLackCannotBuy = item_info;
					itemLackNeedValue = reqValue;
					bshowPopup = true;
					m_lackRes.Add(iconPath, Convert.ToInt32(need_account - have_account));
				}
			}
            else
            {
                // idStr names a building config, whose Type plus "_" plus the required level forms
                // the key for that level's config. For example, type T and value 5 give "T_5".
                string type = string.Empty;
                if (idStr != string.Empty && ConfigManager.inst.DB_Building.GetData(int.Parse(idStr)) != null)
                {
                    type = ConfigManager.inst.DB_Building.GetData(int.Parse(idStr)).Type;
                }

                BuildingInfo requiredBuilding = ConfigManager.inst.DB_Building.GetData(type + "_" + reqValue.ToString());

                int actualLevel = CityManager.inst.GetHighestBuildingLevelFor(type);

				GameObject resReq =null;

                string _path = "Prefab/UI/BuildingPrefab/ui_" + requiredBuilding.Building_ImagePath + "_l1";

				// actualLevel -1 is handled as having no such building. The goto button then
				// focuses a plot in zone "1" for rural buildings and "2" otherwise, instead of
				// focusing the existing building.
				if(actualLevel != -1){
					resReq = AddRequirement(Requirement.BUILDING, _path,
					                        Utils.XLAT(requiredBuilding.Building_LOC_ID),
					                        actualLevel,
					                        reqValue,
					                        new EventDelegate(()=>{
                        UIManager.inst.cityCamera.UseBoundary = true;
						OnCloseBtnPressed();
					    LPFocusBuilding f = new LPFocusBuilding();
						// The focus target is the LOC id with "_name" removed, sent as JSON
						// through LinkerHub.
						f.buildingType = requiredBuilding.Building_LOC_ID.Replace("_name", string.Empty);
						string tempstr  = JsonWriter.Serialize(f);
						
						LinkerPara lp = new LinkerPara();
						lp.classname = "LPFocusBuilding";
					    lp.content = tempstr;
						string buff = JsonWriter.Serialize(lp);
						LinkerHub.Instance.Distribute(buff);
					}));
				}else{
					resReq = AddRequirement(Requirement.BUILDING, _path,
					                        Utils.XLAT(requiredBuilding.Building_LOC_ID),
					                        actualLevel,
					                        reqValue,
					                        new EventDelegate(()=>{
						UIManager.inst.cityCamera.UseBoundary = true;
						OnCloseBtnPressed();
                        LPFocusPlot f = new LPFocusPlot();
                        f.zone = "rural" == requiredBuilding.City_Zone ? "1" : "2";
                        f.buildingType = requiredBuilding.Type;
						string tempstr  = JsonWriter.Serialize(f);
						
						LinkerPara lp = new LinkerPara();
						lp.classname = "LPFocusPlot";
					    lp.content = tempstr;
						string buff = JsonWriter.Serialize(lp);

						LinkerHub.Instance.Distribute(buff);
					}));
				}

				// -1 is below any positive required level, so a missing building always fails.
				if(actualLevel < reqValue)
					closeQueue = false;
            }
		}

		return closeQueue;
	}

    /// <summary>
    /// Collects each legend whose first required building config has a level equal to _level. Each
    /// legend must list at least one required building.
    /// </summary>
    private void GetWillUnlockedHero()
    {
        List<LegendInfo> lInfos = ConfigManager.inst.DB_Legend.Legends;

        for(int i=0;i<lInfos.Count;i++)
        {
            LegendInfo info = lInfos[i];
            BuildingInfo bInfos = ConfigManager.inst.DB_Building.GetData(info.require.RequireBuildings()[0].internalID);
            if(bInfos.Building_Lvl == _level)
            {
				unlockLegends.Add(info);
            }
        }
    }

    private void OnJobCreate(long jobID)
    {
        JobHandle jobHandle = JobManager.Instance.GetJob(jobID);

        // Only the one-more-build-queue job event triggers a refresh, which rebuilds the queue row
        // and buttons after a purchase.
        if (jobHandle.GetJobEvent() == JobEvent.JOB_ONE_MORE_BUILD_QUEUE)
        {
            Init();
        }
    }

    #region Overridden Functions
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
		Parameter parm = orgParam as Parameter;
		// Only stores the arguments; the rows are built later by Init in OnShow.
		_buildingid = parm.buildingid;
		_level = parm.tarLevel;
        _targetPlot = parm.targetPlot;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Each handler re-runs Init, so the rows track city, job and benefit changes. OnHide
        // removes every subscription added here.
        DBManager.inst.DB_CityMap.onDataChanged += OnCityDataChange;
        CityManager.inst.onResourcesUpdated += OnResourcesUpdated;
        JobManager.Instance.OnJobCreated += OnJobCreate;
        JobManager.Instance.OnJobRemove += OnJobRemove;
        DBManager.inst.DB_Local_Benefit.onDataChanged += OnBenefitChange;
        
        //create preview
        if (null != _targetPlot)
        {
            // Shows a preview of the building on the chosen plot slot; OnHide deletes it.
            CitadelSystem.inst.CreateBuildingPreview(_buildingid, _targetPlot.GetComponent<CityPlotController>().SlotId);
        }

        Init();
	}

    void OnBenefitChange(string key)
    {
		Init();
		// If a resource popup handle is held, the popup is closed and reopened with the lack data
		// Init just rebuilt.
		if (resPopUp != null)
		{
			resPopUp.Close(null);
			resPopUp = UIManager.inst.OpenPopup("BuildingResPopUp",new BuildingResPopUp.Parameter(){lackItem = m_lackitem,lackRes = m_lackRes,
			                                                  action = mBuildLabel.text, requireRes = requireHT, gold = gold, buyResourCallBack = NormalBuild,
                                                              title = I2.Loc.ScriptLocalization.Get("construction_build_notenoughresource"),
                                                     content = I2.Loc.ScriptLocalization.Get("construction_build_notenoughresource_description")});
		}
    }

    void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold)
    {
    }

    void OnCityDataChange(CityMapData obj)
    {
		Init();
    }

    void OnJobRemove(long jobID)
    {
        // Init runs at the end of the frame instead of inside the removal callback.
        Utils.ExecuteAtTheEndOfFrame(() =>
            {
				Init();
            });
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
		base.OnHide(orgParam);
        // Removes the preview and every handler OnShow added, so a hidden dialog no longer re-runs
        // Init.
        CitadelSystem.inst.DeleteBuildingPreview();
        DBManager.inst.DB_CityMap.onDataChanged -= OnCityDataChange;
        CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
        JobManager.Instance.OnJobCreated -= OnJobCreate;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
        DBManager.inst.DB_Local_Benefit.onDataChanged -= OnBenefitChange;
    }
    #endregion
}
