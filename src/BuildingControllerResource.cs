/*
 * Tracks a resource building's stock, its collection timers and its circle-menu buttons. Stock is
 * not accumulated: it is recomputed from the server time elapsed since the last collection,
 * multiplied by the boosted per-second rate and capped at the boosted storage. UpdateStatus
 * reloads the level config and per-building data (UpdateData), then restarts the coroutines
 * (UpdateUI) that enable the in-circle collect button and open the collection UI once the stock
 * crosses each threshold. AddActionButton builds the menu: an item boost, a gold boost or the
 * remaining boost time, the base buttons, and the collect button. Collecting plays the HUD and fly
 * effects, queues the building ID on CitadelSystem.CollectionList, resets the local collection
 * time to now and clears the UI state.
 */
using System.Collections;
using UI;
using System.Collections.Generic;
using UnityEngine;
using DB;
using I2.Loc;

/** 
 * Building Controller Resource
 */
public class BuildingControllerResource : BuildingControllerNew
{
    /// <summary>
    /// Used as a resource amount, not a time. CurRes is compared against it, so the in-circle
    /// collect button is enabled once at least 1 unit has accrued.
    /// </summary>
    private const double collectInCircle = 1;                                   // fixed time of appear collection button in circle
    public const string speedupCollectionEffect = "fx_res_speedup_buff";        // speedup effect
    public const string speedupCollectionEffect2 = "fx_res_speedup_buff_top";   // speedup effect2

    // Resource type
    public enum ResType
    {
        Wood,
        Ore,
        Food,
        Silver,
    }

    // fly time
    private const float flyTime = 1f;
    /// <summary>
    /// Passed unchanged to each Shooter in Shoot, together with the two speed-up fields below.
    /// </summary>
    public float absorbBaseSpeedBCR;
    public float absorbAccelerationBCR;

    // bullet spread angle
    public float angle = 10;
    /// <summary>
    /// Reused for every bullet as a pure Z rotation that turns the base direction.
    /// </summary>
    Matrix4x4 _offsetMatrix = new Matrix4x4();

    public ResType rt;                      //Resource type

    /// <summary>
    /// Port used by the gold-boost confirm callback; it is looked up in InitBuilding.
    /// </summary>
    HubPort mBoostGenerationObject = null;  //mBoostGeneration port    
    double curRes;                          //current Resource number
    double generateSpeed;                   //generate speed           
    double storageMaxValue;                 //max of Storage number

    /* Data */
    double collectMin;              //Minimum collection required on refresh(without changing state)           
    bool hasCollectionUI;           //Is has collection UI instance

    /// <summary>
    /// These handles let UpdateUI stop a pending timer before it schedules a new one, so repeated
    /// refreshes do not stack.
    /// </summary>
    Coroutine btnCoroutine;         // Coroutine to Set CButtonInCircle
    Coroutine uiCoroutine;          // Coroutine to Set CUI
    Coroutine speedupEffectCoroutine; // Coroutine to Destory speedupEffect      
    /// <summary>
    /// A value of 0 means no speed-up effect is live; DestorySpeedupEffect resets the handles to 0
    /// so UpdateUI can create the effects again.
    /// </summary>
    long speedupHandle;             //handle of speedup effect
    long speedupHandle2;            //handle of speedup effect2         
    /// <summary>
    /// Set right away by UpdateUI when stock is already at least collectInCircle, otherwise by
    /// SetCBtnInCircle later; cleared by ResetResource.
    /// </summary>
    bool hasCollectionBtnInCircle;  // loacl bool value to decide show collect button in circle or not
    #region from database 
    /// <summary>
    /// Per second, because UpdateData divides the hourly config value by 3600.
    /// </summary>
    double baseGenSpeed;      //local data from database
    double baseStorage;       //local data from database
    double collectionMin;      //local data from database
    int speedupCost;            //local data from database
    /// <summary>
    /// Server time of the last collection, from "update_time" or set locally by FEUpdateData; 0
    /// makes UpdateUI show nothing.
    /// </summary>
    double lastcollectiontime;//local data from database
    /* Ext Data */
    double gen_boost; //local data from database
    double store_boost;//local data from database
    #endregion

    /* speed up data */
    public float speedFactorBCR = 20;
    public float reductionTimeBCR = 1f;

