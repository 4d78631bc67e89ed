using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The city view: loads the city's background and map, stands a building on its plot for each
/// building of the player's city (CityManager) and keeps it in step with the server's rows,
/// shows the timer bars of the jobs running in the buildings, opens the touch circle of the
/// tapped building and the construction list of a tapped plot, sends the resources collected
/// from the buildings, and moves the city camera onto what a dialog is about. One object,
/// made from Prefab/City/CitadelSystem on first use.
/// </summary>
public class CitadelSystem : MonoBehaviour
{
    private const string PREFAB_PATH = "Prefab/City/CitadelSystem";
    private const string CITY_MAP_PATH = "Prefab/City/CityMapPrefabs";
    private const string TIMERBAR_PATH = "Prefab/City/CityTimerbar";
    private const string WALL_DEFENSE_DIALOG = "Wall/WallDefense";
    private const string CONSTRUCTION_SELECT_DIALOG = "Construction/ConstructionSelectDlg";

    public CityTroopsAnimManager cityTroopAnimManager;
    public ParadeGroundManager paradeGroundManager;
    public GameObject idleEffectGOB;
    public GameObject foodCollectionGOB;
    public GameObject woodCollectionGOB;
    public GameObject oreCollectionGOB;
    public GameObject silverCollectionGOB;

    /// <summary>
    /// The pointing hand of the tutorial, while one shows over the touch circle.
    /// </summary>
    [HideInInspector]
    public GameObject TwinklerInst;

    private static CitadelSystem _inst;

    private CityMapPrefabs _cmp;
    private GameObject _background;
    private GameObject _timerbarPrefab;
    private GameObject _preview;
    private int _previewSlot;
    private bool _preloadFinished;
    private bool _initialized;
    private bool _zooming;
    private Vector3 _cameraPositionBeforeFocus;
    private float _cameraZoomBeforeFocus;
    private bool _cameraFocused;
    private int _lordLevelShown;
    private int _dragonLevelShown;

    private readonly List<GameObject> _gobBuildings = new List<GameObject>();
    private readonly List<long> _collectionList = new List<long>();
    private readonly Dictionary<long, CityTimerbar> _timerbars = new Dictionary<long, CityTimerbar>();
    private readonly Dictionary<long, int> _levels = new Dictionary<long, int>();

