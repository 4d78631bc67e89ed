using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;
using System.Timers;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Collections.Concurrent;

public class GameEngine : MonoBehaviour
{
    public enum GameMode
    {
        InitMode,
        LoadingMode,
        CityMode,
        DragonKnight,
        PVPMode,
        PitMode,
    }

    [DllImport("__Internal")]
    private static extern void CCLog (string msg);

    public enum LoadMode
    {
        None,
        Lite,
        Deep,
    }

    public event System.Action<bool> OnGameModeStarted;
    public event System.Action OnGameModeReady;

    private Events _events = new Events();
    public float ResumeTime
    {
        get
        {
            return _resumeTime;
        }
    }

    private void GameModeStarted(bool clear = true)
    {
        if (OnGameModeStarted != null)
            OnGameModeStarted(clear);
    }

    public void GameModeReady()
    {
        if (OnGameModeReady != null)
            OnGameModeReady();
    }

    public Events events
    {
        get
        {
            return _events;
        }
    }

    [DevSetting("Delete player on start")]
    public static bool devDeletePlayerOnStart = false;

    public const string CityScene = "CityView";
    public const string CampaignScene = "CampaignMap";
    public const string KingdomScene = "KingdomMap";
    public const string WorldScene = "WorldMap";

    public const string ForceStartSceneField = "ForceStartScene";
    public const string RaceMode = "RaceMode";

    // for devs use
    [DevSetting("Chat/RTM disable")]
    public static bool devChatDisable = true;

    public bool ChatEnabled
    {
        get
        {
            return true;
        }
    }

    #region Managers

    public PlayerData PlayerData
    {
        get
        {
            return _playerData;
        }
    }

    public DB.DBManager DBManager
    {
        get
        {
            return _DBManager;
        }
    }

    public UI.UIManager UIManager
    {
        get
        {
            return _uiManager;
        }
    }

    public Chat.ChatManager ChatManager
    {
        get
        {
            return _chatManager;
        }
    }

    public March.MarchSystem marchSystem
    {
        get
        {
            return _marchSystem;
        }
    }
    #endregion

    public TextAsset iconLookupTable;
    public TextAsset nameLookupTable;

    private UI.UIManager _uiManager;
    private PlayerData _playerData;
    private March.MarchSystem _marchSystem;
    private DB.DBManager _DBManager;
    private Chat.ChatManager _chatManager;

    public const string bgPath = "Prefab/City/CityBG";
    private const string movPath = "openingcinematic.mp4";
    private const string ockey = "openingcinematic";

    private GameMode _gameMode = GameMode.InitMode;
    public bool resourceLoadOK = false;
    [HideInInspector]
    public bool canStartGame = false;

    public GameObject[] needDeactive;

    public string logFilter = null;
    public int logLevel = 4;

    public static int GameLoopCount = 0;

    protected System.DateTime m_timeEnterPause;
    protected float m_restartTime = 120;

    private float _resumeTime = 0;

    private static bool _shuttingDown;
    private static bool _initialized;
    private bool restartGameFlag;
    private bool lockBack;

    private static GameEngine _instance = null;
    public static GameEngine Instance
    {
        get
        {
            return _instance;
        }
    }

    public static bool IsAvailable
    {
        get
        {
            return _instance != null;
        }
    }

    public static bool IsShuttingDown
    {
        get
        {
            return _shuttingDown;
        }
    }

    private int _defaultLayer;
    private int _transparentFXLayer;
    private int _futileLayer;
    private int _uiLayer;
    private int _popupLayer;
    private int _ui3DLayer;
    private int _actorLayer;
    private int _pvpUILayer;
    private int _tutorialLayer;
    private int _buildingMoveLayer;
    private int _tileLayer;

    public int DefaultLayer
    {
        get
        {
            return _defaultLayer;
        }
    }

    public int TransparentFXLayer
    {
        get
        {
            return _transparentFXLayer;
        }
    }

