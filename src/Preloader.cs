/*
 * Runs the game's startup as a chain of states on a StateMachine. Init builds a fresh machine,
 * registers every loading stage, and picks the entry state from GameEngine.ReloadMode. Each stage
 * reports completion through an On...Finish callback, which moves the machine to the next stage
 * unless a restart is pending. The run order is: game version, gateway, initialize, SDK, config
 * version list, bundle info, bundle loading, config files, pre-login or user data, RTM connection,
 * UI preload, pre-open update, and OTA update. ReStart disposes the machine and raises _isRestart,
 * which stops most callbacks and splash updates until Init runs again.
 */
using System;
using System.Collections;
using UnityEngine;

public class Preloader
{
    private static Preloader _instance;
	/// <summary>
	/// Set from ReStart's full argument and exposed through FullLoad; nothing else in this class
	/// reads it.
	/// </summary>
	bool _fullLoad = false;

    // local and server versions collection
    ArrayList _localVersion = new ArrayList{-1,-1,-1};
    /// <summary>
    /// Dispose resets this to null.
    /// </summary>
    ArrayList _remoteVersion = null;
    Hashtable _localVerHt = null;
    Hashtable _remoteVerHt = null;

    public Hashtable _localConfigVerHt = null;
    public Hashtable _remoteConfigVerHt = null;
    public Hashtable _localMapVerHt = null;
    public Hashtable _remoteMapVerHt = null;
    StateMachine _stateMachine = null;

    GatewayState gateway;
    InitializeState initState;
    GameVersionState gameVersionState;
    StartUpFunPlusSDKState sdkState;
    ConfigFilesVerListState configFilsState;
    BundleInfoListStateNew bundleInfoState;
    LoadBundlesState cacheBunldState;
    LoadConfigFilesState loadConfigFileStae;
    InitUserDataState initDataState;
    BeforehandUIState preloadUIstate;
    ConnectRTMState connectRTMState;
    PreOpenBundleUpdateState preOpenBundleUpdateState;
    OTABundleUpdateState otaBundleUpdateState;
    PreLoginState preLoginState;

    /// <summary>
    /// Set only by ReStart and cleared only by Dispose. While it is true, transitions, splash
    /// updates and BuildConfig return without acting.
    /// </summary>
    bool _isRestart = false;
    /// <summary>
    /// Becomes true once config files finish loading, and is reset only by Init. On37InitSuccess
    /// needs it so that it can advance only after that point.
    /// </summary>
    bool loadConfigsReady = false;
    
    /// <summary>
    /// Keyed by config name. AddConfigData keeps the first value stored for each key.
    /// </summary>
    Hashtable configs = new Hashtable();

    public Preloader() {}
    public static Preloader inst {

        get {
            if (_instance == null)
            {
                _instance = new Preloader();
            }
            return _instance;

        }
    }

    public void Init()
    {
        // Dispose comes first so a repeated Init drops the previous machine and clears _isRestart.
        // Without it, a restarted preloader would ignore every transition.
        Dispose();
        _stateMachine = new StateMachine();
        loadConfigsReady = false;
            I2.Loc.LocalizationManager.CurrentLanguageCode = "zh-CN";
            I2.Loc.LocalizationManager.CurrentLanguage = "Chinese (Simplified)";
        AddState1();
    }

    void AddState1()
    {
        // Ids start at 1 and follow registration order, so gameVersionState gets 1 and
        // otaBundleUpdateState gets 14. Registration order is not run order, because the callbacks
        // decide which state comes next.
        int stateid = 1;
        _stateMachine.AddState(gameVersionState = new GameVersionState(stateid++));
        _stateMachine.AddState(gateway = new GatewayState(stateid++));
        _stateMachine.AddState(initState = new InitializeState(stateid++));
        _stateMachine.AddState(sdkState = new StartUpFunPlusSDKState(stateid++));
        _stateMachine.AddState(configFilsState = new ConfigFilesVerListState(stateid++));
        _stateMachine.AddState(bundleInfoState = new BundleInfoListStateNew(stateid++));
        _stateMachine.AddState(cacheBunldState = new LoadBundlesState(stateid++));
        _stateMachine.AddState(loadConfigFileStae = new LoadConfigFilesState(stateid++));
        _stateMachine.AddState(preLoginState = new PreLoginState(stateid++));
        _stateMachine.AddState(initDataState = new InitUserDataState(stateid++));
        _stateMachine.AddState(connectRTMState = new ConnectRTMState(stateid++));
        _stateMachine.AddState(preloadUIstate = new BeforehandUIState(stateid++));
        _stateMachine.AddState(preOpenBundleUpdateState = new PreOpenBundleUpdateState(stateid++));
        _stateMachine.AddState(otaBundleUpdateState = new OTABundleUpdateState(stateid++));

        // On a first launch, no reload mode is chosen and user data has never been visited. In
        // that case the full Deep pipeline is forced.
        if (GameEngine.ReloadMode == GameEngine.LoadMode.None && !InitUserDataState.Visited) {
            GameEngine.ReloadMode = GameEngine.LoadMode.Deep;
        }

        // Lite jumps straight to pre-login. Any other mode, including None after user data was
        // visited, sets no state here.
        switch (GameEngine.ReloadMode) {
            case GameEngine.LoadMode.Lite:
                _stateMachine.SetState(preLoginState);
                break;
            case GameEngine.LoadMode.Deep:
                _stateMachine.SetState(gameVersionState);
                break;
        }

        UI.UIManager.inst.splashScreen.Show();
    }

