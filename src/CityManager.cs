using System;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// The player's own city as the city view holds it: its buildings (the player's rows of the
/// city map, kept as BuildingItems), the queries the dialogs ask of them (levels, counts, the
/// build queue, income and capacity), the build, upgrade, cancel and deconstruct requests, and
/// the resources event of the player's city. Built on first use; a new data store (a restart)
/// builds it again.
/// </summary>
public class CityManager
{
    /// <summary>
    /// The resources the HUD and the dialogs name, gold among them.
    /// </summary>
    public enum ResourceTypes
    {
        FOOD,
        WOOD,
        ORE,
        SILVER,
        GOLD,
    }

    /// <summary>
    /// A building of the player's city, as its city map row gives it.
    /// </summary>
    public class BuildingItem
    {
        public long mID;
        public long mCityId;
        public string mType;
        public int mLevel;
        public int mSlotid;
        public long mBuildingJobID;
        public long mTrainingJobID;
        public int mGloryLevel;
        public List<InBuildingData> inBuildingData = new List<InBuildingData>();

        public long mBuildingId
        {
            get { return mID; }
        }

        /// <summary>
        /// True while the building holds something to collect: finished troops, a forged item.
        /// </summary>
        public bool mInBuilding
        {
            get { return inBuildingData.Count > 0; }
        }

        public void Set(CityMapData data)
        {
            mID = data.buildingId;
            mCityId = data.cityId;
            mType = data.type;
            mLevel = data.level;
            mSlotid = data.slotId;
            mBuildingJobID = data.jobId;
            mTrainingJobID = data.trainJobId;
            mGloryLevel = data.gloryLevel;
            inBuildingData = new List<InBuildingData>(data.inBuildingData);
        }
    }

    private const string FREE_QUEUE = "free";
    private const string EXTRA_QUEUE = "extra";

    private static CityManager _inst;

    private DBManager _db;
    private readonly List<BuildingItem> _buildings = new List<BuildingItem>();

    /// <summary>
    /// The player's city's food, wood, silver, ore, and the player's gold, whenever the city
    /// row changes.
    /// </summary>
    public event Action<long, long, long, long, long> onResourcesUpdated;

    /// <summary>
    /// Raised with the building after it is added or changed, or (with removed true) taken
    /// away.
    /// </summary>
    public event Action<BuildingItem, bool> onBuildingChanged;

    public static CityManager inst
    {
        get
        {
            if (_inst == null || _inst._db != DBManager.inst)
            {
                if (_inst != null)
                    _inst.Dispose();
                _inst = new CityManager();
                _inst.Init();
            }
            return _inst;
        }
    }

    private void Init()
    {
        _db = DBManager.inst;
        if (_db == null)
            return;
        if (PlayerData.inst != null)
        {
            List<CityMapData> rows = _db.DB_CityMap.GetByUid_CityId(PlayerData.inst.uid, GetCityID());
            for (int i = 0; i < rows.Count; i++)
                AddOrUpdate(rows[i]);
        }
        _db.DB_CityMap.onDataChanged += OnCityMapChanged;
        _db.DB_City.onDataChanged += OnCityChanged;
    }

    private void Dispose()
    {
        if (_db != null)
        {
            _db.DB_CityMap.onDataChanged -= OnCityMapChanged;
            _db.DB_City.onDataChanged -= OnCityChanged;
        }
        _buildings.Clear();
    }

    #region the city

    public CityData MyCityData
    {
        get { return PlayerData.inst != null ? PlayerData.inst.playerCityData : null; }
    }

    public long GetCityID()
    {
        CityData city = MyCityData;
        return city != null ? city.cityId : 0;
    }

    public string GetName()
    {
        CityData city = MyCityData;
        return city != null ? city.cityName : string.Empty;
    }

    public Coordinate Location
    {
        get
        {
            CityData city = MyCityData;
            return city != null ? city.cityLocation : Coordinate.zero;
        }
    }

    /// <summary>
    /// The food the troops eat each hour.
    /// </summary>
    public long CityUpKeep
    {
        get
        {
            CityData city = MyCityData;
            return city != null ? (long)city.totalTroops.totalUpkeep : 0;
        }
    }

    /// <summary>
    /// Counts troops into or out of the city's garrison at once, before the server's next row.
    /// </summary>
    public void OffsetTroopTypeCount(string troopId, int amount)
    {
        CityData city = MyCityData;
        if (city == null || city.cityTroops.troops == null)
            return;
        int count;
        city.cityTroops.troops.TryGetValue(troopId, out count);
        count += amount;
        city.cityTroops.troops[troopId] = count > 0 ? count : 0;
    }