    public int FutileLayer
    {
        get
        {
            return _futileLayer;
        }
    }

    public int UILayer
    {
        get
        {
            return _uiLayer;
        }
    }

    public int PopupLayer
    {
        get
        {
            return _popupLayer;
        }
    }

    public int UI3DLayer
    {
        get
        {
            return _ui3DLayer;
        }
    }

    public int ActorLayer
    {
        get
        {
            return _actorLayer;
        }
    }

    public int PVPUILayer
    {
        get
        {
            return _pvpUILayer;
        }
    }

    public int TutorialLayer
    {
        get
        {
            return _tutorialLayer;
        }
    }

    public int BuildingMoveLayer
    {
        get
        {
            return _buildingMoveLayer;
        }
    }

    public int TileLayer
    {
        get
        {
            return _tileLayer;
        }
    }

    [Tooltip("The scale we want for both pve and pvp tile map")]
    public float tileMapScale = 0.01f;
    [Tooltip("The up vector angle we want for both pve and pvp tile map")]
    public Vector3 tileMapUpAngle = new Vector3(-30, 0, 0);
    [Tooltip("The character scale we want for both pve and pvp tile map")]
    public Vector3 tileCharacterScale = new Vector3(80, 80, 80);
    private Vector3 _tileMapUp;

    public Vector3 TileMapUp
    {
        get
        {
            return _tileMapUp;
        }
    }

    public GameMode CurrentGameMode
    {
        get
        {
            return _gameMode;
        }
        set
        {
            if (_gameMode == value || _gameMode == GameMode.LoadingMode)
                return;
            switch (_gameMode)
            {
            case GameMode.CityMode:
                CitadelSystem.inst.Hide();
                PrefabManagerEx.Instance.ClearCache();
                PrefabManagerEx.Instance.CancelAllSpawnRequests();
                AssetManager.Instance.PrintContent();
                break;
            case GameMode.PitMode:
                PitMapData.MapData.Dispose(true);
                PVPSystem.Instance.Hide();
                _DBManager.DB_March.ClearThirdPartMarch();
                _marchSystem.ExitScene();
                PrefabManagerEx.Instance.ClearCache();
                PrefabManagerEx.Instance.CancelAllSpawnRequests();
                AssetManager.Instance.PrintContent();
                break;
            case GameMode.PVPMode:
                PVPMapData.MapData.Dispose(true);
                PVPSystem.Instance.Hide();
                _DBManager.DB_March.ClearThirdPartMarch();
                _marchSystem.ExitScene();
                PrefabManagerEx.Instance.ClearCache();
                PrefabManagerEx.Instance.CancelAllSpawnRequests();
                AssetManager.Instance.PrintContent();
                break;
            case GameMode.DragonKnight:
                DragonKnightSystem.Instance.Hide();
                DragonKnightSystem.Instance.Shutdown();
                PrefabManagerEx.Instance.ClearCache();
                PrefabManagerEx.Instance.CancelAllSpawnRequests();
                AssetManager.Instance.PrintContent();
                break;
            }
            _gameMode = GameMode.LoadingMode;
            StopAllCoroutines();
            GameModeStarted();
            LoadScene(value);
        }
    }

    public static LoadMode ReloadMode
    {
        set;
        get;
    }