    public void Dispose()
    {
        _isRestart = false;
        // Restores the three-entry placeholder of -1 values.
        _localVersion = new ArrayList{-1,-1,-1};
        _remoteVersion = null;
        // The tables are cleared in place, so a caller still holding them from LocalVerHt or
        // RemoteVerHt sees them empty.
        if(_localVerHt != null)
        {
            _localVerHt.Clear();
        }
        if(_remoteVerHt != null)
        {
            _remoteVerHt.Clear();
        }
        if(_stateMachine != null)
        {
            _stateMachine.Dispose();
            _stateMachine = null;
        }
    }

    public void OnPreLoginFinish() {
        if(!_isRestart)
        {
            _stateMachine.SetState(initDataState);
        }
    }

    public void OnInitFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(sdkState);
        }
    }

    public void OnGatewayStateFinish() {
        if(!_isRestart)
        {
            _stateMachine.SetState(initState);
        }
    }

    /// <summary>
    /// The game version check runs first, then the gateway, then initialize, then the SDK.
    /// </summary>
    public void OnGameVersionFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(gateway);
        }
    }

    public void OnStartUpFunPlusSDKFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(configFilsState);
        }
    }

    public void OnConfigFilseVerListFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(bundleInfoState);
        }
    }

    public void OnBundleVerListFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(cacheBunldState);
        }
    }

    public void OnLoadBundlesFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(loadConfigFileStae);
        }
    }

    /// <summary>
    /// Leads to the same next state as OnLoadBundlesFinish.
    /// </summary>
    public void OnLoadLocalizeBundlesFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(loadConfigFileStae);
        }
    }

    // Finish data loading, enter player initialize.
    public void OnLoadConfigFilesFinish()
    {
        if(!_isRestart) 
        {
            loadConfigsReady = true;
            // If the SDK account is already ready, pre-login is skipped. Otherwise the flow goes
            // to pre-login only when the SDK has inited. If the SDK has not inited, the machine
            // stays put until On37InitSuccess.
            if(!TorlaZoSdkManager.Instance.Cn37AccountReady()) {
                // Normal load process
                if(TorlaZoSdkManager.Instance.Inited) {
                    _stateMachine.SetState(preLoginState);
                }
            } else {
                _stateMachine.SetState(initDataState);
            }
        }
    }

    public void On37InitSuccess() {
        // Handles an SDK that finishes initializing after config files are done. It advances only
        // while the machine is still parked in LoadConfigFilesState.
        if(loadConfigsReady && TorlaZoSdkManager.Instance.Inited && _stateMachine.CurrState as LoadConfigFilesState != null) {
            _stateMachine.SetState(preLoginState);
        }
    }

    public void OnInitDataFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(connectRTMState);
        }
    }

    public void OnConnectRTMFinish()
    {
        if (!_isRestart)
        {
            _stateMachine.SetState(preloadUIstate);
        }
    }
    
    /// <summary>
    /// Leads to the same next state as OnConnectRTMFinish.
    /// </summary>
    public void OnLoadExtraDataFinish()
    {
        if (!_isRestart)
        {
            _stateMachine.SetState(preloadUIstate);
        }
    }

    public void OnLoadUIFinish()
    {
        if(!_isRestart)
        {
            _stateMachine.SetState(preOpenBundleUpdateState);
        }
    }

    /// <summary>
    /// Last transition in this class. Nothing here moves on from the OTA update state.
    /// </summary>
    public void OnPreOpenFinish() {
        if (!_isRestart) {
            _stateMachine.SetState(otaBundleUpdateState);
        }
    }

    public void BuildConfig(string inKey, byte[] bytes)
    {
		if (_isRestart) { 
			return;
		} 

        // Only keys containing ".json" are decoded and parsed. Any other key returns without doing
        // anything.
        if(inKey.Contains(".json"))
        {
            string data = Utils.ByteArray2String(bytes);
            object obj = Utils.Json2Object(data, true);
            return;
        }
    }

    public void AddConfigData(string key, byte[] data)
    {
        // If a key is added again, the call is ignored rather than replacing the stored value.
        if ( !configs.ContainsKey(key) )
        {
            configs.Add(key, data);
        }
    }

    public void ReStart(string error, bool full = false)
    {
        // Only the first ReStart takes effect. The flag is set after Dispose, because Dispose
        // resets it to false.
        if(_isRestart == false)
        {
            _fullLoad = full;
            Dispose();
            _isRestart = true;
        }
    }

    /// <summary>
    /// The message and progress value are passed straight to the splash screen, and no range check
    /// is applied here.
    /// </summary>
    public void SplashScreen( string description, float progress ) {
        if(!_isRestart)
        {
            UI.UIManager.inst.splashScreen.SetMessage(description);
            UI.UIManager.inst.splashScreen.SetValue(progress);
        }
    }

    public bool FullLoad {
        get { return _fullLoad; }
        set { _fullLoad = value; }
    }

    public Hashtable LocalVerHt
    {
        get { return _localVerHt; }
        set { _localVerHt = value; }
    }

    public Hashtable RemoteVerHt
    {
        get { return _remoteVerHt; }
        set { _remoteVerHt = value; }
    }

    /// <summary>
    /// Read-only here. It changes only through ReStart and Dispose.
    /// </summary>
    public bool IsRestart
    {
        get { return _isRestart; }
    }
}