    public float timeInterval = 0.5f; // time interval between bullet
    public float animScale = 1.3f; // anim scale

    #region public method    
    /// <summary>
    /// Per-second rate: base × (1 + benefit % + alliance %) × (1 + gen_boost) + flat benefit. For
    /// example, 3600/h gives base 1; with resmod 0.2 and gen_boost 1 that is 1 × 1.2 × 2 = 2.4,
    /// plus resaddition. It also caches the result in generateSpeed.
    /// </summary>
    public double GenerateSpeed
    {
        get
        {
            float resmod = 0;
            float resaddition = 0;

            switch (rt)
            {
                case ResType.Food:
                    resmod = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_food_generation") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
                    resaddition = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_food_generation");
                    break;
                case ResType.Ore:
                    resmod = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_ore_generation") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
                    resaddition = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_ore_generation");
                    break;
                case ResType.Silver:
                    resmod = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_silver_generation") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
                    resaddition = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_silver_generation");
                    break;
                case ResType.Wood:
                    resmod = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_wood_generation") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
                    resaddition = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_wood_generation");
                    break;
            }
            generateSpeed = baseGenSpeed * (1 + resmod) * (1 + gen_boost) + resaddition;
            return generateSpeed;
        }
    }

    /// <summary>
    /// Same formula as GenerateSpeed but with the storage benefits and store_boost; it caches the
    /// result in storageMaxValue.
    /// </summary>
    public double StorageMaxValue
    {
        get
        {
            float resmod = 0;
            float resaddition = 0;

            switch (rt)
            {
                case ResType.Food:
                    resmod = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_food_storage") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
                    resaddition = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_food_storage");
                    break;
                case ResType.Ore:
                    resmod = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_ore_storage") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
                    resaddition = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_ore_storage");
                    break;
                case ResType.Silver:
                    resmod = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_silver_storage") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
                    resaddition = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_silver_storage");
                    break;
                case ResType.Wood:
                    resmod = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_wood_storage") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
                    resaddition = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_wood_storage");
                    break;

            }

            storageMaxValue = baseStorage * (1 + resmod) * (1 + store_boost) + resaddition;
            return storageMaxValue;
        }

    }

    /// <summary>
    /// Recomputed on every read from the elapsed time, not accumulated. For example, 100 s elapsed
    /// at 2.4/s gives 240, which is capped to 200 if storage is 200.
    /// </summary>
    public double CurRes
    {
        get
        {
            double deltatime = NetServerTime.inst.UpdateTime - lastcollectiontime;
            curRes = deltatime * GenerateSpeed;
            double maxStorage = StorageMaxValue;

            if (curRes > maxStorage)
            {
                curRes = maxStorage;
            }
            return curRes;
        }
    }

    /// <summary>
    /// Seconds until storage is full, 0 when already full. For example, max 500, stock 200 and rate
    /// 2 give 150.
    /// </summary>
    internal float GetFullLeftTime()
    {
        double currentRes = CurRes;
        double maxStorage = StorageMaxValue;
        if (currentRes >= maxStorage)
        {
            return 0;
        }
        return (float)((maxStorage - currentRes) / GenerateSpeed);
    }
    #endregion

    #region public method
    public override void RefreshStats()
    {
        base.RefreshStats();
        UpdateStatus();
    }

    public void UpdateStatus()
    {
        // Coroutines cannot be started on an inactive GameObject, so both the data and the UI
        // refresh are skipped while hidden.
        if (this.gameObject.activeInHierarchy)
        {
            UpdateData();
            UpdateUI();
        }

    }
    //Just do building have init, on overwite the local function
    public override void InitBuilding()
    {
        base.InitBuilding();
        // Without a building item there is nothing to refresh, so neither the subscription nor the
        // port lookup happens.
        if (mBuildingItem == null)
            return;

        // The event fires for every city map change; OnUpgradeBuilding filters it down to this
        // building's ID.
        DBManager.inst.DB_CityMap.onDataUpdated += OnUpgradeBuilding;
        mBoostGenerationObject = MessageHub.inst.GetPortByAction("City:boostResourceBuilding");
        UpdateStatus();
    }

    public override void Dispose()
    {
        base.Dispose();
        // This removes the handler added in InitBuilding so a disposed controller stops
        // refreshing.
        DBManager.inst.DB_CityMap.onDataUpdated -= OnUpgradeBuilding;
    }