    #region mono
    private void Awake()
    {
        D.Level = logLevel;
        D.Filter = logFilter;

        if (_instance != null && _instance != this)
        {
            D.error("There is should be only one GameEngine object");
            DestroyObject(gameObject);
            return;
        }

        _instance = this;

        if (GameLoopCount == 0)
        {
            ReloadMode = LoadMode.Deep;
            if (TorlaZoSdkManager.Instance.Inited)
                D.error("TorlaZo try init not in the game launch period");
            else
                TorlaZoSdkManager.Instance.CallInit();
        }
        GameLoopCount ++;

        if (BlackCamera.Instance != null)
            BlackCamera.Instance.SetActive(false);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        PlatformAdaptor.NotifyApplicationStart();

        FingerGestures.GlobalTouchFilter = NGUITouchFilter;

        _tileMapUp = Quaternion.Euler(tileMapUpAngle) * Vector3.up;

        SqliteDatabase.Setup();

        SettingManager.Instance.Init();
        ConfigManager.inst.Init();
        AssetManager.Instance.Init();
        PerformanceConfiguration.Instance.InitializeDefault();

        for (int i = 0; i < needDeactive.Length; ++i)
        {
            if (needDeactive[i] != null)
                needDeactive[i].SetActive(false);
        }

        _defaultLayer = LayerMask.NameToLayer("Default");
        _transparentFXLayer = LayerMask.NameToLayer("TransparentFX");
        _futileLayer = LayerMask.NameToLayer("Futile1");
        _uiLayer = LayerMask.NameToLayer("NGUI");
        _popupLayer = LayerMask.NameToLayer ("Overlay");
        _ui3DLayer = LayerMask.NameToLayer ("UI3D");
        _actorLayer = LayerMask.NameToLayer ("Actor");
        _tileLayer = LayerMask.NameToLayer ("Tile");
        _pvpUILayer = LayerMask.NameToLayer("PVPUI");
        _tutorialLayer = LayerMask.NameToLayer ("Tutorial");
        _buildingMoveLayer = LayerMask.NameToLayer("BuildingMove");

        _uiManager = UI.UIManager.inst;
        m_timeEnterPause = DateTime.Now;

        DontDestroyOnLoad(this.gameObject);
    }

    IEnumerator OnLogoHidded()
    {
        AdjustResolution();
        yield return null;
        UI.UIManager.inst.fullScreenGrey.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        UI.UIManager.inst.fullScreenGrey.SetActive(false);
        OnLogoScreenHidden();
        RegisterConstructor();
    }

    public void Start()
    {
        OnLogoScreenHidden();
        RegisterConstructor();
    }

    void OnEnable()
    {
        Application.logMessageReceivedThreaded += LogHandle;

        AppDomain.CurrentDomain.UnhandledException += OnHandleUnresolvedException;
    }

    void OnDisable()
    {
        AppDomain.CurrentDomain.UnhandledException -= OnHandleUnresolvedException;
        Application.logMessageReceivedThreaded -= LogHandle;
    }

    void OnLogoScreenHidden()
    {
        NetWorkDetector.Instance.Init();
        TaskManager.Instance.Initialize();
        _DBManager = new DB.DBManager();
        _DBManager.Init();
        if (ChatEnabled)
        {
            _chatManager = new Chat.ChatManager();
        }
        _marchSystem = new March.MarchSystem();
        _playerData = new PlayerData();
		_playerData.Init();
        gameObject.GetComponent<RequestManager>();
        LoaderManager.inst.Init();
        Preloader.inst.Init();
        MessageHub.inst.Init();
        VfxManager.Instance.Startup();
        SkillEffectManager.Instance.Startup();
        EquipmentManager.Instance.Init();
        GemManager.Instance.Init();

        for (int i = 0; i < needDeactive.Length; ++i)
        {
            if (needDeactive[i] != null)
                needDeactive[i].SetActive(true);
        }
    }


    void AdjustResolution()
    {
        int rating = PerformanceConfiguration.Instance.Rating;
        if (rating < 2000 && Screen.height > 720)
        {
            float sh = (float)720 / Screen.height;
            float sw = (float)1280 / Screen.width;
            if (sh < sw)
            {
                int defaultHeight = 720;
                int defaultWidth = (int)(Screen.width * sh);
                Screen.SetResolution(defaultWidth, defaultHeight, true);
            }
            else
            {
                int defaultWidth = 1280;
                int defaultHeight = (int)(Screen.height * sw);
                Screen.SetResolution(defaultWidth, defaultHeight, true);
            }
            UI.UIManager.inst.fullScreenGrey.SetActive(false);
        }
    }

