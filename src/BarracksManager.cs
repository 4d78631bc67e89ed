/*
 * Answers barracks questions for the city screen: whether a unit can be trained, what blocks it,
 * which tier is the best unlocked one, and whether a building is training, upgrading or holding
 * finished troops. Unlock checks read a unit's two requirement fields from the unit config. The
 * first is compared with the city's highest level of a building type, the second with the
 * researched rank of a tech. Job queries resolve the building item through CityManager, then look
 * up its stored job ID in JobManager. Collecting starts the animation and sound at once and shows
 * the result only after the server reports success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using I2.Loc;
using UI;
using DB;

/// <summary>
/// 计算 Unlocked
/// 领取训练完成的兵种
/// </summary>
public partial class BarracksManager
{


    /// <summary>
    /// Backing field for Instance, filled on first access.
    /// </summary>
    private static BarracksManager inst;
    /// <summary>
    /// Toggled by ChangeDisplayState and read or written through CurrentDisplayState.
    /// </summary>
    private BarracksDisplayState currentDisplayState;
    /// <summary>
    /// Particle effect object that OnPowerSfxComplete clears and hides; it must be assigned before
    /// that method runs.
    /// </summary>
    private GameObject flySfx;


    public BarracksDisplayState CurrentDisplayState
    {
        get
        {
            return currentDisplayState;
        }
        set
        {
            currentDisplayState = value;
        }
    }

    public static BarracksManager Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new BarracksManager();
            }
            return inst;
        }
    }

    //交替显示state
    public void ChangeDisplayState()
    {
        // Any state other than ZERO, not only ONE, flips back to ZERO.
        if (currentDisplayState == BarracksDisplayState.ZERO)
        {
            currentDisplayState = BarracksDisplayState.ONE;
            return;
        }
        currentDisplayState = BarracksDisplayState.ZERO;
    }


    //计算兵种是否可以建造
    public bool IsUnitUnlocked(int internalID)
    {
        // Requirement_ID_1 holds a building config ID as a string and Requirement_ID_2 a tech ID;
        // an empty string means that requirement is absent, so a unit with both empty counts as
        // unlocked.
        Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(internalID);
        bool researchBlocked = false;
        bool buildingBlocked = false;
        // Example: if Requirement_Value_1 is 5 and the best building of the required type in the
        // city is level 4, then 4 < 5 marks the unit building-blocked.
        if (unitInfo.Requirement_ID_1.Length > 0)
        {
            //类型来自 requirement
            string buildingType = ConfigManager.inst.DB_Building.GetData(int.Parse(unitInfo.Requirement_ID_1)).Type;
            //查询建筑
            if (CityManager.inst.GetHighestBuildingLevelFor(buildingType) < unitInfo.Requirement_Value_1)
            {
                buildingBlocked = true;
            }
        }
        if (unitInfo.Requirement_ID_2.Length > 0)
        {
            // The tech-level record gives both the tech and the required level; Rank returns the
            // player's current level in that tech, and anything below the required level blocks
            // the unit.
            TechLevel techLevel = ResearchManager.inst.GetTechLevel(int.Parse(unitInfo.Requirement_ID_2));
            int level = ResearchManager.inst.Rank(techLevel.Tech);
            if (level < techLevel.Level)
            {
                researchBlocked = true;
            }
        }
        // Unlocked only when neither check failed; GetBlockedType applies the same two checks, so
        // a change here has to be mirrored there.
        return !(buildingBlocked || researchBlocked);
    }

    //计算兵种block类型
    public BlockedType GetBlockedType(int internalID)
    {
        Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(internalID);
        bool researchBlocked = false;
        bool buildingBlocked = false;
        if (unitInfo.Requirement_ID_1.Length > 0)
        {
            //类型来自 requirement
            string buildingType = ConfigManager.inst.DB_Building.GetData(int.Parse(unitInfo.Requirement_ID_1)).Type;
            //查询建筑
            if (CityManager.inst.GetHighestBuildingLevelFor(buildingType) < unitInfo.Requirement_Value_1)
            {
                buildingBlocked = true;
            }
        }
        if (unitInfo.Requirement_ID_2.Length > 0)
        {
            TechLevel techLevel = ResearchManager.inst.GetTechLevel(int.Parse(unitInfo.Requirement_ID_2));
            int level = ResearchManager.inst.Rank(techLevel.Tech);
            if (level < techLevel.Level)
            {
                researchBlocked = true;
            }
        }
        // Both checks are evaluated before deciding, so a unit failing both reports ALL rather
        // than whichever check ran first.
        if (researchBlocked && buildingBlocked)
        {
            return BlockedType.ALL;
        }
        else if (researchBlocked)
        {
            return BlockedType.RESEARCH;
        }
        else if (buildingBlocked)
        {
            return BlockedType.BUILDING;
        }
        return BlockedType.NONE;
    }
    //是都在训练
    public bool IsUnitTraining(long buildingID)
    {
        // A non-null handle means the building's training job ID still resolves to a job in
        // JobManager.
        JobHandle job = GetJobHandle(buildingID);
        if (job != null)
        {
            return true;
        }
        return false;
    }

    //等待领取
    public bool IsWaitingCollection(long buildingID)
    {
        CityManager.BuildingItem building = CityManager.inst.GetBuildingFromID(buildingID);
        // Reads the building item's mInBuilding flag directly; the training job is not consulted.
        return building.mInBuilding;

    }

    //是都在升级
    public bool IsBuildingUpgrading(long buildingID)
    {
        CityManager.BuildingItem building = CityManager.inst.GetBuildingFromID(buildingID);

        // Uses the building's upgrade job ID, which is separate from the training job ID used by
        // GetJobHandle.
        JobHandle upgradingJob = JobManager.Instance.GetJob(building.mBuildingJobID);
        if (upgradingJob != null)
        {
            return true;
        }
        return false;
    }

    public JobHandle GetJobHandle(long buildingID)
    {
        CityManager.BuildingItem building = CityManager.inst.GetBuildingFromID(buildingID);
        JobHandle job = JobManager.Instance.GetJob(building.mTrainingJobID);
        if (job != null)
        {
            return job;
        }
        return null;
    }

    //获取当前兵种信息
    public Unit_StatisticsInfo GetCurrentTrainningUnit(long buildingID)
    {
        CityManager.BuildingItem building = CityManager.inst.GetBuildingFromID(buildingID);

        // Uses GetUnfinishedJob, unlike GetJobHandle, and reads the unit ID from the job's data
        // Hashtable under troop_class; returns null when there is no such job or the job carries
        // no data.
        JobHandle job = JobManager.Instance.GetUnfinishedJob(building.mTrainingJobID);
        if (job != null)
        {
            if (job.Data == null)
            {
                return null;
            }
            var data = job.Data as Hashtable;
            string unitID = data["troop_class"].ToString();
            return ConfigManager.inst.DB_Unit_Statistics.GetData(unitID);
        }
        return null;
    }

    //根据兵种类型获取当前可以造的最好的兵种，
    public string HighestUnitIDCanTrainOfUnitType(string unitType)
    {
        // Starts at tier 1, so a tier-1 ID is returned even when no tier is unlocked or
        // configured.
        string highestTrooptClass = unitType + "_t1"; ;
        //格式见[Training unit buildings]
        for (int i = 1; i <= 10; i++)
        {
            // Tiers 1 to 10 are probed in ascending order and each unlocked one overwrites the
            // result, so the highest unlocked tier wins even when lower tiers are missing.
            // Example: with unitType A, A_t1 to A_t3 unlocked and A_t4 locked, the result is A_t3.
            string trooptCLass = unitType + "_t" + i;
            Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(trooptCLass);
            if (info != null)
            {
                if (IsUnitUnlocked(info.internalId))
                {
                    highestTrooptClass = trooptCLass;
                }
            }

        }
        return highestTrooptClass;
    }



    //根据建筑类型获取当前可以造的最好的兵种，
    public string HighestUnitIDCanTrainOfBuildingType(string buildingType)
    {
        // The list comes back from GetAllUnitsCanTrain in ascending Priority order, so scanning
        // backwards returns the highest-priority unlocked unit.
        List<Unit_StatisticsInfo> list = GetAllUnitsCanTrain(buildingType);
        //从后往前遍历
        for (int i = list.Count - 1; i > 0; i--)
        {
            if (IsUnitUnlocked(list[i].internalId))
            {
                return list[i].ID;
            }
        }
        // Reached when no entry after index 0 is unlocked; the first entry is returned without its
        // own unlock check, and the list needs at least one entry.
        return list[0].ID;
    }

    //制造兵种的需求建筑的信息
    public BuildingInfo GetRequireBuildingInfo(Unit_StatisticsInfo TSC)
    {
        // Returns the building config row named by Requirement_ID_1, or null when the unit has no
        // building requirement.
        if (TSC.Requirement_ID_1.Length > 0)
        {
            //类型来自 requirement
            return ConfigManager.inst.DB_Building.GetData(int.Parse(TSC.Requirement_ID_1));
        }
        return null;
    }


    //点击建筑，领取训练完成的兵种
    public void CollectBuilding(long buildingID, Action callBack = null)
    {
        // The troop count and unit type come from the first inBuildingData entry in the local city
        // map; they are read before the request, so the toast shows the amount that was collected.
        CityMapData cityMapData = DBManager.inst.DB_CityMap.Get(new CityMapKey() { uid = PlayerData.inst.uid, cityId = PlayerData.inst.cityId, buildingId = buildingID });
        int tmpTroopCount = int.Parse(cityMapData.inBuildingData[0].value);

        CityManager.BuildingItem building = CityManager.inst.GetBuildingFromID(buildingID);
        // Building config is fetched by type and level; its Type decides the animation, the sound
        // and the toast wording.
        BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData(building.mType, building.mLevel);

        string type = cityMapData.inBuildingData[0].type;
        Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(type);

        CityManager.BuildingItem tempBuilding = CityManager.inst.GetBuildingFromID(buildingID);
        BuildingController buildingControler = CitadelSystem.inst.GetBuildControllerFromBuildingItem(tempBuilding);
        Vector3 buildingBeginPosition = buildingControler.transform.position;


        // Traps get no marching animation; other buildings send a troop group along the city path
        // from the building to the end point, sized by the collected count and typed by
        // GetTroopTypeByBuildingType.
        if (buildingInfo.Type != "fortress")
        {
            CitadelSystem.inst.cityTroopAnimManager.SendTroops(CitadelSystem.inst.cityTroopAnimManager.cityPath, buildingBeginPosition, CitadelSystem.inst.cityTroopAnimManager.endPoint.position, new CityTroopsAnimControler.Parameter() { troopType = GetTroopTypeByBuildingType(buildingInfo.Type), troopsCount = tmpTroopCount });
        }

        // Looks up a harvest sound named after the building type.
        AudioManager.Instance.PlaySound("sfx_harvest_" + buildingInfo.Type, false);

        // The fly effect, the toast and callBack happen only if the server reports success; on
        // failure nothing further is done.
        MessageHub.inst.GetPortByAction("City:collectTroop").SendRequest(Utils.Hash("city_id", CityManager.inst.GetCityID(), "building_id", buildingID),
                                                                   (bool ret, object data) =>
        {
            if (ret)
            {
                // Passes the building's transform and the transform found at the
                // CityPower_VIP/Value UI path to Shoot.
                Shoot(buildingControler.transform, GameObject.Find("CityPower_VIP/Value").transform);
                if (buildingInfo.Type == "fortress")
                {
                    var dic = new Dictionary<string, string>() { { "trap_name", Utils.XLAT(unit.Troop_Name_LOC_ID) }, { "num", tmpTroopCount.ToString() } };
                    UIManager.inst.toast.Show(ScriptLocalization.GetWithPara("toast_trap_training_complete", dic, true), null, 4.0f, false);
                }
                else
                {
                    var dic = new Dictionary<string, string>() { { "troop_name", Utils.XLAT(unit.Troop_Name_LOC_ID) }, { "num", tmpTroopCount.ToString() } };
                    UIManager.inst.toast.Show(ScriptLocalization.GetWithPara("toast_troop_training_complete", dic, true), null, 4.0f, false);
                }

                if (callBack != null)
                {
                    callBack();
                }

            }
        }, true);
    }

    public TroopType GetTroopTypeByBuildingType(string buildingType)
    {
        // Maps the six troop-producing building types to troop classes; any other type gives
        // TroopType.invalid.
        switch (buildingType)
        {

            case "barracks":
                return TroopType.class_infantry;

            case "range":
                return TroopType.class_ranged;

            case "stables":
                return TroopType.class_cavalry;

            case "sanctum":
                return TroopType.class_artyclose;

            case "workshop":
                return TroopType.class_artyfar;

            case "fortress":
                return TroopType.class_trap;
        }
        return TroopType.invalid;
    }


    //获取建造的建筑可以训练的兵种。
    public List<Unit_StatisticsInfo> GetAllUnitsCanTrain(string buildingType)
    {
        // Sorts the returned list in place by ascending Priority;
        // HighestUnitIDCanTrainOfBuildingType relies on this order.
        List<Unit_StatisticsInfo> unitStatisticsList = ConfigManager.inst.DB_Unit_Statistics.GetAllUnitStaticsticsInfosByBuildingType(buildingType);
        //根据 “priority“排序
        unitStatisticsList.Sort((Unit_StatisticsInfo x, Unit_StatisticsInfo y) =>
        {
            return x.Priority.CompareTo(y.Priority);
        });
        return unitStatisticsList;
    }

    public int GetTotalTrapNum()
    {
        var list = ConfigManager.inst.DB_Unit_Statistics.GetAllUnitStaticsticsInfosByBuildingType("fortress");
        // Counts come from the current city's troop record and are summed over every unit
        // configured for the fortress.
        var cityTraps = DBManager.inst.DB_City.Get(PlayerData.inst.cityId).cityTroops;
        int trapCount = 0;
        foreach (var unit in list)
        {
            trapCount += cityTraps.GetTroopsCount(unit.ID);
        }
        return trapCount;
    }

    private Vector3 GetBeginPosition(Transform origin)
    {
        // Converts a city-world position into the UI camera's local space: world to screen with
        // the city camera, z set to 0, screen back to world with the UI camera, then into that
        // camera's local coordinates.
        Camera uiCamera = UIManager.inst.ui2DCamera;
        Camera worldCamera = UIManager.inst.cityCamera.GetComponent<Camera>();

        Vector3 worldToScreenPos = worldCamera.WorldToScreenPoint(origin.position);
        worldToScreenPos.z = 0;

        Vector3 ret = uiCamera.transform.InverseTransformPoint(uiCamera.ScreenToWorldPoint(worldToScreenPos));
        return ret;
    }

    private void OnPowerSfxComplete()
    {
        // Plays the hero mini-dialog animation, then clears every child particle system, including
        // its own children, before hiding flySfx so the effect starts empty next time.
        UIManager.inst.publicHUD.heroMiniDlg.PlayAnimation();

        var particles = flySfx.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Clear(true);
        }
        flySfx.SetActive(false);
    }

    /// <summary>
    /// 返回该等级升级之后，该种建筑所解锁的兵种名字
    /// </summary>
    /// <returns></returns>
    public string GetBuildingUnlockUnitName(string buildingType, int buildingLevel)
    {
        // Returns the localized name of the first unit in config order whose building-level
        // requirement equals buildingLevel exactly; returns an empty string when none matches.
        List<Unit_StatisticsInfo> list = ConfigManager.inst.DB_Unit_Statistics.GetAllUnitStaticsticsInfosByBuildingType(buildingType);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Requirement_Value_1 == buildingLevel)
            {
                return Utils.XLAT(list[i].Troop_Name_LOC_ID);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// The numeric values line up so that RESEARCH plus BUILDING equals ALL, matching the two
    /// checks GetBlockedType combines.
    /// </summary>
    public enum BlockedType
    {
        NONE = 0,//研究和建筑都满足条件，不处于block状态
        RESEARCH = 1,//只研究的差，
        BUILDING = 2,//只建筑的差
        ALL = 3,//研究和建筑都差
    }
}