    public static CitadelSystem inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = FindObjectOfType<CitadelSystem>();
                if (_inst == null)
                {
                    GameObject go = Instantiate(AssetManager.Instance.HandyLoad(PREFAB_PATH)) as GameObject;
                    go.name = "CitadelSystem";
                    _inst = go.GetComponent<CitadelSystem>();
                }
                DontDestroyOnLoad(_inst.gameObject);
            }
            return _inst;
        }
    }

    #region state

    public bool Initialized
    {
        get { return _initialized; }
    }

    public bool IsPreloadFinished
    {
        get { return _preloadFinished; }
    }

    /// <summary>
    /// True while the camera is still moving onto a building it was sent to.
    /// </summary>
    public bool IsInZoomState
    {
        get
        {
            CityCamera cityCamera = UIManager.inst.cityCamera;
            return _zooming && cityCamera != null && cityCamera.InTransition;
        }
    }

    /// <summary>
    /// The city map: its plots, rural blocks and buildings.
    /// </summary>
    public CityMapPrefabs CMP
    {
        get { return _cmp; }
    }

    public GameObject MapRoot
    {
        get { return _cmp != null ? _cmp.MapRoot : null; }
    }

    public GameObject BuildingRoot
    {
        get { return _cmp != null ? _cmp.BuildingRoot : null; }
    }

    public PublicHUD mPublicHUD
    {
        get { return UIManager.inst.publicHUD; }
    }

    /// <summary>
    /// The objects of the city's buildings.
    /// </summary>
    public List<GameObject> GobBuildings
    {
        get { return _gobBuildings; }
    }

    /// <summary>
    /// The buildings whose resources were collected and not yet sent to the server.
    /// </summary>
    public List<long> CollectionList
    {
        get { return _collectionList; }
    }

    public BuildingController MStronghold
    {
        get { return GetBuildingByType("stronghold"); }
    }

    public BuildingController WatchTower
    {
        get { return GetBuildingByType("watchtower"); }
    }

    #endregion

    #region life

    /// <summary>
    /// Shows the system again (leaving the city hid it), loads the city's background and map and stands up
    /// the buildings in it; once done, callback.
    /// </summary>
    public IEnumerator PreloadCity(Action callback)
    {
        gameObject.SetActive(true);
        if (_background == null)
        {
            _background = Instantiate(AssetManager.Instance.HandyLoad(GameEngine.bgPath)) as GameObject;
            _background.transform.parent = transform;
        }
        yield return null;
        if (_cmp == null)
        {
            GameObject map = Instantiate(AssetManager.Instance.HandyLoad(CITY_MAP_PATH)) as GameObject;
            map.transform.parent = transform;
            _cmp = map.GetComponent<CityMapPrefabs>();
            _timerbarPrefab = AssetManager.Instance.HandyLoad(TIMERBAR_PATH) as GameObject;
        }
        yield return null;
        BuildCity();
        _preloadFinished = true;
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Points the city camera at the city: its start position and the map's bounds.
    /// </summary>
    public void InitCamera()
    {
        CityCamera cityCamera = UIManager.inst.cityCamera;
        if (cityCamera != null)
            cityCamera.gameObject.SetActive(true);
        CityBG bg = _background != null ? _background.GetComponent<CityBG>() : null;
        if (bg != null)
            bg.Init();
        if (_cmp != null && _cmp.boundary != null)
            _cmp.Init();
    }

    /// <summary>
    /// Shows the city and the HUD's city part; callback once shown.
    /// </summary>
    public IEnumerator Show(Action callback)
    {
        gameObject.SetActive(true);
        CityCamera cityCamera = UIManager.inst.cityCamera;
        if (cityCamera != null)
            cityCamera.gameObject.SetActive(true);
        if (mPublicHUD != null)
            mPublicHUD.SwitchToPart(GAME_LOCATION.CITY);
        yield return null;
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Brings the buildings up to date and starts following the city's changes; then the city
    /// is ready (GameEngine.GameModeReady).
    /// </summary>
    public void Init()
    {
        if (_initialized)
            return;
        BuildCity();
        // The locked rural blocks hide their plots until unlocked.
        if (_cmp != null)
            foreach (RuralBlock block in _cmp.GetComponentsInChildren<RuralBlock>(true))
                block.Init();
        CityManager.inst.onBuildingChanged += OnBuildingChanged;
        JobManager.Instance.OnJobCreated += OnJobChanged;
        JobManager.Instance.OnJobRemove += OnJobChanged;
        Oscillator.Instance.secondEvent += OnSecond;
        CityPlotController.onPlotClicked += OnPlotClicked;
        GameEngine.Instance.events.onCityHUDResourceClicked += OnResourceClicked;
        if (_cmp != null)
            _cmp.onCityMapClicked += OnMapClicked;
        DB.DBManager.inst.DB_hero.onDataUpdated += OnHeroDataUpdated;
        DB.DBManager.inst.DB_Dragon.onDataChanged += OnDragonDataChanged;
        DB.DBManager.inst.DB_Research.onDataChanged += OnResearchChanged;
        _lordLevelShown = GetLordLevel();
        _dragonLevelShown = GetDragonLevel();
        _initialized = true;

        // The city is up: the loading screen goes and the managers waiting for the mode start.
        SplashScreen splash = UIManager.inst.splashScreen;
        if (splash != null && splash.gameObject.activeSelf)
            splash.Hide();
        GameEngine.Instance.GameModeReady();
    }

    public void Hide()
    {
        OnCityMapClicked();
        MoveCameraBackToNormal();
        StopFollowing();
        CityCamera cityCamera = UIManager.inst.cityCamera;
        if (cityCamera != null)
            cityCamera.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes the city down. With keepSystem the system stays to load the city again later; else
    /// (the game restarts) it goes too.
    /// </summary>
    public void Dispose(bool keepSystem = false)
    {
        StopFollowing();
        DeleteBuildingPreview();
        if (CityTouchCircle.IsAvailable)
            CityTouchCircle.Instance.Dispose();
        ClearBuildings();
        CityPlotController.Clear();
        if (_cmp != null)
        {
            _cmp.Dispose();
            Destroy(_cmp.gameObject);
            _cmp = null;
        }
        if (_background != null)
        {
            Destroy(_background);
            _background = null;
        }
        _collectionList.Clear();
        _preloadFinished = false;
        if (!keepSystem)
        {
            if (_inst == this)
                _inst = null;
            Destroy(gameObject);
        }
    }

    private void StopFollowing()
    {
        if (!_initialized)
            return;
        _initialized = false;
        CityManager.inst.onBuildingChanged -= OnBuildingChanged;
        if (JobManager.Instance != null)
        {
            JobManager.Instance.OnJobCreated -= OnJobChanged;
            JobManager.Instance.OnJobRemove -= OnJobChanged;
        }
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecond;
        CityPlotController.onPlotClicked -= OnPlotClicked;
        if (GameEngine.Instance != null)
            GameEngine.Instance.events.onCityHUDResourceClicked -= OnResourceClicked;
        if (_cmp != null)
            _cmp.onCityMapClicked -= OnMapClicked;
        if (DB.DBManager.inst != null)
        {
            DB.DBManager.inst.DB_hero.onDataUpdated -= OnHeroDataUpdated;
            DB.DBManager.inst.DB_Dragon.onDataChanged -= OnDragonDataChanged;
            DB.DBManager.inst.DB_Research.onDataChanged -= OnResearchChanged;
        }
    }

    /// <summary>
    /// Leaves the city for the kingdom map.
    /// </summary>
    public void OnLoadWorldMap()
    {
        GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
    }

    #endregion

    #region buildings

    /// <summary>
    /// The prefab of a building type, from the city map.
    /// </summary>
    private GameObject GetBuildingPrefab(string type)
    {
        if (_cmp == null)
            return null;
        switch (type)
        {
            case "house": return _cmp.mHouseBuilding;
            case "farm": return _cmp.mFarmBuilding;
            case "lumber_mill": return _cmp.mLumberMillBuilding;
            case "mine": return _cmp.mMineBuilding;
            case "stronghold": return _cmp.mStrongholdBuilding;
            case "walls": return _cmp.mWallBuilding;
            case "parade_ground": return _cmp.mParadeGround;
            case "barracks": return _cmp.mBarracksBuilding;
            case "range": return _cmp.mRangeBuilding;
            case "stables": return _cmp.mStablesBuilding;
            case "sanctum": return _cmp.mSanctumBuilding;
            case "workshop": return _cmp.mWorkshopBuilding;
            case "forge": return _cmp.mForgeBuilding;
            case "marketplace": return _cmp.mMarketplaceBuilding;
            case "storehouse": return _cmp.mStorehouseBuilding;
            case "university": return _cmp.mUniversityBuilding;
            case "hospital": return _cmp.mHospitalBuilding;
            case "embassy": return _cmp.mEmbassyBuilding;
            case "war_rally": return _cmp.mWarRallyBuilding;
            case "watchtower": return _cmp.mWatchTowerBuilding;
            case "dragon_lair": return _cmp.mDragonLairBuilding;
            case "fortress": return _cmp.mFortressBuilding;
            case "military_tent": return _cmp.mMilitaryTentBuildng;
            case "wish_well": return _cmp.mWishWellBuilding;
            case "dragon_knight": return _cmp.mDragonKnight;
        }
        return null;
    }

    /// <summary>
    /// The controller a building of the type runs under, for a prefab that carries none.
    /// </summary>
    private static Type GetControllerType(string type)
    {
        switch (type)
        {
            case "farm":
            case "lumber_mill":
            case "mine":
            case "house":
                return typeof(BuildingControllerResource);
            case "university":
                return typeof(BuildingControllerResearch);
            case "walls":
                return typeof(BuildingControllerWall);
            case "forge":
                return typeof(BuildingControllerForge);
            case "wish_well":
                return typeof(BuildingControllerWishWell);
            case "parade_ground":
                return typeof(BuildingControllerParadeGround);
            case "dragon_knight":
                return typeof(BuildingControllerDragonKnight);
        }
        return typeof(BuildingControllerNew);
    }

    private List<BuildingController> AllControllers()
    {
        List<BuildingController> list = new List<BuildingController>();
        if (_cmp != null)
            list.AddRange(_cmp.GetComponentsInChildren<BuildingController>(true));
        return list;
    }

    /// <summary>
    /// Stands up a building for every building of the city that has none yet, and binds the
    /// buildings the map itself holds to theirs by type.
    /// </summary>
    private void BuildCity()
    {
        if (_cmp == null)
            return;
        List<BuildingController> controllers = AllControllers();
        List<CityManager.BuildingItem> items = CityManager.inst.Buildings;
        for (int i = 0; i < items.Count; i++)
        {
            CityManager.BuildingItem item = items[i];
            BuildingController bc = controllers.Find(x => x.mBuildingItem != null && x.mBuildingItem.mID == item.mID);
            if (bc == null)
                bc = controllers.Find(x => x.mBuildingItem == null && x.gameObject.name.Replace("(Clone)", string.Empty) == item.mType);
            if (bc == null)
                bc = CreateBuilding(item);
            if (bc != null)
                BindBuilding(bc, item, false);
        }
        // The map's own buildings that no state row places (the tavern, the events building, the vault...)
        // are joined as the state's are, under a building item of their name.
        if (MapRoot != null)
            foreach (BuildingController own in MapRoot.GetComponentsInChildren<BuildingController>(true))
                if (own.mBuildingItem == null)
                {
                    own.mBuildingItem = new CityManager.BuildingItem { mType = own.name };
                    JoinBuilding(own);
                }
    }

    private BuildingController CreateBuilding(CityManager.BuildingItem item)
    {
        GameObject prefab = GetBuildingPrefab(item.mType);
        if (prefab == null)
            return null;
        GameObject go = Instantiate(prefab) as GameObject;
        go.name = item.mType;
        go.transform.parent = BuildingRoot != null ? BuildingRoot.transform : _cmp.transform;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        BuildingController bc = go.GetComponent<BuildingController>();
        if (bc == null)
            bc = go.AddComponent(GetControllerType(item.mType)) as BuildingController;
        if (go.GetComponent<BoxCollider>() == null)
            go.AddComponent<BoxCollider>();
        return bc;
    }

    /// <summary>
    /// The controllers that answer a tap themselves; the others open the touch circle.
    /// </summary>
    private static readonly HashSet<Type> SelfSelectingControllers = new HashSet<Type>
    {
        typeof(BuildingControllerReception), typeof(BuildingControllerParadeGround), typeof(BuildingControllerActivity),
        typeof(BuildingControllerDock), typeof(BuildingControllerVault), typeof(BuildingControllerDailyReward),
        typeof(BuildingControllerBlackMarket), typeof(BuildingControllerDragonKnight), typeof(BuildingControllerDragonKnightCave),
    };

    /// <summary>
    /// Gives the controller its building and brings its look, place and timers up to date; a
    /// level that changed plays the upgrade's end.
    /// </summary>
    private void BindBuilding(BuildingController bc, CityManager.BuildingItem item, bool changed)
    {
        bc.mBuildingItem = item;
        bc.mBuildingID = item.mID;
        JoinBuilding(bc);
        if (item.mSlotid != 0 && bc.SlotID != item.mSlotid)
            bc.SetMapLocation(item.mSlotid);
        int oldLevel;
        bool known = _levels.TryGetValue(item.mID, out oldLevel);
        _levels[item.mID] = item.mLevel;
        if (changed && known && item.mLevel != oldLevel)
            bc.UpgradeFinished(item.mLevel > oldLevel);
        else
            bc.RefreshStats();
        bc.OnChanged();
        RefreshTimerbars(bc);
    }

    /// <summary>
    /// Makes the building one of the city's: tapped, it selects itself or opens the touch circle.
    /// </summary>
    private void JoinBuilding(BuildingController bc)
    {
        if (_gobBuildings.Contains(bc.gameObject))
            return;
        _gobBuildings.Add(bc.gameObject);
        if (!SelfSelectingControllers.Contains(bc.GetType()))
            bc.onBuildingSelected += OpenTouchCircle;
        BuildingControllerNew bcn = bc as BuildingControllerNew;
        if (bcn != null)
            bcn.InitBuilding();
    }

    private void RemoveBuilding(BuildingController bc)
    {
        RemoveTimerbars(bc);
        if (BuildingController.mSelectedBuildingController == bc)
            BuildingController.UnselectBuilding();
        CityPlotController.SetVisible(bc.SlotID, true);
        _gobBuildings.Remove(bc.gameObject);
        BuildingControllerNew bcn = bc as BuildingControllerNew;
        if (bcn != null)
            bcn.Dispose();
        bc.onBuildingSelected -= OpenTouchCircle;
        _levels.Remove(bc.mBuildingID);
        // Off before it leaves the city: out from under a hidden city it would wake up (its clock's
        // ticks taken again) for the rest of the frame.
        bc.gameObject.SetActive(false);
        bc.transform.parent = null;
        Destroy(bc.gameObject);
    }

    private void ClearBuildings()
    {
        List<BuildingController> controllers = AllControllers();
        for (int i = 0; i < controllers.Count; i++)
        {
            if (controllers[i].mBuildingItem != null && _gobBuildings.Contains(controllers[i].gameObject))
                RemoveBuilding(controllers[i]);
        }
        _gobBuildings.Clear();
        _timerbars.Clear();
        _levels.Clear();
    }

    private void OnBuildingChanged(CityManager.BuildingItem item, bool removed)
    {
        if (_cmp == null)
            return;
        BuildingController bc = GetBuildControllerFromBuildingItem(item);
        if (removed)
        {
            if (bc != null)
                RemoveBuilding(bc);
            return;
        }
        if (bc == null)
        {
            bc = CreateBuilding(item);
            if (bc == null)
                return;
        }
        BindBuilding(bc, item, true);
    }

    public BuildingController GetBuildControllerFromBuildingItem(CityManager.BuildingItem item)
    {
        if (item == null)
            return null;
        return GetBuildControllerFromBuildingID(item.mID);
    }

    public BuildingController GetBuildControllerFromBuildingID(long buildingId)
    {
        List<BuildingController> controllers = AllControllers();
        return controllers.Find(x => x.mBuildingItem != null && x.mBuildingItem.mID == buildingId);
    }

    /// <summary>
    /// The building of the row's type at the row's level, else the highest of its type.
    /// </summary>
    public BuildingController GetBuildControllerFromBuildingInfo(BuildingInfo info)
    {
        if (info == null)
            return null;
        List<BuildingController> controllers = GetBuildingsByType(info.Type);
        BuildingController found = controllers.Find(x => x.mBuildingItem.mLevel == info.Building_Lvl);
        return found != null ? found : GetBuildingByType(info.Type);
    }

    public List<BuildingController> GetBuildingsByType(string type)
    {
        return AllControllers().FindAll(x => x.mBuildingItem != null && x.mBuildingItem.mType == type);
    }

    /// <summary>
    /// The building of the type at the highest level, or null.
    /// </summary>
    public BuildingController GetBuildingByType(string type)
    {
        BuildingController found = null;
        List<BuildingController> controllers = GetBuildingsByType(type);
        for (int i = 0; i < controllers.Count; i++)
        {
            if (found == null || controllers[i].mBuildingItem.mLevel > found.mBuildingItem.mLevel)
                found = controllers[i];
        }
        return found;
    }

    public BuildingController GetForge()
    {
        return GetBuildingByType("forge");
    }

    public BuildingController GetUniversity()
    {
        return GetBuildingByType("university");
    }

    /// <summary>
    /// The type of the building that trains the unit: its first requirement.
    /// </summary>
    public string GetBuildingTypebyUnitID(string unitId)
    {
        Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(unitId);
        if (unit == null || string.IsNullOrEmpty(unit.Requirement_ID_1))
            return null;
        BuildingInfo building = ConfigManager.inst.DB_Building.GetData(int.Parse(unit.Requirement_ID_1));
        return building != null ? building.Type : null;
    }

    public BuildingController GetTrainBuildingbyUnitID(string unitId)
    {
        string type = GetBuildingTypebyUnitID(unitId);
        return type != null ? GetBuildingByType(type) : null;
    }

    public bool CheckSlotHasBuilding(int slotId)
    {
        List<CityManager.BuildingItem> items = CityManager.inst.Buildings;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].mSlotid == slotId)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Shows what a building of the type would look like on the plot.
    /// </summary>
    public void CreateBuildingPreview(string type, int slotId)
    {
        DeleteBuildingPreview();
        GameObject prefab = GetBuildingPrefab(type);
        if (prefab == null)
            return;
        _preview = Instantiate(prefab) as GameObject;
        _preview.name = type;
        _preview.transform.parent = BuildingRoot != null ? BuildingRoot.transform : _cmp.transform;
        _preview.transform.localScale = Vector3.one;
        Vector3 pos = CityPlotController.GetPlotPos(slotId);
        if (pos != Vector3.zero)
            _preview.transform.position = pos;
        _preview.SetActive(true);
        BuildingControllerNew bcn = _preview.GetComponent<BuildingControllerNew>();
        if (bcn != null)
            bcn.SetLevel(1, false);
        CityPlotController.SetVisible(slotId, false);
        _previewSlot = slotId;
    }

    public void DeleteBuildingPreview()
    {
        if (_preview == null)
            return;
        if (!CheckSlotHasBuilding(_previewSlot))
            CityPlotController.SetVisible(_previewSlot, true);
        _preview.transform.parent = null;
        Destroy(_preview);
        _preview = null;
    }

    #endregion

    #region timer bars

    private static bool IsRunning(JobHandle job)
    {
        return job != null && !job.IsFinished();
    }

    /// <summary>
    /// The timer of each running job of the building: its own construction, upgrade or
    /// deconstruction, and what runs inside it (training, traps, healing, forging, research).
    /// </summary>
    private void RefreshTimerbars(BuildingController bc)
    {
        CityManager.BuildingItem item = bc.mBuildingItem;
        if (item == null)
            return;
        Dictionary<long, TimerType> jobs = new Dictionary<long, TimerType>();
        JobHandle job = item.mBuildingJobID != 0 ? JobManager.Instance.GetJob(item.mBuildingJobID) : null;
        if (IsRunning(job))
        {
            TimerType type = job.GetJobEvent() == JobEvent.JOB_BUILDING_DECONSTRUCTION ? TimerType.TIMER_DESTRUCT
                : item.mLevel == 0 ? TimerType.TIMER_CONSTRUCT : TimerType.TIMER_UPGRADE;
            jobs[item.mBuildingJobID] = type;
        }
        job = item.mTrainingJobID != 0 ? JobManager.Instance.GetJob(item.mTrainingJobID) : null;
        if (IsRunning(job))
        {
            switch (job.GetJobEvent())
            {
                case JobEvent.JOB_HEALING_TROOPS:
                    jobs[item.mTrainingJobID] = TimerType.TIMER_HEAL;
                    break;
                case JobEvent.JOB_FORGE:
                    jobs[item.mTrainingJobID] = TimerType.TIMER_FORGE;
                    break;
                case JobEvent.JOB_DK_FORGE:
                    jobs[item.mTrainingJobID] = TimerType.TIMER_DK_FORGE;
                    break;
                case JobEvent.JOB_TRAIN_TROOP:
                    jobs[item.mTrainingJobID] = item.mType == "fortress" ? TimerType.TIMER_TRAP_BUILD : TimerType.TIMER_TRAIN;
                    break;
            }
        }
        if (item.mType == "university" && ResearchManager.inst.CurrentResearch != null)
        {
            long researchJob = ResearchManager.inst.GetJobId(ResearchManager.inst.CurrentResearch);
            if (IsRunning(JobManager.Instance.GetJob(researchJob)))
                jobs[researchJob] = TimerType.TIMER_RESEARCH;
        }

        CityTimerbar[] bars = bc.GetComponentsInChildren<CityTimerbar>(true);
        for (int i = 0; i < bars.Length; i++)
        {
            long jobId = FindTimerbarJob(bars[i]);
            if (jobId != 0 && jobs.ContainsKey(jobId))
                jobs.Remove(jobId);
            else
                CloseTimerbar(jobId, bars[i]);
        }
        BuildingInfo info = ConfigManager.inst.DB_Building.GetData(item.mType, item.mLevel == 0 ? 1 : item.mLevel);
        string name = info != null ? info.Building_LOC_ID : item.mType;
        foreach (KeyValuePair<long, TimerType> pair in jobs)
            OpenTimerbar(bc, pair.Key, pair.Value, name);
    }

    private long FindTimerbarJob(CityTimerbar bar)
    {
        foreach (KeyValuePair<long, CityTimerbar> pair in _timerbars)
        {
            if (pair.Value == bar)
                return pair.Key;
        }
        return 0;
    }

    private void OpenTimerbar(BuildingController bc, long jobId, TimerType type, string targetName)
    {
        if (_timerbarPrefab == null)
            return;
        GameObject go = PrefabManagerEx.Instance.Spawn(_timerbarPrefab, bc.transform);
        CityTimerbar bar = go.GetComponent<CityTimerbar>();
        if (bar == null)
            return;
        bar.SetDetails(jobId, Utils.XLAT(targetName), type);
        bar.Open(bc.transform);
        _timerbars[jobId] = bar;
    }

    private void CloseTimerbar(long jobId, CityTimerbar bar)
    {
        if (jobId != 0)
            _timerbars.Remove(jobId);
        if (bar == null)
            return;
        bar.Close();
        PrefabManagerEx.Instance.Destroy(bar.gameObject);
    }

    private void RemoveTimerbars(BuildingController bc)
    {
        CityTimerbar[] bars = bc.GetComponentsInChildren<CityTimerbar>(true);
        for (int i = 0; i < bars.Length; i++)
            CloseTimerbar(FindTimerbarJob(bars[i]), bars[i]);
    }

    /// <summary>
    /// A job came or went: the building it belongs to (by its "building_id", else by the
    /// building's job ids) shows its timers anew.
    /// </summary>
    private void OnJobChanged(long jobId)
    {
        CityTimerbar bar;
        if (_timerbars.TryGetValue(jobId, out bar) && bar != null)
        {
            BuildingController owner = bar.GetComponentInParent<BuildingController>();
            if (owner != null)
                RefreshTimerbars(owner);
            else
                CloseTimerbar(jobId, bar);
            return;
        }
        JobHandle job = JobManager.Instance.GetJob(jobId);
        Hashtable data = job != null ? job.Data as Hashtable : null;
        long buildingId;
        if (data != null && data["building_id"] != null && long.TryParse(data["building_id"].ToString(), out buildingId))
        {
            BuildingController bc = GetBuildControllerFromBuildingID(buildingId);
            if (bc != null)
                RefreshTimerbars(bc);
            return;
        }
        List<CityManager.BuildingItem> items = CityManager.inst.Buildings;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].mBuildingJobID == jobId || items[i].mTrainingJobID == jobId
                || (items[i].mType == "university" && job != null && job.GetJobEvent() == JobEvent.JOB_RESEARCH))
            {
                BuildingController bc = GetBuildControllerFromBuildingItem(items[i]);
                if (bc != null)
                    RefreshTimerbars(bc);
            }
        }
    }

    /// <summary>
    /// A research started: its job came before its row (a reply's jobs are read first), so the
    /// university shows the research's timer once the row makes it the current one.
    /// </summary>
    private void OnResearchChanged(long researchId)
    {
        ResearchData data = DB.DBManager.inst.DB_Research.Get(researchId);
        if (data != null && data.jobId > 0)
            OnJobChanged(data.jobId);
    }

    /// <summary>
    /// Each second: the timer bars count down, and the collected resources go to the server.
    /// </summary>
    private void OnSecond(int serverTime)
    {
        List<long> ended = new List<long>();
        foreach (KeyValuePair<long, CityTimerbar> pair in _timerbars)
        {
            if (pair.Value == null)
                ended.Add(pair.Key);
            else
                pair.Value.OnUpdate(serverTime);
        }
        for (int i = 0; i < ended.Count; i++)
            _timerbars.Remove(ended[i]);
        SendCollections();
    }

    private void SendCollections()
    {
        if (_collectionList.Count == 0)
            return;
        Hashtable postData = new Hashtable();
        postData["city_id"] = CityManager.inst.GetCityID();
        postData["building_ids"] = new ArrayList(_collectionList);
        _collectionList.Clear();
        MessageHub.inst.GetPortByAction(PortType.CITY_COLLECTION_OBJECT).SendRequest(postData, null, false);
    }

    #endregion

    #region taps

    /// <summary>
    /// The config row of the selected building, or null.
    /// </summary>
    public BuildingInfo GetCurSelectedBuildingInfo()
    {
        CityManager.BuildingItem item = BuildingController.mSelectedBuildingItem;
        if (item == null)
            return null;
        return ConfigManager.inst.DB_Building.GetData(item.mType, item.mLevel == 0 ? 1 : item.mLevel);
    }

    /// <summary>
    /// Opens the touch circle over the selected building with the buttons it offers.
    /// </summary>
    public void OpenTouchCircle()
    {
        BuildingController bc = BuildingController.mSelectedBuildingController;
        if (bc == null || bc.mBuildingItem == null)
            return;
        CityTouchCircle circle = CityTouchCircle.Instance;
        circle.Close();
        List<CityCircleBtnPara> buttons = new List<CityCircleBtnPara>();
        bc.AddActionButton(ref buttons);
        bc.AddAdditionActionButton(ref buttons);
        circle.TypeList = buttons;
        circle.Open(bc.transform);
    }

    /// <summary>
    /// A tap on the map itself: the selection and the touch circle go.
    /// </summary>
    public void OnCityMapClicked()
    {
        if (BuildingController.mSelectedBuildingController != null || BuildingController.mSelectedBuildingItem != null)
            BuildingController.UnselectBuilding();
        if (CityTouchCircle.IsAvailable && CityTouchCircle.Instance.gameObject.activeSelf)
            CityTouchCircle.Instance.Close();
    }

    private void OnMapClicked()
    {
        OnCityMapClicked();
    }

    /// <summary>
    /// A tap on an empty plot opens the list of what can be built there.
    /// </summary>
    private void OnPlotClicked(int zone, GameObject plot, string buildingType)
    {
        OnCityMapClicked();
        UIManager.inst.OpenDlg(CONSTRUCTION_SELECT_DIALOG, new ConstructionSelectDlg.Parameter { zone = zone, targetPlot = plot, buildingType = buildingType }, true, true, true);
    }

    /// <summary>
    /// More of a resource asked for (the HUD's resource, a build's lacking one): the items that give
    /// it, to use or buy, on its tab (the tabs go as the resource types: food, wood, ore, silver);
    /// more gold, the store.
    /// </summary>
    private void OnResourceClicked(CityManager.ResourceTypes type)
    {
        if (type == CityManager.ResourceTypes.GOLD)
            Utils.ShowIAPStore();
        else
            UIManager.inst.OpenDlg("UserOrBuyResourceItemsDlg", new UserOrBuyResourceItemsDlg.Parameter { selectedIndex = (int)type }, true, true, true);
    }

    public void OnWallDefensePressed()
    {
        UIManager.inst.OpenDlg(WALL_DEFENSE_DIALOG, null, true, true, true);
    }

    public void OpenSignInPopUp()
    {
        UIManager.inst.OpenPopup("Sign/SignPopup", null);
    }

    /// <summary>
    /// Starts the tutorial where the player has not finished it.
    /// </summary>
    public void CheckTutorial()
    {
        TutorialManager tutorial = TutorialManager.Instance;
        if (!tutorial.CheckTutorialIsFinish() && tutorial.DataQueue != null && tutorial.DataQueue.Count > 0)
            tutorial.Startup();
    }

    private int GetLordLevel()
    {
        DB.HeroData hero = PlayerData.inst.heroData;
        return hero != null ? hero.level : 0;
    }

    private int GetDragonLevel()
    {
        DB.DragonData dragon = PlayerData.inst.dragonData;
        return dragon != null ? dragon.Level : 0;
    }

    private void OnHeroDataUpdated(long uid)
    {
        if (uid == PlayerData.inst.uid && GetLordLevel() > _lordLevelShown)
            OpenLordLevelUpPopUp();
    }

    private void OnDragonDataChanged(long uid)
    {
        if (uid == PlayerData.inst.uid && GetDragonLevel() > _dragonLevelShown)
            OpenDragonLevelUpPopUp();
    }

    /// <summary>
    /// Shows the next lord level the player reached and was not yet shown; each popup opens
    /// the next when it closes.
    /// </summary>
    public void OpenLordLevelUpPopUp()
    {
        if (GetLordLevel() <= _lordLevelShown)
            return;
        _lordLevelShown++;
        UIManager.inst.OpenPopup("LordLevelUp", new LordLevelUp.Parameter { level = _lordLevelShown });
    }

    public void OpenDragonLevelUpPopUp()
    {
        if (GetDragonLevel() <= _dragonLevelShown)
            return;
        _dragonLevelShown++;
        UIManager.inst.OpenPopup("Dragon/DragonLevelUpPopup", new DragonLevelUpPopup.Parameter { level = _dragonLevelShown });
    }

    #endregion

    #region camera

    /// <summary>
    /// Moves the city camera so that the target stands where the dialog's widget is, and zooms
    /// it to zoom (the camera keeps its zoom for 0). MoveCameraBackToNormal undoes it.
    /// </summary>
    public void FocusConstructionBuilding(GameObject target, UIWidget alignTo, float zoom = 0f)
    {
        CityCamera cityCamera = UIManager.inst.cityCamera;
        if (cityCamera == null || target == null)
            return;
        if (!_cameraFocused)
        {
            _cameraPositionBeforeFocus = cityCamera.transform.position;
            _cameraZoomBeforeFocus = cityCamera.TargetZoom;
            _cameraFocused = true;
        }
        Vector3 position = target.transform.position;
        if (alignTo != null)
            position -= alignTo.transform.position - UIManager.inst.ui2DCamera.transform.position;
        if (zoom > 0)
            cityCamera.TargetZoom = zoom;
        cityCamera.SetTargetPosition(position, true, false);
        _zooming = true;
    }

    public void MoveCameraBackToNormal()
    {
        CityCamera cityCamera = UIManager.inst.cityCamera;
        if (!_cameraFocused || cityCamera == null)
            return;
        _cameraFocused = false;
        cityCamera.TargetZoom = _cameraZoomBeforeFocus;
        cityCamera.SetTargetPosition(_cameraPositionBeforeFocus, true, false);
    }

    #endregion
}