    public void StartGame()
    {
        D.warn("<color=yellow>START GAME</color>");
        PlatformAdaptor.NotifyGameStart();
        InitAllMgrs();
        var cd = PlayerData.inst.playerCityData;
        if (cd.triggerClearAway)
        {
            switch (cd.clearAway)
            {
                case ClearAwayType.InKingdom:
                    {
                        _initialized = true;
                        TeleportManager.Instance.OnKingdomTeleport(TeleportMode.WORLD_TELEPORT, PlayerData.inst.playerCityData.cityLocation, false);
                    }
                    break;
                case ClearAwayType.FirstEnterPit:
                    {
                        _initialized = true;
                        TeleportManager.Instance.RequestTeleport_FirstEnterPit(TeleportMode.ENTER_PIT_TELEPORT);
                    }
                    break;
                case ClearAwayType.BackToArea:
                    {
                        _initialized = true;
                        TeleportManager.Instance.EnterPit(TeleportMode.ENTER_PIT_TELEPORT, false);
                    }
                    break;
                case ClearAwayType.BackToPit:
                    {
                        _initialized = true;
                        TeleportManager.Instance.LeavePit(TeleportMode.LEAVE_PIT_TELEPORT, false);
                    }
                    break;
                default:
                    CurrentGameMode = GameMode.CityMode;
                    break;
            }
        }
        else
        {
            CurrentGameMode = GameMode.CityMode;
        }
    }

    private void InitAllMgrs()
    {
        UI.UIManager.inst.Init();
        PopupSearchCoordinates.Init();
        AllianceManager.Instance.Initialize();
        TeleportManager.Instance.Initialize();
        NotificationManager.Instance.Initialize();
        ItemBag.Instance.Initialize();
        WatchtowerUtilities.Init();
        AllianceTreasuryCountManager.Instance.Init();
        ActivityManager.Intance.Init();
        OnGameModeReady += ActivityManager.Intance.OnGameModeReady;
        IAPStorePackagePayload.Instance.Initialize();
        IapRebatePayload.Instance.Initialize();
        IAPDailyRechargePackagePayload.Instance.Initialize();
        RebateByRechargePayload.Instance.Initialize();
        JackpotPayload.Instance.Initialize();
        SuperLoginPayload.Instance.Initialize();
        KingdomBuffPayload.Instance.Initialize();
        LotteryDiyPayload.Instance.Initialize();
        MarksmanPayload.Instance.Initialize();
        DicePayload.Instance.Initialize();
        TradingHallPayload.Instance.Initialize();
        AnniversaryIapPayload.Instance.Initialize();
        KingdomBossPayload.Instance.Initialize();
        MerlinTrialsPayload.Instance.Initialize();
        AnniversaryManager.Instance.Initialize();
        UI.UIManager.inst.splashScreen.onSplashScreenHide += AnniversaryManager.Instance.OnGameReady;
        AuctionHelper.Instance.Initialize();
        GameModeStarted(false);
    }

    private void InitAll()
    {
        BuildQueueManager.Instance.Init();
        LoadCity();
        _initialized = true;
        ReloadMode = LoadMode.Lite;
    }

    public string GetBuildTarget()
    {
        return "Android";
    }

    protected void StopAllAnimationsInTheScene()
    {
        Animation[] unityAnims = UnityEngine.Object.FindObjectsOfType<Animation>();
        foreach (var anim in unityAnims)
        {
            anim.Stop();
        }
        
        Animator[] playableAnims = UnityEngine.Object.FindObjectsOfType<Animator>();
        foreach (var anim in playableAnims)
        {
            anim.Stop();
        }
    }
    