    //Bubble Button
    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        //normal boost button
        string itemname = GetBoostItemName();
        // The item boost is offered only while the player owns the item and no boost job
        // (mTrainingJobID) is running. After use, the callback refreshes the status.
        int itemcount = ItemBag.Instance.GetItemCount(itemname);
        if (itemcount > 0 && mBuildingItem.mTrainingJobID == 0)
        {
            GameObject go = AssetManager.Instance.HandyLoad("Prefab/City/ItemBoostResAttachment", null) as GameObject;
            ItemBoostResAttachment.IBRAData dt = new ItemBoostResAttachment.IBRAData();
            Dictionary<string,string> paradic = new Dictionary<string,string>();
            paradic.Add("num",itemcount.ToString());
            dt.content = "[fdf691]" + ScriptLocalization.GetWithPara("item_resource_boost_own",paradic,true) + "[-]";
            dt.typename = GetIconName();
            string des = ScriptLocalization.Get("id_resource_boost", true) + "\n[24fa24]1 " + ScriptLocalization.Get("id_day", true) + "[-]";
            CityCircleBtnPara childpara = new CityCircleBtnPara(AtlasType.Gui_2, string.Empty, des, new EventDelegate(() =>
            {
                AudioManager.Instance.PlaySound("sfx_rural_resource_boost", false);
                Hashtable uParam = new Hashtable();
                uParam.Add("building_id", mBuildingItem.mID);

                ItemBag.Instance.UseItem(itemname, uParam, (ret, obj) =>
                {
                    //update UI
                    UpdateStatus();
                });
            }), true, null, go, dt);
            ftl.Add(childpara);
        }