    private void OnCityChanged(long cityId)
    {
        CityData city = MyCityData;
        if (city == null || city.cityId != cityId || onResourcesUpdated == null)
            return;
        UserData user = PlayerData.inst.userData;
        onResourcesUpdated(
            (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD),
            (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD),
            (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER),
            (long)city.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE),
            user != null ? user.currency.gold : 0);
    }

    #endregion

    #region the buildings

    private void OnCityMapChanged(CityMapData data)
    {
        if (data.uid != PlayerData.inst.uid || data.cityId != GetCityID())
            return;
        CityMapData stored = _db.DB_CityMap.Get(new CityMapKey { uid = data.uid, cityId = data.cityId, buildingId = data.buildingId });
        if (stored == null)
        {
            BuildingItem item = GetBuildingFromID(data.buildingId);
            if (item == null)
                return;
            _buildings.Remove(item);
            if (onBuildingChanged != null)
                onBuildingChanged(item, true);
            return;
        }
        AddOrUpdate(stored);
    }

    private void AddOrUpdate(CityMapData data)
    {
        BuildingItem item = GetBuildingFromID(data.buildingId);
        if (item == null)
        {
            item = new BuildingItem();
            _buildings.Add(item);
        }
        item.Set(data);
        if (onBuildingChanged != null)
            onBuildingChanged(item, false);
    }

    public List<BuildingItem> Buildings
    {
        get { return _buildings; }
    }

    public BuildingItem mStronghold
    {
        get { return GetBuildingFromType("stronghold"); }
    }

    /// <summary>
    /// The dragon lair, where the heroes are recruited.
    /// </summary>
    public BuildingItem mTavern
    {
        get { return GetBuildingFromType("dragon_lair"); }
    }

    public BuildingItem GetBuildingFromID(long buildingId)
    {
        for (int i = 0; i < _buildings.Count; i++)
        {
            if (_buildings[i].mID == buildingId)
                return _buildings[i];
        }
        return null;
    }

    /// <summary>
    /// The building of the type at the highest level, or null.
    /// </summary>
    public BuildingItem GetBuildingFromType(string type)
    {
        BuildingItem found = null;
        for (int i = 0; i < _buildings.Count; i++)
        {
            if (_buildings[i].mType == type && (found == null || _buildings[i].mLevel > found.mLevel))
                found = _buildings[i];
        }
        return found;
    }

    public List<BuildingItem> GetBuildingsByType(string type)
    {
        return _buildings.FindAll(x => x.mType == type);
    }

    /// <summary>
    /// The highest level of the buildings of the type, -1 when the city has none.
    /// </summary>
    public int GetHighestBuildingLevelFor(string type)
    {
        BuildingItem item = GetBuildingFromType(type);
        return item != null ? item.mLevel : -1;
    }

    /// <summary>
    /// The highest level of the buildings of the type, 0 when the city has none.
    /// </summary>
    public int GetBuildMaxLevel(string type)
    {
        BuildingItem item = GetBuildingFromType(type);
        return item != null ? item.mLevel : 0;
    }

    /// <summary>
    /// The buildings of the type; with onlyBuilt, those still being built for the first time
    /// (level 0) are left out.
    /// </summary>
    public int GetBuildingCount(string type, bool onlyBuilt = false)
    {
        int count = 0;
        for (int i = 0; i < _buildings.Count; i++)
        {
            if (_buildings[i].mType == type && (!onlyBuilt || _buildings[i].mLevel > 0))
                count++;
        }
        return count;
    }

    /// <summary>
    /// The buildings of the type at the level or over it.
    /// </summary>
    public int GetBuildingCountOverLevel(int level, string type)
    {
        int count = 0;
        for (int i = 0; i < _buildings.Count; i++)
        {
            if (_buildings[i].mType == type && _buildings[i].mLevel >= level)
                count++;
        }
        return count;
    }

    /// <summary>
    /// The level of the art that shows a building of the level: from 1 to the type's highest
    /// level (the stronghold's when no type is given).
    /// </summary>
    public int GetIconLevelFromBuildingLevel(int level, string type)
    {
        int maxLevel = ConfigManager.inst.DB_Building.GetMaxLevelByType(string.IsNullOrEmpty(type) ? "stronghold" : type);
        if (level > maxLevel)
            level = maxLevel;
        return level < 1 ? 1 : level;
    }

    /// <summary>
    /// One BuildingLevelInfo for each building, the rural ones in rural and the others in
    /// urban, highest level first.
    /// </summary>
    public void GetBuildingLevelData(ArrayList rural, ArrayList urban)
    {
        List<BuildingItem> sorted = new List<BuildingItem>(_buildings);
        sorted.Sort((x, y) => y.mLevel.CompareTo(x.mLevel));
        for (int i = 0; i < sorted.Count; i++)
        {
            BuildingInfo info = ConfigManager.inst.DB_Building.GetData(sorted[i].mType, sorted[i].mLevel);
            if (info == null)
                continue;
            StrongholdInfoDlg.BuildingLevelInfo levelInfo = new StrongholdInfoDlg.BuildingLevelInfo(info.Building_LOC_ID, info.GenerateInHour, sorted[i].mLevel);
            if (info.City_Zone == BuildingInfo.CITY_ZONE_RURAL)
                rural.Add(levelInfo);
            else
                urban.Add(levelInfo);
        }
    }

    /// <summary>
    /// One BuildingLevelInfo for each building of the type, with what it makes each hour.
    /// </summary>
    public void GetBuildingLevelDataOfType(string type, ArrayList list)
    {
        List<BuildingItem> buildings = GetBuildingsByType(type);
        for (int i = 0; i < buildings.Count; i++)
        {
            BuildingInfo info = ConfigManager.inst.DB_Building.GetData(buildings[i].mType, buildings[i].mLevel);
            if (info == null)
                continue;
            ResouceGenSpeedData speed = new ResouceGenSpeedData();
            speed.SetData(buildings[i]);
            list.Add(new StrongholdInfoDlg.BuildingLevelInfo(info.Building_LOC_ID, (int)speed.GenerateSpeedInHour, buildings[i].mLevel));
        }
    }

    private static string GetResourceBuildingType(ResourceTypes type)
    {
        switch (type)
        {
            case ResourceTypes.FOOD:
                return "farm";
            case ResourceTypes.WOOD:
                return "lumber_mill";
            case ResourceTypes.ORE:
                return "mine";
            case ResourceTypes.SILVER:
                return "house";
        }
        return null;
    }

    /// <summary>
    /// What the city's buildings of the resource make each hour, with the boosts.
    /// </summary>
    public double GetTotalIncomeForResourceOfType(ResourceTypes type)
    {
        double income = 0;
        List<BuildingItem> buildings = GetBuildingsByType(GetResourceBuildingType(type));
        for (int i = 0; i < buildings.Count; i++)
        {
            ResouceGenSpeedData speed = new ResouceGenSpeedData();
            speed.SetData(buildings[i]);
            income += speed.GenerateSpeedInHour;
        }
        return income;
    }

    /// <summary>
    /// How much of the resource the city's buildings of it can hold, with the boosts.
    /// </summary>
    public long GetTotalCapacityForResourceOfType(ResourceTypes type)
    {
        double capacity = 0;
        List<BuildingItem> buildings = GetBuildingsByType(GetResourceBuildingType(type));
        for (int i = 0; i < buildings.Count; i++)
        {
            ResouceGenSpeedData speed = new ResouceGenSpeedData();
            speed.SetData(buildings[i]);
            capacity += speed.StorageMaxValue;
        }
        return (long)capacity;
    }

    #endregion

    #region the build queue

    private static JobHandle GetRunningJob(long jobId)
    {
        if (jobId == 0)
            return null;
        JobHandle job = JobManager.Instance.GetJob(jobId);
        return job != null && !job.IsFinished() ? job : null;
    }

    private static bool IsInFreeQueue(JobHandle job)
    {
        Hashtable data = job.Data as Hashtable;
        return data != null && data["queue"] != null && data["queue"].ToString() == FREE_QUEUE;
    }

    /// <summary>
    /// The seconds left that a job may be finished for nothing.
    /// </summary>
    public int GetFreeSpeedUpTime()
    {
        int calcId = ConfigManager.inst.DB_GameConfig.GetData("default_free_speedup_time_value").ValueInt;
        return (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(calcId, "calc_speedup_time");
    }

    /// <summary>
    /// The buildings being built, upgraded or taken down.
    /// </summary>
    public int GetBuildingsInFlux()
    {
        int count = 0;
        for (int i = 0; i < _buildings.Count; i++)
        {
            if (GetRunningJob(_buildings[i].mBuildingJobID) != null)
                count++;
        }
        return count;
    }

    public int GetBuildingsInNormalFlux()
    {
        int count = 0;
        for (int i = 0; i < _buildings.Count; i++)
        {
            JobHandle job = GetRunningJob(_buildings[i].mBuildingJobID);
            if (job != null && IsInFreeQueue(job))
                count++;
        }
        return count;
    }

    public int GetBuildingsInAdditionlFlux()
    {
        int count = 0;
        for (int i = 0; i < _buildings.Count; i++)
        {
            JobHandle job = GetRunningJob(_buildings[i].mBuildingJobID);
            if (job != null && !IsInFreeQueue(job))
                count++;
        }
        return count;
    }

    public BuildingItem FindFluxBuilding()
    {
        for (int i = 0; i < _buildings.Count; i++)
        {
            if (GetRunningJob(_buildings[i].mBuildingJobID) != null)
                return _buildings[i];
        }
        return null;
    }

    /// <summary>
    /// The building whose job holds the free queue, else any building in flux.
    /// </summary>
    public BuildingItem FindFreeBuildQueueFluxBuilding()
    {
        BuildingItem any = null;
        for (int i = 0; i < _buildings.Count; i++)
        {
            JobHandle job = GetRunningJob(_buildings[i].mBuildingJobID);
            if (job == null)
                continue;
            if (IsInFreeQueue(job))
                return _buildings[i];
            if (any == null)
                any = _buildings[i];
        }
        return any;
    }

    /// <summary>
    /// The building in flux whose job ends first.
    /// </summary>
    public BuildingItem FindShortestFluxBuilding()
    {
        BuildingItem shortest = null;
        int shortestLeft = int.MaxValue;
        for (int i = 0; i < _buildings.Count; i++)
        {
            JobHandle job = GetRunningJob(_buildings[i].mBuildingJobID);
            if (job != null && job.LeftTime() < shortestLeft)
            {
                shortestLeft = job.LeftTime();
                shortest = _buildings[i];
            }
        }
        return shortest;
    }

    /// <summary>
    /// The building of the type with a job running inside it (training, healing), or null.
    /// </summary>
    public BuildingItem GetBuildingWithActionTimer(string type)
    {
        for (int i = 0; i < _buildings.Count; i++)
        {
            if (_buildings[i].mType == type && GetRunningJob(_buildings[i].mTrainingJobID) != null)
                return _buildings[i];
        }
        return null;
    }

    #endregion

    #region requests

    /// <summary>
    /// A timed build goes into the free queue while it is empty, else into the bought one.
    /// </summary>
    private static string ChooseQueue(bool instant)
    {
        if (instant)
            return string.Empty;
        return BuildQueueManager.Instance.IsNormalQueueFull() ? EXTRA_QUEUE : FREE_QUEUE;
    }

    /// <summary>
    /// Builds a new building of the type on the plot. gold pays for what the city lacks, or
    /// for the whole build when instant.
    /// </summary>
    public void CreateBuilding(string type, int slotId, int level, bool instant, double speedTime, int gold)
    {
        Hashtable postData = new Hashtable();
        postData["city_id"] = GetCityID();
        postData["type_id"] = type;
        postData["slot_id"] = slotId;
        postData["level"] = level;
        postData["instant"] = instant;
        postData["gold"] = gold;
        postData["queue"] = ChooseQueue(instant);
        MessageHub.inst.GetPortByAction(PortType.CITY_ADD_OBJECT).SendRequest(postData, null, true);
    }

    public void UpgradeBuilding(long buildingId, bool instant, double speedTime, int gold)
    {
        Hashtable postData = new Hashtable();
        postData["city_id"] = GetCityID();
        postData["building_id"] = buildingId;
        postData["instant"] = instant;
        postData["gold"] = gold;
        postData["queue"] = ChooseQueue(instant);
        MessageHub.inst.GetPortByAction(PortType.CITY_UPGRADE_OBJECT).SendRequest(postData, null, true);
    }

    /// <summary>
    /// Stops the building's construction or upgrade; callback runs once the server agrees.
    /// </summary>
    public void CancelBuild(long buildingId, Action callback)
    {
        SendBuildingRequest(PortType.CITY_CANCEL_BUILD, buildingId, null, callback);
    }

    /// <summary>
    /// Stops the building's deconstruction; callback runs once the server agrees.
    /// </summary>
    public void CancelDeconstruct(long buildingId, Action callback)
    {
        SendBuildingRequest(PortType.CITY_CANCEL_BUILD, buildingId, null, callback);
    }

    /// <summary>
    /// Takes the building down in the seconds given, or at once (for gold) when they are 0.
    /// </summary>
    public void DeconstructBuilding(long buildingId, int seconds, Action callback)
    {
        Hashtable extra = new Hashtable();
        extra["instant"] = seconds <= 0;
        extra["queue"] = ChooseQueue(seconds <= 0);
        SendBuildingRequest(PortType.CITY_DECONSTRUCT_OBJECT, buildingId, extra, callback);
    }

    private void SendBuildingRequest(string action, long buildingId, Hashtable extra, Action callback)
    {
        Hashtable postData = new Hashtable();
        postData["city_id"] = GetCityID();
        postData["building_id"] = buildingId;
        if (extra != null)
        {
            foreach (DictionaryEntry entry in extra)
                postData[entry.Key] = entry.Value;
        }
        MessageHub.inst.GetPortByAction(action).SendRequest(postData, (ret, data) =>
        {
            if (ret && callback != null)
                callback();
        }, true);
    }

    #endregion
}