    public void RestartGame()
    {
        LoginErrDialog.LoginErrLog("RestartGame");
        _initialized = false;
        Time.timeScale = 1;
        
        if (!Application.isEditor)
        {
            NetWorkDetector.Instance.SaveRUMData("GameRestart", "EmptyURL", "200",0,0,0);
        }

        GooglePlayGameManager.Instance.IgnoreLoginResult();
        StopAllAnimationsInTheScene();
        canStartGame = false;
        DisposeCoroutines();
        ActivityManager.Intance.Dispose();
        TaskManager.Instance.Dispose();
        AccountManager.Instance.Dispose();

        if (_chatManager != null)
        {
            _chatManager.Dispose();
        }

        Preloader.inst.Dispose();
        NetApi.inst.Dispose();
        PopupManager.Instance.Dispose();
        PushManager.inst.Dispose();
        RequestManager.inst.Dispose();
        JobManager.Instance.Dispose();
        Oscillator.Instance.Dispose();
        LoaderManager.inst.Dispose();
        MessageHub.inst.Dispose();
        AudioManager.Instance.Dispose();
        SkillEffectManager.Instance.StopAll(false);
        VfxManager.Instance.DeleteAll();
        AllianceManager.Instance.Dispose();
        TeleportManager.Instance.Dispose();
        UI.UIManager.inst.Dispose();
        ResearchManager.inst.Dispose();
        PrefabManagerEx.Instance.ClearCache();
        PrefabManagerEx.Instance.CancelAllSpawnRequests();
        CollectionUIManager.Instance.Dispose();
        EquipmentManager.Instance.Dispose();
        GemManager.Instance.Dispose();
        CitadelSystem.inst.Hide();
        CitadelSystem.inst.Dispose();
        _marchSystem.Dispose();
        IAPStorePackagePayload.Instance.Dispose();
        IapRebatePayload.Instance.Dispose();
        IAPDailyRechargePackagePayload.Instance.Dispose();
        RebateByRechargePayload.Instance.Dispose();
        JackpotPayload.Instance.Dispose();
        SuperLoginPayload.Instance.Dispose();
        KingdomBuffPayload.Instance.Dispose();
        LotteryDiyPayload.Instance.Dispose();
        MarksmanPayload.Instance.Dispose();
        WishWellPayload.Dispose();
        DicePayload.Instance.Dispose();
        TradingHallPayload.Instance.Dispose();
        AnniversaryIapPayload.Instance.Dispose();
        WishWellPayload.Dispose();
        KingdomBossPayload.Instance.Dispose();
        MerlinTrialsPayload.Instance.Dispose();
        ItemBag.Instance.Dispose();
        WatchtowerUtilities.Deinit();
        DBManager.Dispose();
        PVPMapData.MapData.ClearListeners();
        PitMapData.MapData.ClearListeners();
        PVPMapData.MapData.Dispose(false);
        PitMapData.MapData.Dispose(false);
        AnniversaryManager.Instance.Dispose();
        ABTestManager.Instance.Dispose();
        AuctionHelper.Instance.Dispose();
        ChatAndMailConstraint.Instance.Dispose();
        
        StopAllCoroutines();
        for (int i = 0; i < needDeactive.Length; ++i)
            DestroyImmediate(needDeactive[i]);
        
        Destroy(GameObject.Find("UIManager"));
        Destroy(gameObject);

        _instance = null;
        _shuttingDown = false;

        I2.Loc.LocalizationManager.GlobalSources = new string[]{ "I2Loading" };
        I2.Loc.LocalizationManager.Sources.Clear();
        NetWorkDetector.Instance.Dispose();
        PlatformAdaptor.NotifyGameRestart();
        NotificationManager.Instance.Stop();
        if (ReloadMode != LoadMode.Lite)
        {
            Encryptor.Close();
            ConfigManager.inst.ClearData();
            IllegalWordsUtils.Dispose();
            VersionManager.Instance.Dispose();
            AssetManager.Instance.ClearTempData();
            CacheManager.Instance.Dispose();
        }

		if (BlackCamera.Instance != null)
            BlackCamera.Instance.SetActive(true);

        if (!TorlaZoSdkManager.Instance.IsLoggedInGame)
            TorlaZoSdkManager.Instance.Reset();

        lockBack = false;
        Application.LoadLevel("BootScene");
        LoginErrDialog.LoginErrLog("Load BootScene");
    }

