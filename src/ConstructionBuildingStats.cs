/*
 * Drives the build/upgrade dialog for a city building: it fills the header, stacks requirement and
 * reward rows cloned from hidden templates, and turns the Build and Instant Build buttons into
 * CityManager calls. A caller is expected to call SetDetails first, which clears old rows and
 * resets the layout cursors. It may then call SetQueueFull, and then AddRequirement and AddRewards
 * for each row. Whether _buildingItem is set decides the mode throughout: non-null upgrades that
 * building, and null creates _buildingClass on _targetPlot. Both build buttons hand control back
 * through _onFinished, and so does closing in upgrade mode; closing a new-build dialog only hides
 * this object.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;

public class ConstructionBuildingStats : MonoBehaviour
{
    /// <summary>
    /// Selects which template row AddRequirement clones and how it formats the amount and need
    /// values and the met state.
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
    /// Selects which template row AddRewards clones; DEFAULT rows also look up a property
    /// definition for their name.
    /// </summary>
    public enum Rewards
    {
        NONE,
        HERO_XP,
        POWER,
        DEFAULT,
    }

    public UITexture mBuildingIcon;
    public UILabel mBuildingLevel;
    public UILabel mConstructionTimeNormal;
    public UILabel mConstructionTimeBoost;
    public UILabel mInstantBuildValue;
    public UILabel mDialogTitle;

    /// <summary>
    /// Hidden templates: AddRequirement and AddRewards clone these and activate the copies. The
    /// queue-full and hero-XP templates also give the starting Y of the requirement and reward
    /// columns.
    /// </summary>
    public GameObject mQueueFullReqBtn;
    public GameObject mBuildingReqBtn;
    public GameObject mWoodReqBtn;
    public GameObject mFoodReqBtn;
    public GameObject mSilverReqBtn;
    public GameObject mOreReqBtn;
    public GameObject mItemReqBtn;
    public GameObject mBuildLimitReqBtn;
    public GameObject mRewardHeroXP;
    public GameObject mRewardPower;
    public GameObject mRewardDefault;

    public GameObject mRequirementsPage;
    public GameObject mRewardsPage;

    public UIButton mBuildBtn;
    public UIButton mInstBuidBtn;

    public Hashtable mInstBuildDetails;

    /// <summary>
    /// Shown by OnBuildPressed when the queue is full; its confirm and close handlers are
    /// OnQueueSpeedUpConfirmed and OnQueueSpeedUpClosed.
    /// </summary>
    public GameObject mQueueSpeedupPopup;

    public PageTabsMonitor PTM;

    private GameObject _targetPlot;
    private Action _onFinished;
    private int _instBuildAmount;
    /// <summary>
    /// Holds every row cloned by AddRequirement or AddRewards, so ClearRequirements can destroy
    /// them all.
    /// </summary>
    private ArrayList _requirements = new ArrayList();
    /// <summary>
    /// Reset by each SetDetails and set by SetQueueFull. Only OnBuildPressed reads it, so the
    /// instant-build path does not check it.
    /// </summary>
    private bool bQueueIsFull = false;
    private string _buildingClass = string.Empty;
    /// <summary>
    /// Local Y for the next requirement row and the next reward row; each added row moves its
    /// column down by its widget height.
    /// </summary>
    private float _requirementsY;
    private float _rewardsY;
    /// <summary>
    /// Non-null means the dialog upgrades this building; null means it builds _buildingClass on
    /// _targetPlot.
    /// </summary>
    private CityManager.BuildingItem _buildingItem = null;

    /// <summary>
    /// Stores the mode, target, instant cost and callback, fills the header labels, selects the
    /// first tab and clears earlier rows. Rows must be added after this call, because it resets the
    /// layout cursors.
    /// </summary>
    public void SetDetails(CityManager.BuildingItem buildingItem, string iconStr, string buildingLevel, double normalSeconds, double boostSeconds, int instBuildAmount, string buildingName, GameObject targetPlot, int iLevel, string buildingClass, Action onFinished)
    {
        _buildingItem = buildingItem;
        _targetPlot = targetPlot;
        _buildingClass = buildingClass;
        _onFinished = onFinished;
        _instBuildAmount = instBuildAmount;

        bQueueIsFull = false;

        BuilderFactory.Instance.HandyBuild(mBuildingIcon, "Prefab/UI/BuildingPrefab/ui_" + iconStr, null);
        // The resize runs in a callback 0.01 s later and scales the icon to a width of 600,
        // keeping its aspect ratio: dimensions of 300x200 give scale 2 and a 600x400 icon.
        Utils.ExecuteInSecs(0.01f, () =>
        {
            int w, h;
            CityBuildingDims.Get(iconStr, out w, out h);
            float scale = 600f / w;
            mBuildingIcon.width = (int)(w * scale);
            mBuildingIcon.height = (int)(h * scale);
        });

        mBuildingLevel.text = buildingLevel;
        mConstructionTimeNormal.text = Utils.ConvertSecsToString(normalSeconds);
        mConstructionTimeBoost.text = Utils.ConvertSecsToString(boostSeconds);
        mInstantBuildValue.text = Utils.FormatThousands(instBuildAmount.ToString());
        mDialogTitle.text = I2.Loc.ScriptLocalization.Get(buildingName, true);

        // OnTabSelected swaps the requirements and rewards pages; selecting tab 0 opens on the
        // requirements page.
        PTM.onTabSelected += OnTabSelected;
        PTM.SetCurrentTab(0, true);
        ClearRequirements();
    }

    /// <summary>
    /// Must be called after SetDetails, which clears the flag; Build then opens the speed-up popup
    /// instead of building.
    /// </summary>
    public void SetQueueFull()
    {
        bQueueIsFull = true;
    }

    public void SetQueueTimer(BuildDlg.TrainTimerBar timer)
    {
        
    }

    /// <summary>
    /// Clones the template for the given kind and places it at the requirement cursor. It then
    /// formats the row's text and met or unmet state and records it for ClearRequirements. Returns
    /// the live row.
    /// </summary>
    public GameObject AddRequirement(Requirement requirement, string icon, string name, double amount, double need)
    {
        GameObject reqBtn = null;

        switch (requirement)
        {
            case Requirement.FOOD:
                reqBtn = Utils.DuplicateGOB(mFoodReqBtn);
                break;
            case Requirement.WOOD:
                reqBtn = Utils.DuplicateGOB(mWoodReqBtn);
                break;
            case Requirement.SILVER:
                reqBtn = Utils.DuplicateGOB(mSilverReqBtn);
                break;
            case Requirement.ORE:
                reqBtn = Utils.DuplicateGOB(mOreReqBtn);
                break;
            case Requirement.QUEUE:
                reqBtn = Utils.DuplicateGOB(mQueueFullReqBtn);
                break;
            case Requirement.LIMIT:
                reqBtn = Utils.DuplicateGOB(mBuildLimitReqBtn);
                break;
            case Requirement.BUILDING:
                reqBtn = Utils.DuplicateGOB(mBuildingReqBtn);
                break;
            case Requirement.ITEM:
                reqBtn = Utils.DuplicateGOB(mItemReqBtn);
                break;
        }

        reqBtn.SetActive(true);

        // Stacking example: with the cursor at 0 and rows 80 high, the first row sits at 0 and the
        // next at -80.
        Utils.SetLPY(reqBtn, _requirementsY);
        _requirementsY -= reqBtn.GetComponent<UIWidget>().height;

        ConstructionRequirementBtn reqScript = reqBtn.GetComponent<ConstructionRequirementBtn>();

        switch (requirement)
        {
            case Requirement.FOOD:
            case Requirement.WOOD:
            case Requirement.SILVER:
            case Requirement.ORE:
                // Resource rows read need/amount and count as met when amount >= need; the final
                // true lets an unmet row show Get More.
                reqScript.SetDetails(null, Utils.ConvertNumberToNormalString((long)need) + "/" + Utils.ConvertNumberToNormalString((long)amount), null, amount >= need, true);
                break;
            case Requirement.QUEUE:                
                // Queue and limit rows read amount/need and count as met while amount < need. With
                // amount 2 and need 2 the row shows 2/2, the full caption and the bad icon, with
                // no Get More.
                reqScript.SetDetails(null, Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need), amount < need ? "QUEUE" : Utils.XLAT("forge_uppercase_queue_full"), amount < need, false);
                break;
            case Requirement.LIMIT:
                reqScript.SetDetails(null, Utils.ConvertNumberToNormalString((long)amount) + "/" + Utils.ConvertNumberToNormalString((long)need), amount < need ? "LIMIT" : "LIMIT FULL", amount < need, false);
                break;
            case Requirement.BUILDING:
                // Building rows show "LV." plus the needed value and count as met once amount
                // reaches need.
                reqScript.SetDetails(icon, "LV." + need.ToString(), name, amount >= need, false);
                break;
            case Requirement.ITEM:
                
                // name carries the shop item's internal id as text, and int.Parse throws if it is
                // not numeric. The shop info and counts are stored on the row for
                // GetMoreOfItemPressed.
                ShopStaticInfo reqItemInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(int.Parse(name));
                reqScript.SetDetails(icon, amount.ToString() + "/" + need.ToString(), reqItemInfo.LOC_ID, amount >= need, true);
                reqScript.SetShopInfo(reqItemInfo);
                reqScript.SetRequirement(amount, need);
                break;
        }

        _requirements.Add(reqBtn);

        return reqBtn;
    }

    /// <summary>
    /// Uses the same cloning and stacking as AddRequirement, but on the reward column. The rows
    /// also go into _requirements, so ClearRequirements removes them as well.
    /// </summary>
    public GameObject AddRewards(Rewards reward, string icon, string name, double amount)
    {
        GameObject rewardBtn = null;

        switch (reward)
        {
            case Rewards.HERO_XP:
                rewardBtn = Utils.DuplicateGOB(mRewardHeroXP);
                break;
            case Rewards.POWER:
                rewardBtn = Utils.DuplicateGOB(mRewardPower);
                break;
            case Rewards.DEFAULT:
                rewardBtn = Utils.DuplicateGOB(mRewardDefault);
                break;
        }

        rewardBtn.SetActive(true);

        Utils.SetLPY(rewardBtn, _rewardsY);
        _rewardsY -= rewardBtn.GetComponent<UIWidget>().height;

        ConstructionRewardBtn rewardScript = rewardBtn.GetComponent<ConstructionRewardBtn>();

        switch (reward)
        {
            case Rewards.HERO_XP:
                rewardScript.SetDetails(null, "+" + Utils.ConvertNumberToNormalString((long)amount), null);
                break;
            case Rewards.POWER:
                rewardScript.SetDetails(null, "+" + Utils.ConvertNumberToNormalString((long)amount), null);
                break;
            case Rewards.DEFAULT:
                // For DEFAULT, name is a numeric property id whose definition supplies the row's
                // name key.
                PropertyDefinition properties = ConfigManager.inst.DB_Properties[int.Parse(name)];
                rewardScript.SetDetails(null, "+" + Utils.ConvertNumberToNormalString((long)amount), properties.Name);
                break;
        }

        _requirements.Add(rewardBtn);

        return rewardBtn;
    }

    /// <summary>
    /// Destroys every cloned row and moves both cursors back to their template positions, so rows
    /// added afterwards start at the top again.
    /// </summary>
    public void ClearRequirements()
    {
        foreach (GameObject go in _requirements)
        {
            Destroy(go);
        }

        _requirements.Clear();
        
        _requirementsY = mQueueFullReqBtn.transform.localPosition.y;
        _rewardsY = mRewardHeroXP.transform.localPosition.y;
    }

    /// <summary>
    /// Upgrade mode hands off to _onFinished; new-build mode just hides this object.
    /// </summary>
    public void OnCloseBtnPressed()
    {
        ClearRequirements();
        if (_buildingItem != null)
        {
            _onFinished();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tab 0 shows requirements and tab 1 shows rewards; other indices change nothing.
    /// </summary>
    void OnTabSelected(int selectedTab)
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
            default: break;
        }
    }

    public void OnQueueRequirementPressed()
    { 
    
    }

    public void OnBuildingRequirementPressed()
    {
    }

    public void OnItemRequirementPressed()
    { 
    
    }

    public void OnResourceRequirementPressed()
    { 
    
    }

    /// <summary>
    /// Each Get More resource button raises the city HUD resource-clicked event for its own
    /// resource type.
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

    /// <summary>
    /// The clicked button must be a direct child of a ConstructionRequirementBtn row. The item,
    /// have and need values are the ones stored by AddRequirement's ITEM case.
    /// </summary>
    public void GetMoreOfItemPressed()
    {
        ConstructionRequirementBtn constReq = UICamera.selectedObject.transform.parent.GetComponent<ConstructionRequirementBtn>();

        GameEngine.Instance.events.Publish_onItemClicked(constReq.GetShopInfo(), constReq.GetAmount(), constReq.GetNeeded());
    }

    /// <summary>
    /// Hides the popup first. It then takes the building CityManager.FindFluxBuilding returns and
    /// presses its timer bar's speed-up button, or logs a warning if there is none.
    /// </summary>
    public void OnQueueSpeedUpConfirmed()
    { 
        OnQueueSpeedUpClosed();

        CityManager.BuildingItem building = CityManager.inst.FindFluxBuilding();

        if (building != null)
        {
            BuildingController bc = (CitadelSystem.inst.GetBuildControllerFromBuildingItem(building));
            CityTimerbar ctb = bc.transform.GetComponentInChildren<CityTimerbar>();
            ctb.OnSpeedUpBtnPressed();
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
    /// With a full queue only the speed-up popup opens. Otherwise it starts a non-instant upgrade,
    /// or a creation on the plot's slot, then returns the view to the city map and calls
    /// _onFinished.
    /// </summary>
    public void OnBuildPressed()
    {
        if (bQueueIsFull)
        {
            mQueueSpeedupPopup.SetActive(true);
        }
        else
        {
            if (_buildingItem != null)
            {
                CityManager.inst.UpgradeBuilding(_buildingItem.mID, false, 0, 0);

                Utils.FindClass<CitadelSystem>().OnCityMapClicked();
                _onFinished();
            }
            else
            { 
                CityManager.inst.CreateBuilding(_buildingClass, _targetPlot.GetComponent<CityPlotController>().SlotId, 0, false, 0, 0);
                Utils.FindClass<CitadelSystem>().OnCityMapClicked();
                _onFinished();
            }
        }
    }

    /// <summary>
    /// Compares the player's currency with the instant cost from SetDetails. If there is enough, it
    /// acts like Build but passes true as the instant flag; if not, it raises the GOLD resource
    /// event.
    /// </summary>
    public void OnInstBuildPressed()
    {
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= _instBuildAmount)
        {
            if (_buildingItem != null)
            {
                CityManager.inst.UpgradeBuilding(_buildingItem.mID, true, 0, 0);
                Utils.FindClass<CitadelSystem>().OnCityMapClicked();
                _onFinished();
            }
            else
            {
                CityManager.inst.CreateBuilding(_buildingClass, _targetPlot.GetComponent<CityPlotController>().SlotId, 0, true, 0, 0);
                Utils.FindClass<CitadelSystem>().OnCityMapClicked();
                _onFinished();
            }
        }
        else
        {
            GameEngine.Instance.events.Publish_onCityHUDResourceClicked(CityManager.ResourceTypes.GOLD);
        }
    }
}
