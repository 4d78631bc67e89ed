/*
 * Builds the detail panel for a construction or research item and lays out its requirement and
 * reward rows. SetDetails fills the header labels, reselects the stored tab and calls
 * ClearRequirements, which moves the two layout cursors back to the template positions, so it must
 * run before AddRequirement and AddRewards. Each Add call takes a cached row or duplicates a
 * template, places it at the cursor and moves the cursor down by the row's height. Rows live in
 * per-key caches across refreshes: ClearRequirements only hides them, and OnCloseBtnPressed
 * destroys them. The queue speed-up handlers price the running research job in gold and send the
 * speed-up request once the gold popup is confirmed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConstructionResearchDetailStats : MonoBehaviour
{
	// ============================================================================================
	/// <summary>
	/// The names of the textures from the loaded spritesheet which will represent the
    /// respective requirement types.
	/// </summary>
	/// ============================================================================================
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
        TECH,
    }
    // ============================================================================================
    /// <summary>
    /// The names of the textures from the loaded spritesheet which will represent the 
    /// respective reward types.
    /// </summary>
    /// ============================================================================================
    public enum Rewards
    {
        NONE,
        HERO_XP,
        POWER,
        DEFAULT,
    }

    // ============================================================================================
    /// <summary>
    /// The details icon of the building you are selecting.
    /// </summary>
    /// ============================================================================================
    public UITexture mBuildingIcon;
    // ============================================================================================
    /// <summary>
    /// The building level of the building you are selecting.
    /// </summary>
    /// ============================================================================================
    public UILabel mBuildingLevel;
    // ============================================================================================
    /// <summary>
    /// The normal construction time of the building you are selecting.
    /// </summary>
    /// ============================================================================================
    public UILabel mConstructionTimeNormal;
    // ============================================================================================
    /// <summary>
    /// The boosted construction time of the building you are selecting.
    /// </summary> 
    /// ============================================================================================
    public UILabel mConstructionTimeBoost;
    // ============================================================================================
    /// <summary>
    /// The cost in gold of the direct build of the building you are selecting.
    /// </summary>
    /// ============================================================================================
    public UILabel mInstantBuildValue;
    // ============================================================================================
    /// <summary>
    /// The name of the building you are selecting.
    /// </summary>
    /// ============================================================================================
    public UILabel mDialogTitle;

    // ============================================================================================
    /// <summary>
    /// Queue full requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mQueueFullReqBtn;
    // ============================================================================================
    /// <summary>
    /// Building requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mBuildingReqBtn;
    // ============================================================================================
    /// <summary>
    /// Technology requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mTechReqBtn;
    // ============================================================================================
    /// <summary>
    /// Wood requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mWoodReqBtn;
    // ============================================================================================
    /// <summary>
    /// Fodd requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mFoodReqBtn;
    // ============================================================================================
    /// <summary>
    /// Silver requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mSilverReqBtn;
    // ============================================================================================
    /// <summary>
    /// Ore requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mOreReqBtn;
    // ============================================================================================
    /// <summary>
    /// Item requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mItemReqBtn;
    /// <summary>
    /// Build Limit requirement button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mBuildLimitReqBtn;

    // ============================================================================================
    /// <summary>
    /// Herox Xp reward button button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mRewardHeroXP;
    // ============================================================================================
    /// <summary>
    /// power reward button button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mRewardPower;
    // ============================================================================================
    /// <summary>
    /// default reward button gameobject.
    /// </summary>
    /// ============================================================================================
    public GameObject mRewardDefault;
    // ============================================================================================
    /// <summary>
    /// Parental gameobject for requirements.
    /// </summary>
    /// ============================================================================================
    public GameObject mRequirementsPage;
    // ============================================================================================
    /// <summary>
    /// Parental gameobject for rewards.
    /// </summary>
    /// ============================================================================================
    public GameObject mRewardsPage;

    // ============================================================================================
    /// <summary>
    /// The button that starts the construction. Changes text to Build.
    /// </summary>
    /// ============================================================================================
    public UIButton mBuildBtn;
    // ============================================================================================
    /// <summary>
    /// The button that straight up pays + builds/researches the selected item.
    /// </summary>
    /// ============================================================================================
    public UIButton mInstBuidBtn;
    // ============================================================================================
    /// <summary>
    /// The queue speedup popup gameobject
    /// </summary>
    /// ============================================================================================
    public GameObject mQueueSpeedupPopup;

    // ============================================================================================
    /// <summary>
    /// Pages Controller.
    /// </summary>
    /// ============================================================================================
    public PageTabsMonitor PTM;

    /// <summary>
    /// Rows shown since the last ClearRequirements, both requirement and reward rows, so that one
    /// clear hides both lists.
    /// </summary>
    private ArrayList _requirements = new ArrayList();
    /// <summary>
    /// Requirement row cache keyed by icon plus enum name: icon "x" with FOOD gives "xFOOD". Two
    /// requirements of one type with one icon share a single row.
    /// </summary>
    private Dictionary<string, GameObject> requirementGameobjectDic = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> rewardsGameobjectDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Local Y where the next requirement row goes. It is reset to the queue template's Y and
    /// lowered by each row's height: with the template at 100 and rows 40 high, rows go at 100, 60,
    /// 20.
    /// </summary>
    private float _requirementsY;
    private float _rewardsY;
    /// <summary>
    /// Last tab chosen in OnTabSelected, so that SetDetails reopens the panel on that tab.
    /// </summary>
    private int currentTabIndex = 0;

    /// <summary>
    /// Only the header labels come from the arguments; instBuildAmount is shown with thousands
    /// separators. The handler is added to PTM before the tab is set, and the row cursors are reset
    /// last, ready for the Add calls that follow.
    /// </summary>
    public void SetDetails(string iconStr, string buildingLevel, double normalSeconds, double boostSeconds, int instBuildAmount, string buildingName, int iLevel, string buildingClass, System.Action onFinished)
    {
        mBuildingLevel.text = buildingLevel;
        mConstructionTimeNormal.text = Utils.ConvertSecsToString(normalSeconds);
        mConstructionTimeBoost.text = Utils.ConvertSecsToString(boostSeconds);
        mInstantBuildValue.text = Utils.FormatThousands(instBuildAmount.ToString());
        mDialogTitle.text = buildingName;

        PTM.onTabSelected += OnTabSelected;
        PTM.SetCurrentTab(currentTabIndex, true);
        ClearRequirements();
    }

    public void SetQueueFull()
    {
    }

    // You can add more than 4 requirements via repeatedly calling this function.
    public GameObject AddRequirement(Requirement requirement, string icon, string name, double amount, double need, double originNeed = 0)
    {
        // Stays null only for Requirement.NONE, which no case below matches.
        GameObject reqGameObj = null;

        // A cached row for this key is reused, so repeated refreshes do not duplicate templates
        // again.
        if (requirementGameobjectDic.ContainsKey(icon+requirement.ToString()))
        {
            reqGameObj = requirementGameobjectDic[icon+requirement.ToString()];
        }
        else
        {
            switch (requirement)
            {
                case Requirement.FOOD:
                    reqGameObj = Utils.DuplicateGOB(mFoodReqBtn);
                    break;
                case Requirement.WOOD:
                    reqGameObj = Utils.DuplicateGOB(mWoodReqBtn);
                    break;
                case Requirement.SILVER:
                    reqGameObj = Utils.DuplicateGOB(mSilverReqBtn);
                    break;
                case Requirement.ORE:
                    reqGameObj = Utils.DuplicateGOB(mOreReqBtn);
                    break;
                case Requirement.QUEUE:
                    reqGameObj = Utils.DuplicateGOB(mQueueFullReqBtn);
                    break;
                case Requirement.LIMIT:
                    reqGameObj = Utils.DuplicateGOB(mBuildLimitReqBtn);
                    break;
                case Requirement.BUILDING:
                    reqGameObj = Utils.DuplicateGOB(mBuildingReqBtn);
                    break;
                case Requirement.ITEM:
                    reqGameObj = Utils.DuplicateGOB(mItemReqBtn);
                    break;
                case Requirement.TECH:
                    reqGameObj = Utils.DuplicateGOB(mTechReqBtn);
                    break;
            }
            requirementGameobjectDic.Add(icon+requirement.ToString(), reqGameObj);
        }
        // Cached rows may have been hidden by ClearRequirements, so each row is shown again here.
        reqGameObj.SetActive(true);
        Utils.SetLPY(reqGameObj, _requirementsY);
        // Moves the cursor below this row by the row widget's height, so the next requirement
        // stacks under it.
        _requirementsY -= reqGameObj.GetComponent<UIWidget>().height;
        ConstructionRequirementBtn script = reqGameObj.GetComponent<ConstructionRequirementBtn>();

        switch (requirement)
        {
            // Resource rows pass when the player has at least the amount needed. The count text is
            // built by DecurateString, which colours a shortfall and a changed need.
            case Requirement.FOOD:
            case Requirement.WOOD:
            case Requirement.SILVER:
            case Requirement.ORE:

                script.SetDetails(icon,
                   DecurateString(amount,need,originNeed),
                null,
                amount >= need,
                showCheck:true);
                break;
            // Here the check is reversed: the row passes while amount (slots in use) is below need
            // (slot count). With 1 of 1 the row fails and shows the localized queue-full caption
            // and a speed-up label.
            case Requirement.QUEUE:
                script.SetDetails(
                    null,
                    Utils.ConvertNumberToNormalString((int)amount) + "/" + Utils.ConvertNumberToNormalString((int)need),
                    amount < need ? "QUEUE" : Utils.XLAT("id_uppercase_queue_full"),
                    amount < need,
                    showCheck:true);
                script.SetLabel(Utils.XLAT("id_uppercase_speedup"));
                break;
            // Same pass rule as QUEUE, but built without showCheck and with fixed captions.
            case Requirement.LIMIT:
                script.SetDetails(
                    null,
                    Utils.ConvertNumberToNormalString((int)amount) + "/" + Utils.ConvertNumberToNormalString((int)need),
                    amount < need ? "LIMIT" : "LIMIT FULL",
                    amount < need);
                break;
            // need is a level, shown as "LV." plus the number. Adding string.Empty turns a null
            // name into an empty caption.
            case Requirement.BUILDING:
                script.SetDetails(
                    icon,
                    "LV." + need.ToString(),
                    name + string.Empty,
                    amount >= need);
                break;
            case Requirement.ITEM:
				// For items, name carries the numeric item id; int.Parse throws on text that is
				// not a whole number. Image and localized name then come from the item config
				// entry.
				int id = int.Parse(name);
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(id);
                script.SetDetails(
                itemInfo.Image,
                need.ToString(),
                Utils.XLAT(itemInfo.Loc_Name_Id),
                amount >= need);
                break;
            case Requirement.TECH:
                script.SetDetails(
                    icon,
                    "LV." + need.ToString(),
                    name + string.Empty,
                    amount >= need);
                break;
        }
        // Recorded so that ClearRequirements can hide the row later.
        _requirements.Add(reqGameObj);
        return reqGameObj;
    }

    /// <summary>
    /// Returns "amount/need" with NGUI colour tags: "[e71200]" red, "[00ff00]" green, "[-]" ends a
    /// colour. Both numbers are cut to whole values by the long casts.
    /// </summary>
    private string DecurateString(double amount, double need,double originNedd=0)
    {
        string format = "{0}{1}{2}/{3}{4}";
        string red = "[e71200]";
        string white = "[-]";
        string green = "[00ff00]";
        // The amount is red only when it falls short of need, and center closes that colour before
        // the slash.
        string left_color = amount < need ? red :string.Empty;
        string left = Utils.ConvertNumberToNormalString((long)amount);
        string center = amount < need ? white : string.Empty;
        string right_color = string.Empty;
        // need is green when it is below originNedd and red when above; it has no colour only when
        // they are equal. With the default originNedd of 0, any positive need is red. Example:
        // amount 500, need 800, originNedd 1000 gives "[e71200]500[-]/[00ff00]800".
        if (need < originNedd)
        {
            right_color = green;
        }
        else if (need > originNedd)
        {
            right_color = red;
        }
        string right = Utils.ConvertNumberToNormalString((long)need);
        return string.Format(format, left_color, left, center, right_color, right);
    }
    // You can add as many rewards as you like via repeatedly calling this function.
    public GameObject AddRewards(Rewards reward, string icon, string name, string amount)
    {
        GameObject rewGameObj = null;
        // Rewards are cached by type, DEFAULT rewards by type and property id.
        string key = reward == Rewards.DEFAULT ? name + reward.ToString() : reward.ToString();
        if (rewardsGameobjectDic.ContainsKey(key))
        {
            rewGameObj = rewardsGameobjectDic[key];
        }
        else
        {
            // Reward.NONE matches no case, so no template is duplicated for it.
            switch(reward)
            {
                case Rewards.HERO_XP:
                    rewGameObj = Utils.DuplicateGOB(mRewardHeroXP);
                    break;
                case Rewards.POWER:
                    rewGameObj = Utils.DuplicateGOB(mRewardPower);
                    break;
                case Rewards.DEFAULT:
                    rewGameObj = Utils.DuplicateGOB(mRewardDefault);
                    break;
            }
            rewardsGameobjectDic.Add(key, rewGameObj);
        }
        rewGameObj.SetActive(true);
        // Rewards use their own cursor, _rewardsY, so they stack apart from the requirement rows.
        Utils.SetLPY(rewGameObj, _rewardsY);
		_rewardsY -= rewGameObj.GetComponent<UIWidget>().height;
        ConstructionRewardBtn script = rewGameObj.GetComponent<ConstructionRewardBtn>();

        // HERO_XP rows get no SetDetails call and keep whatever their template shows.
        switch (reward)
        {
            case Rewards.POWER:
                script.SetDetails(null, "+" + amount, null);
                break;
            case Rewards.DEFAULT:
                // For DEFAULT rewards, name is a property id; its image path and name come from
                // the property config, and amount is shown as passed.
                PropertyDefinition prop = ConfigManager.inst.DB_Properties[int.Parse(name)];
                script.SetDetails(prop.ImagePath, amount, prop.Name);
                break;
        }
        // Reward rows go into the same list as requirements, so ClearRequirements hides them as
        // well.
        _requirements.Add(rewGameObj);
        return rewGameObj;
    }
    
    /// <summary>
    /// Rows are hidden, not destroyed, and stay in the caches for reuse. Both cursors go back to
    /// the Y of the first template of each list, so the first new row takes that template's place.
    /// </summary>
    public void ClearRequirements()
    {
        foreach (GameObject child in _requirements)
        {
            child.SetActive(false);
        }
        _requirements.Clear();
        _requirementsY = mQueueFullReqBtn.transform.localPosition.y;
        _rewardsY = mRewardHeroXP.transform.localPosition.y;
    }

    public void OnCloseBtnPressed()
    {
        // Every pooled row, shown or not, is in a cache: the caches' rows are destroyed and emptied.
        foreach (GameObject child in requirementGameobjectDic.Values)
            GameObject.Destroy(child);
        foreach (GameObject child in rewardsGameobjectDic.Values)
            GameObject.Destroy(child);
        _requirements.Clear();
        // With the caches empty, the next Add calls duplicate fresh rows from the templates.
        requirementGameobjectDic.Clear();
        rewardsGameobjectDic.Clear();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Tab 0 shows requirements and tab 1 shows rewards. Any other index leaves both pages
    /// unchanged but is still stored.
    /// </summary>
    public void OnTabSelected(int selectedTab)
    {
        switch (selectedTab)
        {
            case 0:
                mRequirementsPage.SetActive(true);
                mRewardsPage.SetActive(false);
                break;
            case 1:
                mRequirementsPage.SetActive(false);
                mRewardsPage.SetActive(true);
                break;
        }
        currentTabIndex = selectedTab;
    }

    /// <summary>
    /// Each of the four get-more buttons publishes the event that a city HUD click on that resource
    /// publishes.
    /// </summary>
    public void OnGetMoreFoodBtnPressed()                                                                                                                         
    {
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

    public void OnQueueSpeedUpConfirmed()
    {
        // The job comes from whichever research is current, not from the item shown in this panel.
        long research_jobid = ResearchManager.inst.GetJobId(ResearchManager.inst.CurrentResearch);

        JobHandle job_handle = JobManager.Instance.GetJob(research_jobid);
        // If no job is found, the time left is 0 and the cost is priced for 0 seconds.
        int lefttime = job_handle == null ? 0 : job_handle.LeftTime();
        Hashtable data = new Hashtable();
        data.Add("time", lefttime);

        GoldConsumePopup.Parameter parameter = new GoldConsumePopup.Parameter();
        int gold = ItemBag.CalculateCost(data);
        // The popup only shows this price; the request is built in ConFirmCallBack.
        parameter.confirmButtonClickEvent=ConFirmCallBack;
        parameter.lefttime = lefttime;
        parameter.goldNum = gold;
        Dictionary<string,string> pram = new Dictionary<string, string>();
        pram.Add("num", gold.ToString());
        parameter.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", pram);
        UI.UIManager.inst.OpenPopup("GoldConsumePopup",parameter);
    }

    /// <summary>
    /// Reads the job's time left and the gold cost again when the player confirms, so the request
    /// uses the time left at that moment, not the time when the popup opened. It then sends the job
    /// id and that gold amount as a "City:speedUpByGold" request.
    /// </summary>
    void ConFirmCallBack(){
        Hashtable speedData = new Hashtable();
        long research_jobid = ResearchManager.inst.GetJobId(ResearchManager.inst.CurrentResearch);
        
        JobHandle job_handle = JobManager.Instance.GetJob(research_jobid);
        int lefttime = job_handle == null ? 0 : job_handle.LeftTime();
        speedData.Add("time", lefttime);
        int gold = ItemBag.CalculateCost(speedData);
        Hashtable data = new Hashtable();
        data.Add("job_id", research_jobid);
        data.Add("gold", gold);
		RequestManager.inst.SendRequest("City:speedUpByGold", data);
    }

    public void OnQueueSpeedUpClosed()
    {
        mQueueSpeedupPopup.SetActive(false);
    }
}