    void DisposeCoroutines()
    {
        MonoBehaviour[] monoBehaviour = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
        foreach (var mono in monoBehaviour)
        {
            mono.StopAllCoroutines();
        }
    }

    public static bool IsReady()
    {
        return _initialized;
    }

    void LoadCity()
    {
        TeleportManager.Instance.CheckCityState();
        UI.UIManager.inst.timerHUD.Display = false;
        StartCoroutine(CitadelSystem.inst.Show(delegate()
        {
            CitadelSystem.inst.Init();
            UI.UIManager.inst.Cloud.PokeCloud(null);

        }));
    }

    void LoadScene(GameMode inNewMode)
    {
        PreLoadScene();

        _gameMode = inNewMode;

        switch (_gameMode)
        {
            case GameMode.CityMode:
                MapUtils.RegisterRouteMapping();
            {
                if (!CitadelSystem.inst.IsPreloadFinished)
                {
                    StartCoroutine(CitadelSystem.inst.PreloadCity(delegate()
                    {
                        CitadelSystem.inst.InitCamera();
                        DelayToInvoke(InitAll, 0.2f);
                    }));
                }
                else
                {
                    LoadCity();
                }
            }
                break;

            case GameMode.PVPMode:
            {
                UI.UIManager.inst.timerHUD.Display = true;
                _DBManager.DB_March.ClearThirdPartMarch();
                MapUtils.RegisterRouteMapping();
                PVPMapData.Initialize();
                PitMapData.Initialize();
                PVPSystem.Instance.Setup(PVPMapData.MapData);
                PVPSystem.Instance.Show();
                UI.UIManager.inst.Cloud.PokeCloud(delegate()
                {
                    UI.UIManager.inst.tileCamera.StartAutoZoom();
                });
                OnGameModeReady();
            }
                break;
            case GameMode.PitMode:
            {
                UI.UIManager.inst.timerHUD.Display = true;
                _DBManager.DB_March.ClearThirdPartMarch();
                MapUtils.RegisterRouteMapping();
                PVPMapData.Initialize();
                PitMapData.Initialize();
                PVPSystem.Instance.Setup(PitMapData.MapData);
                PVPSystem.Instance.Show();
                UI.UIManager.inst.Cloud.PokeCloud(delegate()
                {
                    UI.UIManager.inst.tileCamera.StartAutoZoom();
                });
                OnGameModeReady();
            }
                break;

            case GameMode.DragonKnight:
                    CitadelSystem.inst.Dispose(true);
                    PVPSystem.Instance.Shutdown();
                    DragonKnightSystem.Instance.Setup();
                    DragonKnightSystem.Instance.Show();
            break;
        }

        PostLoadScene();
    }

    void PreLoadScene()
    {
        SkillEffectManager.Instance.StopAll(true);
        UI.UIManager.inst.timerHUD.Display = false;
    }

    void PostLoadScene()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    void CheckRestartGame(bool pause)
    {
        if (pause)
        {
            m_timeEnterPause = DateTime.Now;
        }
        else
        {
            if ((DateTime.Now - m_timeEnterPause).TotalSeconds >= m_restartTime)
            {
                MarkRestartGame(LoadMode.Lite);
            }
        }
    }
    
    private delegate void ReadBundleFunction(WWW www);
    private delegate void ReadConfigFunction(string str);
    