        //boost with time button
        if (mBuildingItem.mTrainingJobID > 0)
        {
            string timeremaining = string.Empty;
            JobHandle job = JobManager.Instance.GetJob(mBuildingItem.mTrainingJobID);
            if (null != job && !job.IsFinished())
            {
                // Whole hours, plus 1, are shown when at least an hour is left; otherwise whole
                // minutes plus 1. For example, 5400 s shows "2" hours and 1800 s shows "31"
                // minutes.
                int time = job.LeftTime();
                int timehour = time / 3600;
                int timemin = time / 60;

                if (timehour == 0)
                {
                    timeremaining = (timemin + 1) + " " + ScriptLocalization.Get("id_minute", true);
                }
                else
                {
                    timeremaining = (timehour + 1) + " " + ScriptLocalization.Get("id_hour", true);
                }
            }
            string desci = ScriptLocalization.Get("item_resource_boost_remaining", true) + "\n[24fa24]" + timeremaining.ToString() + "[-]";
            // This entry only displays the remaining time and carries no click action.
            CityCircleBtnPara childpara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_time_boost", desci);
            ftl.Add(childpara);
        }
        else
        {
            //gold button
            GameObject go = AssetManager.Instance.HandyLoad("Prefab/City/GoldBoostResAttachment", null) as GameObject;
            GoldBoostResAttachment.GBRAData dt = new GoldBoostResAttachment.GBRAData();
            // The price is shown red when the player's currency is below speedupCost; the popup
            // still opens either way.
            if (PlayerData.inst.hostPlayer.Currency >= speedupCost)
            {
                dt.content = "[fdf691]" + speedupCost.ToString() + "[-]";
            }
            else
            {
                dt.content = "[ff0000]" + speedupCost.ToString() + "[-]";
            }
            string des = ScriptLocalization.Get("id_resource_boost", true) + "\n[24fa24]1 " + ScriptLocalization.Get("id_day", true) + "[-]";
            var buildinginfo = ConfigManager.inst.DB_Building.GetData(mBuildingItem.mType, mBuildingItem.mLevel);
            var buildingname = ScriptLocalization.Get(buildinginfo.Building_LOC_ID, true);
            var paradic = new Dictionary<string, string>() { { "num", this.speedupCost.ToString() }, { "resource_tile_name", buildingname } };
            string confirm = ScriptLocalization.GetWithPara("confirm_gold_spend_resource_boost_desc", paradic, true);//want to Speed up resource building by spending
            CityCircleBtnPara childpara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_time_boost", des, new EventDelegate(() =>
            {
                UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter()
                {
                    confirmButtonClickEvent = () =>
                    {
                        Hashtable uParam = new Hashtable();
                        uParam.Add("building_id", mBuildingItem.mID);
                        // The boost request goes through the port from InitBuilding; the sound and
                        // the refresh happen only in the reply callback.
                        mBoostGenerationObject.SendRequest(uParam, (ret, obj) =>
                        {
                            AudioManager.Instance.PlaySound("sfx_rural_resource_boost", false);
                            UpdateStatus();
                        });
                    },
                    description = confirm,
                    goldNum = speedupCost,
                });
            }), true, null, go, dt);
            ftl.Add(childpara);
        }

        //info and move btn 
        base.AddActionButton(ref ftl);

        //collect btn
        CityCircleBtnPara para1 = new CityCircleBtnPara(AtlasType.Gui_2, GetIconName(), "resource_collect", new EventDelegate(() =>
        {
            CollectResource();
        }), hasCollectionBtnInCircle);
        double deltaTime = CurRes;
        // Seconds until the stock reaches collectInCircle. For example, stock 0.4 at 0.2/s gives
        // (1 − 0.4) / 0.2 = 3 s. At 0 no refresh pair is attached.
        float leftTime = (float)((collectInCircle > deltaTime) ? (collectInCircle - deltaTime) / GenerateSpeed : 0);
        if (leftTime > 0)
        {
            CityCircleBtnPara para2 = new CityCircleBtnPara(AtlasType.Gui_2, GetIconName(), "resource_collect", new EventDelegate(() =>
            {
                CollectResource();
            }), true);
            // para2 is an always-enabled copy of the collect button, attached to para1 together
            // with the wait in seconds.
            para1.refreshTime = leftTime;
            para1.refreshPara = para2;
        }
        ftl.Add(para1);
    }

    #endregion

    #region Private
    //base on type of building return the name of item for speed
    private string GetBoostItemName()
    {
        // Each of the four ResType values has a case; null is returned only for a value outside
        // the enum.
        switch (rt)
        {
            case ResType.Food:
                return "item_boost_foodboost_24h";

            case ResType.Wood:
                return "item_boost_woodboost_24h";

            case ResType.Ore:
                return "item_boost_oreboost_24h";

            case ResType.Silver:
                return "item_boost_silverboost_24h";

            default:
                return null;
        }
    }

    private string GetIconName()
    {
        switch (rt)
        {
            case ResType.Food:
                return "food_icon";

            case ResType.Wood:
                return "wood_icon";

            case ResType.Ore:
                return "ore_icon";

            case ResType.Silver:
                return "silver_icon";

            default:
                return null;
        }
    }

    //get data from database
    public void OnUpgradeBuilding(CityMapData cmd)
    {
        // Only updates for this building's ID trigger a refresh.
        if (IsID(cmd.buildingId))
        {
            UpdateStatus();
        }
    }

    private void UpdateData()
    {
        if (mBuildingItem == null)
        {
            return;
        }

        BuildingInfo bdinfo = ConfigManager.inst.DB_Building.GetData(mBuildingItem.mType, mBuildingItem.mLevel);
        // The config gives production per hour; dividing by 3600 makes it per second, to match the
        // elapsed time used in CurRes.
        this.baseGenSpeed = (bdinfo.GenerateInHour) / 3600f;
        this.baseStorage = bdinfo.Storage;
        this.collectionMin = bdinfo.CollectionMin;
        this.speedupCost = bdinfo.SpeedupGold;

        // Keys that are missing keep their previous values. double.Parse throws if a value is not
        // a number.
        foreach (InBuildingData data in mBuildingItem.inBuildingData)
        {
            if ("gen_boost" == data.type)
            {
                this.gen_boost = double.Parse(data.value);
            }
            if ("store_boost" == data.type)
            {
                this.store_boost = double.Parse(data.value);
            }
            if ("update_time" == data.type)
            {
                // Overwrites any local time set by FEUpdateData once the server data arrives.
                this.lastcollectiontime = double.Parse(data.value);
            }
        }
    }

    // Try Update UI
    void UpdateUI()
    {
        // Stop Old Coroutine
        if (btnCoroutine != null) { StopCoroutine(btnCoroutine); }
        // The speed-up timer is stopped only when no effect handles are live, so a showing effect
        // keeps its scheduled removal.
        if (uiCoroutine != null) { StopCoroutine(uiCoroutine); }
        if (speedupEffectCoroutine != null && speedupHandle == 0 && speedupHandle2 == 0) { StopCoroutine(speedupEffectCoroutine); }

        // No collection time has been loaded yet, so no timers or UI are started.
        if (lastcollectiontime == 0)
        {
            return;
        }

        // Right after a collection the elapsed time is 0, so this is 0 and the method ends after
        // stopping the timers.
        double curDeltaRes = CurRes;
        // If empty, hide UI
        if (curDeltaRes == 0)
        {
            return;
        }
        // Else show UI
        double speed = GenerateSpeed;

        // Set Collect Btn In Circle
        double t = ((collectInCircle - curDeltaRes) > 0 ? (collectInCircle - curDeltaRes) : 0) / speed;
        // For example, stock 0.25 at 0.5/s gives t = 1.5 s before the button is enabled; stock at
        // or above 1 gives t = 0 and enables it now.
        if (t == 0)
        {
            hasCollectionBtnInCircle = true;
        }
        else
        {
            btnCoroutine = StartCoroutine(SetCBtnInCircle(t));
        }

        // Set Collect UI
        if (!hasCollectionUI)
        {
            // Seconds until stock reaches collectionMin. For example, min 100, stock 40 at 2/s
            // gives 30 s; at or above the minimum the UI opens on the next frame.
            double t2 = ((collectionMin - curDeltaRes) > 0 ? (collectionMin - curDeltaRes) : 0) / speed;
            // Coroutine(Wait ... seconds to generate uiCollectionInstance)
            uiCoroutine = StartCoroutine(SetCUI(t2));
            // Set State Of Building
            ShiftBuildingStates(false);
        }

        // Refresh the effect of speedup
        if (mBuildingItem.mTrainingJobID > 0)
        {
            // The boost job's presence decides the glow; the two effects are created only if none
            // are live and are removed after the job's remaining seconds.
            JobHandle job = JobManager.Instance.GetJob(mBuildingItem.mTrainingJobID);
            if (null != job && !job.IsFinished() && speedupHandle == 0 && speedupHandle2 == 0)
            {
                int time = job.LeftTime();
                speedupHandle = VfxManager.Instance.CreateAndPlay("Prefab/VFX/" + speedupCollectionEffect, transform);
                speedupHandle2 = VfxManager.Instance.CreateAndPlay("Prefab/VFX/" + speedupCollectionEffect2, transform);
                speedupEffectCoroutine = StartCoroutine(DestorySpeedupEffect(time));
            }
        }
    }

    // Collect Resource
    void CollectResource()
    {
        // Collect Effect
        BroadcastCollectionEffect();
        // Collect SFX
        BroadcastCollectionSFX();

        // The effects must run before FEUpdateData, because they read CurRes for the amount. After
        // the time reset, UpdateStatus finds zero stock and only stops timers; ResetResource then
        // clears the flags and the UI.
        CitadelSystem.inst.CollectionList.Add(mBuildingItem.mID);
        FEUpdateData();
        UpdateStatus();
        ResetResource();
    }

    // FE update datebase getting from Server
    void FEUpdateData()
    {
        // A local reset so CurRes drops to 0 at once, without waiting for server data.
        lastcollectiontime = NetServerTime.inst.UpdateTime;
    }

    // Reset Component & Building & local data
    void ResetResource()
    {
        // Reset Local data
        hasCollectionBtnInCircle = false;
        hasCollectionUI = false;

        // Destroy Collection instance
        Transform collectionUI = transform.FindChild("CollectionResUI(Clone)");
        // Only a direct child with this exact name is found and destroyed.
        if (null != collectionUI)
        {
            Destroy(collectionUI.gameObject);
        }

        // Reset State Of Building
        ShiftBuildingStates(false);
    }

    // Shift State Between production and harvest
    void ShiftBuildingStates(bool canharvest)
    {
        // Toggles between the "production" and "harvest" children; nothing changes if either one
        // is missing.
        GameObject production = Utils.FindChild(this.gameObject, "production");
        GameObject harvest = Utils.FindChild(this.gameObject, "harvest");
        if (null != production && null != harvest)
        {
            production.SetActive(!canharvest);
            harvest.SetActive(canharvest);
        }

    }

    #region Coroutine
    IEnumerator SetCBtnInCircle(double time)
    {
        yield return new WaitForSeconds((float)time);
        hasCollectionBtnInCircle = true;
    }

    IEnumerator SetCUI(double time)
    {
        yield return new WaitForSeconds((float)time);
        // The collection UI gets a callback into CollectResource. Setting hasCollectionUI stops
        // UpdateUI from scheduling it again and makes IsIdleState return false.
        CityCircleBtnPara para = new CityCircleBtnPara(AtlasType.Gui_2, GetIconName(), null, new EventDelegate(CollectResource), true);
        CollectionUIManager.Instance.OpenCollectionUI(transform, para, CollectionUI.CollectionType.CollectionRes);
        ShiftBuildingStates(true);
        hasCollectionUI = true;
    }

    IEnumerator DestorySpeedupEffect(double time)
    {
        yield return new WaitForSeconds((float)time);
        // Resetting the handles to 0 lets UpdateUI create the effects again on a later boost.
        VfxManager.Instance.Delete(speedupHandle);
        VfxManager.Instance.Delete(speedupHandle2);
        speedupHandle = 0;
        speedupHandle2 = 0;
    }
    #endregion

    #region effect and SFX
    // Broadcast Collection Effect
    void BroadcastCollectionEffect() // need to be optimized (collect, update) pass in point manager
    {
        GameObject effectObj = null;
        HUDResource hudResource = null;
        // Picks the fly prefab and the HUD counter for the type; an unknown type leaves both null.
        switch (rt)
        {
            case ResType.Food:
                effectObj = CitadelSystem.inst.foodCollectionGOB;
                hudResource = CitadelSystem.inst.mPublicHUD.mFood;
                break;
            case ResType.Wood:
                effectObj = CitadelSystem.inst.woodCollectionGOB;
                hudResource = CitadelSystem.inst.mPublicHUD.mWood;
                break;
            case ResType.Ore:
                effectObj = CitadelSystem.inst.oreCollectionGOB;
                hudResource = CitadelSystem.inst.mPublicHUD.mOre;
                break;
            case ResType.Silver:
                effectObj = CitadelSystem.inst.silverCollectionGOB;
                hudResource = CitadelSystem.inst.mPublicHUD.mSilver;
                break;
            default:
                break;
        }
        // Truncated stock, read before the collection time resets; it is shown both at the HUD
        // (offset 170 down) and at the building.
        long number = (long)CurRes;
        // UI play effect
        hudResource.PlayIncreaseAnimaition(hudResource.transform, new Vector3(0, -170f, 0), number);
        // The fly coroutine runs on the HUD counter, so it keeps going even if this building is
        // deactivated.
        hudResource.StartCoroutine(PlayCollectionEffect(effectObj, hudResource.mResouceIcon.transform));
        // Building play effect
        hudResource.PlayIncreaseAnimaition(transform, Vector3.zero, number);

    }

    IEnumerator PlayCollectionEffect(GameObject go, Transform gt)
    {
        // The start point is the building's screen spot in the icon parent's local space;
        // direction points from there to the icon.
        var beginpos = GetBeginPosition(gt.parent);
        // calculate the number of bullets
        int count = GetBulletCount();
        // calculate the corner of the initial direction
        var shift = (count - 1) * angle / 2;
        // calculate initial velocity direction
        Vector3 direction = gt.localPosition - beginpos;

        for (int i = 0; i < count; i++)
        {
            // Integer division pairs the bullets into a fan that alternates sides. With angle 10,
            // bullets 0, 1, 2, 3 get −5°, +5°, −15°, +15°.
            var shift1 = i / 2 * angle;
            float shiftangle1;
            if (i % 2 == 0)
            {
                shiftangle1 = -(angle / 2 + shift1);
            }
            else
            {
                shiftangle1 = angle / 2 + shift1;
            }
            var initangle = i * angle;
            var shiftangle = initangle - shift;
            _offsetMatrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, shiftangle1), Vector3.one);
            var finaldir = _offsetMatrix.MultiplyVector(direction);

            Shoot(beginpos, finaldir, go, gt);
            // Bullets launch timeInterval seconds apart.
            yield return new WaitForSeconds(timeInterval);
        }
    }

    private void Shoot(Vector3 beginpos, Vector3 finaldir, GameObject go, Transform gt)
    {
        // Each bullet is spawned under the icon's parent so its position uses the same space as
        // beginpos.
        GameObject effect = PrefabManagerEx.Instance.Spawn(go, gt.parent);
        effect.transform.localScale = new Vector3(animScale, animScale, animScale);
        effect.transform.localPosition = beginpos;
        // Each bullet adds its own Shooter to the icon; onFinished removes it, returns the effect
        // to the pool and plays the icon animation.
        Shooter st = gt.gameObject.AddComponent<Shooter>();

        Shooter.ShooterPara shootPara = new Shooter.ShooterPara();
        shootPara.go = effect;
        shootPara.begin = beginpos;
        shootPara.end = gt.transform.localPosition;
        // Only the direction matters here; Shooter receives a unit vector.
        shootPara.initspeed = finaldir.normalized;
        shootPara.onFinished = () =>
        {
            PrefabManagerEx.Instance.Destroy(effect);
            gt.GetComponent<Animation>().Play();
            Destroy(st);
        };
        shootPara.absorbBaseSpeed = absorbBaseSpeedBCR;
        shootPara.absorbAcceleration = absorbAccelerationBCR;
        shootPara.speedFactor = speedFactorBCR;
        shootPara.reductionTime = reductionTimeBCR;

        st.Shoot(shootPara);
    }

    // Broadcast Collection SFX
    void BroadcastCollectionSFX()
    {
        // One sound per resource type; an unknown type plays nothing.
        switch (rt)
        {
            case ResType.Food:
                AudioManager.Instance.PlaySound("sfx_rural_collect_farm", false);
                break;
            case ResType.Wood:
                AudioManager.Instance.PlaySound("sfx_rural_collect_sawmill", false);
                break;
            case ResType.Ore:
                AudioManager.Instance.PlaySound("sfx_rural_collect_mine", false);
                break;
            case ResType.Silver:
                AudioManager.Instance.PlaySound("sfx_rural_collect_house", false);
                break;
            default:
                break;
        }
    }
    #endregion

    private Vector3 GetBeginPosition(Transform target)
    {
        Camera c1 = UIManager.inst.cityCamera.GetComponent<Camera>();
        Camera c2 = UIManager.inst.ui2DCamera;
        // Maps the building's world position through the city camera viewport into the UI camera's
        // world, then into the target's local space. z is forced to −1.
        var vp3 = c1.WorldToViewportPoint(this.transform.position);
        var wp3 = c2.ViewportToWorldPoint(vp3);
        var lp3 = target.transform.InverseTransformPoint(wp3);
        lp3.z = -1f;
        return lp3;
    }

    private Vector3 GetTargetPosition(Transform target)
    {
        Camera c1 = UIManager.inst.cityCamera.GetComponent<Camera>();
        Camera c2 = UIManager.inst.ui2DCamera;
        // The reverse mapping of GetBeginPosition: a UI target's position is converted into this
        // building's local space.
        var vp3 = c2.WorldToViewportPoint(target.transform.position);
        var wp3 = c1.ViewportToWorldPoint(vp3);
        var lp3 = this.transform.InverseTransformPoint(wp3);
        return lp3;
    }

    /// <summary>
    /// The generated bullet should be just exactly make the building's ball completely fill overflow
    /// </summary>
    /// <returns></returns>
    private int GetBulletCount()
    {
        // Buckets of 0.2 of full storage map to 2, 4, 6, 8 or 10 bullets. For example, 250 of 500
        // (0.5) gives 6.
        var storagePercent = CurRes / StorageMaxValue;
        int bulletcount = 0;
        if (storagePercent < 0.2)
        {
            bulletcount = 2;
        }
        else if (storagePercent >= 0.2 && storagePercent < 0.4)
        {
            bulletcount = 4;
        }
        else if (storagePercent >= 0.4 && storagePercent < 0.6)
        {
            bulletcount = 6;
        }
        else if (storagePercent >= 0.6 && storagePercent < 0.8)
        {
            bulletcount = 8;
        }
        else if (storagePercent >= 0.8)
        {
            bulletcount = 10;
        }
        return bulletcount;
    }


    public override bool IsIdleState()
    {
        // A building is idle only while no collection UI is pending and it is not upgrading.
        return !hasCollectionUI && !BarracksManager.Instance.IsBuildingUpgrading(mBuildingID);
    }

    #endregion
}