    void OnApplicationPause(bool state)
    {
        CheckRestartGame(state);
        NetWorkDetector.Instance.OnApplicationFocus(!state);
        if (!state)
        {
            _resumeTime = Time.time;
            Application.targetFrameRate = 60;
            NotificationManager.Instance.Stop();
        }
        else
        {
            if (IsReady() && GameEngine.IsAvailable)
            {
                NotificationManager.Instance.Start();
                UI.UIManager.inst.OnLostDevice();
            }
            Application.targetFrameRate = 1;
        }
    }

    void OnApplicationFocus(bool state)
    {
    }
    
    void OnApplicationQuit()
    {
        if (PlayerData.inst != null)
            PlayerData.inst.onlineFriendsManager.Logoff();

        PushManager.inst.Dispose();
        _shuttingDown = true;
        _initialized = false;

        PlatformAdaptor.NotifyApplicationQuit();
    }

    IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }

    public void DelayToInvoke(Action action, float delaySeconds)
    {
        StartCoroutine(DelayToInvokeDo(action, delaySeconds));
    }

    public void MarkRestartGame(LoadMode mode = LoadMode.Deep)
    {
        restartGameFlag = true;
        if (ReloadMode != mode)
            ReloadMode = mode;
        LoginErrDialog.LoginErrLog("MarkRestartGame");
    }

    public void LockEscape()
    {
        lockBack = true;
    }

    public void UnLockEscape()
    {
        lockBack = false;
    }

    void Update()
    {
        //-----------enter SDK -----------------
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TorlaZoSdkManager.Instance.CallShowExitDialog();
            return;
        }

        if (restartGameFlag)
        {
            restartGameFlag = false;
            RestartGame();
        }

        if (!_initialized)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.Android || Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (TutorialManager.Instance.IsRunning || RebuildPopup.IsRunning || ForceBackPopup.IsRunning || SendBackPopup.IsRunning)
                    return;
                if (lockBack)
                    return;
                bool stillTryBackOnUI = _uiManager.OnEscapeHandler();
                if (!stillTryBackOnUI)
                {
                    var msg = I2.Loc.ScriptLocalization.Get("exit_game_description", true);
                    var okLbl = I2.Loc.ScriptLocalization.Get("exit_game_confirm_button", true);
                    var cancelLbl = I2.Loc.ScriptLocalization.Get("exit_game_cancel_button", true);
                    var title = I2.Loc.ScriptLocalization.Get("exit_game_title", true);
                    UI.UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
                            {
                            setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT,
                            title = title,
                            leftButtonText = cancelLbl,
                            leftButtonClickEvent = null,
                            rightButtonText = okLbl,
                            rightButtonClickEvent = ConfirmQuitGameCallBack,
                            description = msg,
                            });
                }
            }
        }

        if (logqueue.Count > 0)
        {
            LogMessage msg = null;
            logqueue.TryDequeue(out msg);

            if (msg != null)
            {
                LogCallback(msg.logstring, msg.stacktrace, msg.logtype);
            }
        }
    }

    void ConfirmQuitGameCallBack()
    {
        QuitGame();
    }

    public void QuitGame()
    {
        if (_initialized)
            NotificationManager.Instance.Start();
        Application.Quit();
    }

    void FixedUpdate()
    {
        if (!_initialized)
            return;

        // minus each scriptcommand's counter
        if (GameDataManager.inst.mScriptCommands.Count > 0)
        {
            for (int i = GameDataManager.inst.mScriptCommands.Count - 1; i >= 0; --i)
            {
                CmdAction action = GameDataManager.inst.mScriptCommands[i] as CmdAction;
                action.counter -= 1;
                if (action.counter <= 0)
                {
                    GameDataManager.inst.mScriptCommands.RemoveAt(i);
                }
            }
        }
    }

    bool NGUITouchFilter(int fingerIndex, Vector2 position)
    {
        FingerGestures.Finger finger = FingerGestures.GetFinger(fingerIndex);
        if (finger == null)
            return false;

        UICamera.MouseOrTouch mt = finger.IsTouch ? UICamera.GetTouch(fingerIndex) : UICamera.GetMouse(fingerIndex);
        if (mt == null)
            return false;

        return mt.current == null || mt.current.GetComponent<UIRoot>() != null || mt.current.CompareTag("ClickThrough") || mt.current.layer == TileLayer;
    }

    #endregion

    public static void devDeletePlayer()
    {
        var uuid = SystemInfo.deviceUniqueIdentifier;
        var ServerURL = PlayerPrefsEx.GetString("ServerURL", "http://dev-server.example/api/");
        var resetWWW = new WWW(ServerURL + "?key=1&class=Debug&method=resetAccountByUUID&params[uuid]=" + AccountManager.Instance.AccountId);
        float timeout = Time.realtimeSinceStartup;
        while (!resetWWW.isDone)
        {
            if (Time.realtimeSinceStartup - timeout > 3.0f)
            {
                D.error("Timeout resetting player");
                break;
            }
        }
    }

    public void PlayOpeningCinematic()
    {
        if (!PlayerPrefsEx.HasKey(ockey))
        {
            #if !UNITY_EDITOR
            bool showCan = Handheld.PlayFullScreenMovie(movPath, Color.black, FullScreenMovieControlMode.Hidden);
            #endif
            PlayerPrefsEx.SetInt(ockey, 1);
        }
    }

    void LogCallback(string logString, string stackTrace, LogType type)
    {
        LogPipeline.Log(logString, stackTrace, type);
        
        if (type == LogType.Exception)
        {
            HandleException(logString, stackTrace);
        }
    }

    public class LogMessage
    {
        public string logstring;
        public string stacktrace;
        public LogType logtype;
    }
    
    ConcurrentQueue<LogMessage> logqueue = new ConcurrentQueue<LogMessage>();

    void LogHandle(string logString, string stackTrace, LogType type)
    {
        LogMessage msg = new LogMessage();
        msg.logstring = logString;
        msg.stacktrace = stackTrace;
        msg.logtype = type;

        logqueue.Enqueue(msg);
    }

    #region iTween

    public float iTweenValue { get; set; }

    public void iTweenUpdateValueToHandler(float value)
    {
        iTweenValue = value;
    }

    #endregion

    #region AppDomain exception handler

    public void OnHandleUnresolvedException(object sender, UnhandledExceptionEventArgs args)
    {
        if (args == null || args.ExceptionObject == null)
            return;
        
        if (!(args.ExceptionObject is Exception))
            return;
        
        Exception ex = (Exception)args.ExceptionObject;
        LogPipeline.Log(ex.Source, ex.StackTrace, LogType.Exception);
        HandleException(ex.Source, ex.StackTrace);
    }

    public void HandleException(string log, string stack)
    {
        if (NetWorkDetector.Instance.WaittingRestart)
            return;

        UIButton.current = null;
        
        if (!NetWorkDetector.Instance.IsReadyRestart())
        {
            NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.Other, "UnHandleException", log + "|" + stack);
        }
        NetWorkDetector.Instance.RestartGame(true);
    }

    #endregion

    #region Clear game cache

    public static void ClearResourceCache()
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath);
        directoryInfo.Delete(true);
    }

    #endregion

    public void ReceiveLocalNotificaitonData(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
            return;
        }
        string handleString = jsonData;
        if (jsonData.Contains("="))
        {
            string[] dataArr = jsonData.Split('=');
            handleString = dataArr[1];
        }

        NotificationManager.Instance.OnReviceNotificationData(handleString);
    }

    private void RegisterConstructor()
    {
        var t1 = AotTypes._unused1.GetType();
        var t2 = AotTypes._unused2.GetType();
        var t3 = AotTypes._unused3.GetType();
        var t4 = AotTypes._unused4.GetType();
        var t5 = AotTypes._unused5.GetType();
        var t6 = AotTypes._unused6.GetType();
    }
}
