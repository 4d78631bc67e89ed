/*
 * Watches device reachability and the push (RTM) connection, runs reconnect attempts and the
 * network error, restart and quit dialogs, and reports telemetry to RUM and BI. Init subscribes
 * Check to the per-frame Oscillator update and to PushManager's connect, consistent-error and
 * kick-out callbacks; Dispose unsubscribes them and resets state. On each tick Check first flushes
 * any pending RTM timings. It then polls reachability at most every 3 s, and the push connection
 * every 1 s through CheckNetworkState, which calls TryReconnect until three attempts have failed
 * and then opens the restart dialog. StopCheck pauses this polling, and _showRestartPop, once any
 * restart or quit dialog sets it, blocks further dialogs until Init or Dispose.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using I2.Loc;
using UI;
using DB;
using Funplus;

public class NetWorkDetector
{
    /// <summary>
    /// 网处于不可用状况下，3秒检查一次网络状态变化
    /// </summary>
    public const float NetworkCheckInterval = 3f;
    /// <summary>
    /// 推送服务不可用状态下，1秒检查一次推送状态变化
    /// </summary>
    public const float ConnectionCheckInterval = 1f;
    /// <summary>
    /// Created on first access. Construction subscribes nothing, so the detector reacts to nothing
    /// until Init runs.
    /// </summary>
    private static NetWorkDetector m_Instance;

    public static NetWorkDetector Instance {
        get {
            if (m_Instance == null) {
                m_Instance = new NetWorkDetector ();
            }
            return m_Instance;
        }
    }
    /// <summary>
    /// A RUM record held in caches while it cannot be sent yet. The defaults fill the fields that
    /// the six-argument SaveRUMData overload never sets.
    /// </summary>
    private class RUMInfo
    {
        public string action = string.Empty;
        public string httpUrl = string.Empty;
        public string httpStatus = string.Empty;
        public int httpLatency = 0;
        public int requestSize = 0;
        public int responseSize = 0;

        public string targetUserId = string.Empty;
        public string requestId =string.Empty;
        public string gameserverId = string.Empty;
        public long sendTime = 0l;
        public long receiveTime = 0l;
    }

    /// <summary>
    /// A BI event held in bicaches until the SDK is installed.
    /// </summary>
    private class BIInfo 
    {
        public string eventName;
        public string content;
    }

    /// <summary>
    /// True while a RetryTip dialog is open, so further RetryTip calls only queue their handler.
    /// </summary>
    private bool displayTip = false;
    private NetWorkState _currentNetWork;
    /// <summary>
    /// Setting this also sets IsNetworkAvailable: None and NotReachable give false, WIFI and
    /// CarrierData give true.
    /// </summary>
    public NetWorkState CurrentNetWork {
        get{
            return _currentNetWork;
        }
        protected set {
            _currentNetWork = value;
            if(_currentNetWork == NetWorkState.NotReachable || _currentNetWork == NetWorkState.None)
            {
				IsNetworkAvailable = false;
			}else{
				IsNetworkAvailable = true;
			}
        }
    }

    /// <summary>
    /// Starts from NotReachable, so the first poll that finds WIFI or carrier data fires
    /// OnRecacheNetWork and OnNetWorkStateChanged. Pair each Init with Dispose, because handlers
    /// are added with += on every call.
    /// </summary>
    public void Init()
    {
        AddEventHandler();
        this.CurrentNetWork = NetWorkState.NotReachable;
        _connectionInited = false;
        displayTip = false;
        _showRestartPop = false;
        _showReConnectRTMPop = false;
        StopCheck = false;
        loseConnectionTime = 0;
        isKick = false;
    }

    /// <summary>
    /// Makes the next push connect callback count as a first one again, and tags later RTM reports
    /// with "_retry" unless an in-game retry is active.
    /// </summary>
    public void ResetConnection()
    {
        _connectionInited = false;
        _isRetry = true;
    }

    /// <summary>
    /// Undoes Init: unsubscribes, drops queued tip handlers, clears dialog flags and sets the RTM
    /// retry counters back to -1, so their counts are not appended to reports.
    /// </summary>
    public void Dispose()
    {
        _isRetry = false;
        _isLoseRetry = false;
        _showRestartPop = false;
        _showReConnectRTMPop = false;
        _connectionInited = false;
        displayTip = false;
        RemoveEventHandler();
        _tipHandlers.Clear();
        tipsHandler.Clear();
        tipIndex = 0;
        currentIndex = 0;
        loseConnectionTime = 0;
        _dispatchRetryCount = -1;
        _connectRetryCount = -1;
    }
    
    /// <summary>
    /// Check runs on every Oscillator update tick; the three PushManager callbacks deliver
    /// connection state, consistent errors and kick-outs.
    /// </summary>
    private void AddEventHandler()
    {
        PushManager.inst.ConnectCallback += ConnectionCallbackHandler;
        Oscillator.Instance.updateEvent += Check;
        PushManager.inst.ConsistentErrorCallback += OnConsistentError;
        PushManager.inst.OnKickedOutCallback += OnKickOutHandler;
    }

    private bool isKick = false;

    /// <summary>
    /// Marks the session as kicked before quitting. This blocks the soft restart after a focus
    /// change and, when CanConnect is false, makes CheckNetworkState stop polling instead of
    /// reconnecting.
    /// </summary>
    private void OnKickOutHandler()
    {
        isKick = true;
        string title = ScriptLocalization.Get("network_error_title", true);
        string content = ScriptLocalization.Get("session_terminated_another_device_log_in_description", true);
        QuitGame(title, content);
    }

    /// <summary>
    /// When true, Check still flushes RTM timings but skips both reachability and connection
    /// polling.
    /// </summary>
    private bool StopCheck{
        get;
        set;
    }

    private void RemoveEventHandler()
    {
        // Oscillator.Instance is touched only when Oscillator.IsAvailable is true;
        // PushManager.inst is used without such a check.
        if(Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= Check;
        }

        PushManager.inst.ConsistentErrorCallback -= OnConsistentError;
        PushManager.inst.ConnectCallback -= ConnectionCallbackHandler;
        PushManager.inst.OnKickedOutCallback -= OnKickOutHandler;
    }

    /// <summary>
    /// Dispatch retry count; -1 means unset. It is appended to a dispatch-failure report only when
    /// it is above zero and the Retry suffix is exactly "_retry".
    /// </summary>
    private int _dispatchRetryCount = -1;
    /// <summary>
    /// Gets or sets the RTM RETY Count
    /// </summary>
    public int RTM_DISPATCH_COUNT{
        get{
            return _dispatchRetryCount;
        }
        set{
            _dispatchRetryCount = value;
        }
    }

    private int _connectRetryCount = -1;

    public int RTM_CONNECT_COUNT{
        get{
            return _connectRetryCount;
        }
        set{
            _connectRetryCount = value;
        }
    }

    /// <summary>
    /// Kingdom, alliance and personal history load times. SendRTMHistoryTime2RUM reports each
    /// positive value once and then sets it to zero.
    /// </summary>
    public int RTM_KINGDOM_HISTORY_TIME{
        get;
        set;
    }

    public int RTM_ALLIANCE_HISTORY_TIME{
        get;
        set;
    }

    public int RTM_PERSONAL_HISTORY_TIME{
        get;
        set;
    }

    /// <summary>
    /// The sign carries the outcome for SendData2RUM: positive values are reported with status
    /// "success", negative ones with "fail", and zero means nothing is pending.
    /// </summary>
    public int RTM_TIME{
        get;
        set;
    }

    private void SendRTMHistoryTime2RUM() {
        if(RTM_KINGDOM_HISTORY_TIME > 0 ){
            // Status "200" and the zero sizes are fixed; the action carries the Retry suffix, e.g.
            // "RTM_Load_Kingdom_History_retry".
            SaveRUMData("RTM_Load_Kingdom_History" + Retry , NetApi.inst.RTM_URL, "200", RTM_KINGDOM_HISTORY_TIME, 0, 0, string.Empty, 0L, 0L);
            RTM_KINGDOM_HISTORY_TIME = 0;
        }

        if(RTM_ALLIANCE_HISTORY_TIME > 0 ){
            SaveRUMData("RTM_Load_Alliance_History"  + Retry, NetApi.inst.RTM_URL, "200", RTM_ALLIANCE_HISTORY_TIME, 0, 0, string.Empty, 0L, 0L);
            RTM_ALLIANCE_HISTORY_TIME = 0;
        }
        if(RTM_PERSONAL_HISTORY_TIME > 0 ){
            SaveRUMData("RTM_Load_Personal_History"  + Retry, NetApi.inst.RTM_URL, "200", RTM_PERSONAL_HISTORY_TIME, 0, 0, string.Empty, 0L, 0L);
            RTM_PERSONAL_HISTORY_TIME = 0;
        }
    }

    /// <summary>
    /// auto chooses between the _AUTO and _MANUAL action names; TryReconnect always reports auto.
    /// </summary>
    public void SendRTMRetry2RUM(bool auto = true)
    {
        string action = "RTM_RETRY_CONNECT_AUTO";
        if (!auto)
        {
            action = "RTM_RETRY_CONNECT_MANUAL";
        }
        SaveRUMData(action, NetApi.inst.RTM_URL, "200", 0, 0, 0, string.Empty, 0L, 0L);
    }

    private void SendData2RUM(){
        // Nothing is reported from the editor, and the RTM values there stay as set.
        if(UnityEngine.Application.isEditor){
            return;
        }
        SendRTMHistoryTime2RUM();
        // Zero means no new RTM result since the last report, so a result is sent once even though
        // Check calls this every frame.
        if(RTM_TIME == 0){
            return;
        }
        string status = "success";
        if(RTM_TIME < 0){
            status = "fail";
        }
        // Example: RTM_TIME = -1500 gives status "fail" and time 0, so Success and AuthFail report
        // 0 while both failure cases report -RTM_TIME = 1500.
        int time = RTM_TIME >0  ? RTM_TIME : 0;

        string url = NetApi.inst.RTM_URL;
        switch(NetApi.inst.RTM_Status){
            case NetApi.RTMSTATE.Success:
                SaveRUMData("RTM_All_Success" + Retry, url , status, time, 0, 0, string.Empty, 0L, 0L);
                break;
            case NetApi.RTMSTATE.ConnectionFail:
                // The error, and on a "_retry" pass with a positive count also the attempt count,
                // are appended to the URL field, e.g. "url;error=E;count=2".
                url = url + ";error=" + NetApi.inst.RTMError;
                if(RTM_CONNECT_COUNT > 0 && Retry == "_retry" ){
                    url = url + ";count=" + RTM_CONNECT_COUNT;
                }
                SaveRUMData("RTM_Connect_Fail" + Retry, url , status, -RTM_TIME, 0, 0, string.Empty, 0L, 0L);
                break;
            case NetApi.RTMSTATE.AuthFail:
                SaveRUMData("RTM_Auth_Fail" + Retry, url , status, time, 0, 0, string.Empty, 0L, 0L);
                break;
            case NetApi.RTMSTATE.DispatchError:
                url = url + ";error=" + NetApi.inst.RTMError;
                if(RTM_DISPATCH_COUNT > 0 && Retry == "_retry" ){
                    url = url + ";count=" + RTM_DISPATCH_COUNT;
                }
                SaveRUMData("RTM_Dispatch_Fail" + Retry, url , status, -RTM_TIME, 0, 0, string.Empty, 0L, 0L);
                break;
        }
        // Cleared in every case, including an RTM_Status not listed above.
        RTM_TIME = 0;
    }

    /// <summary>
    /// An in-game retry (set by TryReconnect) takes precedence over a ResetConnection retry; with
    /// neither set there is no suffix.
    /// </summary>
    private string Retry{
        get{
            if(_isLoseRetry){
                return "_in_game_retry";
            }else if (_isRetry){
                return "_retry";
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Always logs the error. If a server-finished job or error march data exists, it soft-restarts
    /// (lite load) with a reason such as "JobFinish|&lt;march data&gt;". Otherwise, in PVP or Pit
    /// mode, it discards the map data and forces a refresh.
    /// </summary>
    private void OnConsistentError(){
        SaveRUMData("RTM_Consistent_Error" , "EmptyURL" , "fail", 0 , 0 , 0);
        string job = JobManager.Instance.HasServerFinishedJob ? "JobFinish" : string.Empty;
        string marchData = DBManager.inst.DB_March.GetErrorMarchData();
        if(!string.IsNullOrEmpty(job) || !string.IsNullOrEmpty(marchData) ) {
            string reason = job + "|" + marchData ;
            // This is checked before RestartGame sets _showRestartPop, so only the error that
            // opens the dialog reports a RestartError.
            if(!IsReadyRestart()){
                SendRestartGameError2RUM(RestartErrorType.RTM , "Close" , reason);
            }
            RestartGame(false);
        }
        else if(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode || GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PitMode) {
            PVPMapData.MapData.Dispose(true);
            PVPSystem.Instance.Map.ForceUpdate = true;
        }
    }

    private float TIME = 4f;

    /// <summary>
    /// True from the moment any restart or quit dialog opens until Init or Dispose.
    /// </summary>
    public bool WaittingRestart
    {
        get{
            return _showRestartPop;
        }
    }

    /// <summary>
    /// 暂停检测
    /// </summary>
    public void StopMonitor()
    {
        StopCheck = true;
    }

    /// <summary>
    /// 恢复检测
    /// </summary>
    public void StartMonitor()
    {
        StopCheck = false;
    }

    private void Check(double time) {
        SendData2RUM();
        if(StopCheck){
            return;
        }
        // The negative initial last-check times force both checks on the first tick; both
        // throttles use Time.time.
        if(_networkLastCheckTime < 0 || Time.time - _networkLastCheckTime > NetworkCheckInterval) {
            _networkLastCheckTime = Time.time;

            NetWorkState state = GetNetWorkState();
            // Only transitions between NotReachable and a reachable type are acted on. A switch
            // between WIFI and CarrierData, or to None, leaves CurrentNetWork unchanged.
            if( CurrentNetWork != state ) {
                if(CurrentNetWork == NetWorkState.NotReachable && (state == NetWorkState.CarrierData || state == NetWorkState.WIFI)) {
                    // OnRecacheNetWork fires before CurrentNetWork is updated, so its handlers
                    // still see NotReachable. On a loss, OnLoseNetWork fires after the update.
                    if (OnRecacheNetWork != null) {
                        OnRecacheNetWork();
                    }
                    CurrentNetWork = state;
                    if(OnNetWorkStateChanged != null) {
                        OnNetWorkStateChanged();
                    }
                }
                else if((CurrentNetWork == NetWorkState.CarrierData || CurrentNetWork == NetWorkState.WIFI) && state == NetWorkState.NotReachable) {
                    CurrentNetWork = state;
                    if(OnLoseNetWork != null) {
                        OnLoseNetWork();
                    }
                    if(OnNetWorkStateChanged != null) {
                        OnNetWorkStateChanged();
                    }
                }
            }
        }
        if(_connectionLastCheckTime < 0 || Time.time - _connectionLastCheckTime > ConnectionCheckInterval) {
            _connectionLastCheckTime = Time.time;
            CheckNetworkState();
        }
    }

    /// <summary>
    /// Maps Unity's reachability; any value not listed falls back to None, which counts as
    /// unavailable.
    /// </summary>
    private NetWorkState GetNetWorkState()
    {
        NetWorkState state = NetWorkState.None;
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                state = NetWorkState.NotReachable;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                state = NetWorkState.CarrierData;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                state = NetWorkState.WIFI;
                break;
        }
        return state;
    }

    public enum NetWorkState
    {
        None,
        NotReachable,
        WIFI,
        CarrierData
    }

    public event Action OnLoseNetWork;
    /// <summary>
    /// Raised from RetryAgain when a retry dialog button is pressed, not when reachability is lost.
    /// </summary>
    public event Action OnLoseNetWorkHandler;
    public event Action OnRecacheNetWork;
    public event Action OnNetWorkStateChanged;
    
    private Dictionary<int, Action> _tipHandlers   = new Dictionary<int, Action>();
    /// <summary>
    /// Callbacks waiting on the current retry dialog. Each handler is kept once, and all of them
    /// run in insertion order when any button is pressed.
    /// </summary>
    private List<Action> tipsHandler = new List<Action>();
    private int tipIndex = 0;
    private int currentIndex = 0;

    /// <summary>
    /// Queues the handler even while a dialog is already open, so several failed requests share one
    /// dialog. Nothing is queued while a restart dialog is pending. An empty title or content falls
    /// back to the localized defaults.
    /// </summary>
    public void RetryTip(Action handler, string title = null, string content = null)
    {
        if(_showRestartPop) {
            return;
        }

        if(!tipsHandler.Contains(handler))
        {
            tipsHandler.Add(handler);
        }


        if(!displayTip) {
            displayTip = true;
            if(string.IsNullOrEmpty(content)) {
                content = ScriptLocalization.Get("network_error_description", true);
            }
            if(string.IsNullOrEmpty(title)) {
                title = ScriptLocalization.Get("network_error_title", true);
            }
            string rightBt = ScriptLocalization.Get("network_error_try_again_button", true);
            string title_right;
            title_right = ScriptLocalization.Get("network_error_send_feedback_button", true);
            title_right = ScriptLocalization.Get("network_error_exit_game", true);
            // Paused here and resumed in RetryAgain.
            TutorialManager.Instance.Pause();
            UIManager.inst.ShowNetErrorBox(title, content, rightBt, title_right, NetErrorBlocker.ButtonState.OK_CENTER, RetryAgain, RetryAgain, RetryAgain);
        }
    }

    private bool _showRestartPop = false;
    
    /// <summary>
    /// Only a call made while no restart or quit dialog is open has any effect. It stops polling
    /// and wires every button to a deep restart, or to a lite restart when deepLoad is false.
    /// </summary>
    public void RestartGame(string tip, bool deepLoad = true) {
        if(!_showRestartPop) {
            // With timeScale 0, Time.time stops advancing, which also freezes the Time.time-based
            // throttles in Check and CheckNetworkState.
            Time.timeScale = 0f;
            _showRestartPop = true;
            StopCheck = true;
            string content = tip;
            string bt = ScriptLocalization.Get("network_error_title", true);
            string rightBt = ScriptLocalization.Get("network_error_reestablish_connection_button", true);
            string title;
            title = ScriptLocalization.Get("network_error_send_feedback_button", true);
            TutorialManager.Instance.Pause();
            Action handler = MarkRestartGame;
            if(!deepLoad)
            {
                handler = MarkSoftRestartGame;
            }
            UIManager.inst.ShowNetErrorBox(bt, content, rightBt, title, NetErrorBlocker.ButtonState.OK_CENTER, handler, handler, handler);
        }
    }

    public void RestartGame(bool deepLoad = true) {
        string content = ScriptLocalization.Get("network_error_description", true);
        RestartGame (content, deepLoad);
    }

    /// <summary>
    /// Uses the same gate as RestartGame but leaves timeScale alone; every button ends in
    /// Application.Quit through the parameterless overload.
    /// </summary>
    public void QuitGame(string title, string tip) {
        if(!_showRestartPop) {
            _showRestartPop = true;
            StopCheck = true;
            string content = tip;
            string rightBt;
            rightBt = ScriptLocalization.Get("network_error_exit_game", true);
            TutorialManager.Instance.Pause();
            UIManager.inst.ShowNetErrorBox(title, content, rightBt, string.Empty, NetErrorBlocker.ButtonState.OK_CENTER, QuitGame, QuitGame, QuitGame);
        }
    }

    public void RestartOrQuitGame(string tip, string title = null, string leftBt = null)
    {
        if(!_showRestartPop) {
            _showRestartPop = true;
            StopCheck = true;
            string content = tip;
            if (string.IsNullOrEmpty(title))
            {
                title = ScriptLocalization.Get("network_error_title", true);
            }
            string rightBt = ScriptLocalization.Get("network_error_reestablish_connection_button", true);
            // Any non-null leftBt, even an empty one, replaces the reconnect label on the primary
            // button.
            if(leftBt != null)
            {
                rightBt = leftBt;
            }
            string bt;
            bt = ScriptLocalization.Get("network_error_exit_game", true);
            TutorialManager.Instance.Pause();
            UIManager.inst.ShowNetErrorBox(title, content, rightBt, bt, NetErrorBlocker.ButtonState.OK_CENTER, MarkRestartGame, MarkRestartGame, MarkRestartGame);
        }
    }

    /// <summary>
    /// Only marks a restart with GameEngine; the detector's own flags are not reset here.
    /// </summary>
    private void MarkRestartGame()
    {
        GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Deep);
    }

    private void MarkSoftRestartGame()
    {
        GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Lite);
    }

    /// <summary>
    /// Resumes the tutorial paused by RetryTip, notifies OnLoseNetWorkHandler, then runs every
    /// queued handler in order and empties the queue.
    /// </summary>
    private void RetryAgain() {
        TutorialManager.Instance.Resume();

        if(this.OnLoseNetWorkHandler != null) {
            this.OnLoseNetWorkHandler(); 
        }

        displayTip = false;
        if(tipsHandler.Count > 0)
        {
            for(int i=0 ; i<tipsHandler.Count ; i++)
            {
                tipsHandler[i]();
            }
            tipsHandler.Clear();
        }

    }

    private void QuitGame() {
        Application.Quit();
    }

    /// <summary>
    /// 推送连接或[侦听]初始化已经完成
    /// </summary>
    public bool ConnectionInited {
        get {
            return _connectionInited;
        }
    }
    /// <summary>
    /// Normally set through the CurrentNetWork setter.
    /// </summary>
    public bool IsNetworkAvailable {
        get {
            return _isNetworkAvailable;
        }
        set {
            if(_isNetworkAvailable != value) {
                _isNetworkAvailable = value;
            }
        }
    }

    /// <summary>
    /// Becoming available resets the reconnect count and timer, so a later drop gets a fresh three
    /// attempts.
    /// </summary>
    public bool IsConnectionAvailable {
        get {
            return _isConnectionAvailable;
        }
        set {
            if(_isConnectionAvailable != value) {
                _isConnectionAvailable = value;
                if(value) {
                    ClearReconnectInfo ();
                }
            }
        }
    }

    /// <summary>
    /// Regaining focus stamps _focusTime and asks PushManager to resync; a connection seen as
    /// unavailable within 3 s of that triggers the soft restart in CheckNetworkState. Losing focus
    /// resets the reconnect counters, and polling runs only while the app has focus.
    /// </summary>
    public void OnApplicationFocus(bool state) {
        if(state) {
            _focusTime = Now;
            if (PushManager.inst!=null)
            {
                PushManager.inst.SyncConnectionState();
            }
        } else {
            ClearReconnectInfo ();
        }
        StopCheck = !state;
    }

    /// <summary>
    /// On the first callback CanConnect becomes the opposite of state. A failed first connect lets
    /// CheckNetworkState reconnect without the grace delay; a successful one makes later drops wait
    /// startConnectTime.
    /// </summary>
    public void ConnectionCallbackHandler (bool state) {
        if(!_connectionInited) {
            CanConnect = !state;
        }
        _connectionInited = true;
        IsConnectionAvailable = state;
    }

    //retry layer
    private bool CanConnect {
        get {
            return _canReconnect;
        }set {
            _canReconnect = value;
        }
    }

    /// <summary>
    /// -1 until the app first regains focus; otherwise whole seconds taken from Now.
    /// </summary>
    private int _focusTime = -1;
    #region network control

    private bool _isRetry = false;
    private bool _isLoseRetry = false;
    private bool _isNetworkAvailable = false;
    private bool _isConnectionAvailable = false;
    /// <summary>
    /// Reconnect attempts since the last ClearReconnectInfo, limited by retryMaxCount.
    /// </summary>
    private int _reconnectCount = 0;
    private float _networkLastCheckTime = -1;
    private float _connectionLastCheckTime = -1;
    /// <summary>
    /// Time.realtimeSinceStartup of the last attempt; -1 means no attempt yet, which lets the next
    /// one run at once.
    /// </summary>
    private float _reconnectTime = -1;
    
    /// <summary>
    /// Seconds after the retry popup opens beyond which confirming restarts instead of retrying.
    /// </summary>
    private int restartTime = 120;
    /// <summary>
    /// Now at the moment the retry popup opened.
    /// </summary>
    private int loseConnectionTime = -1;
    /// <summary>
    /// Time.time when a drop was first seen; it is only set while it is still zero or below.
    /// </summary>
    private float loseConnectTime;
    

    private bool _canReconnect = true;
    private bool _connectionInited = false;

    /// <summary>
    /// Grace seconds after a drop before the first reconnect, when CanConnect is false.
    /// </summary>
    private float startConnectTime = 2;
    private int retryMaxCount = 3;

    private float _popupTime = -1f;
    private float _popupLastTime = -1f;

    public void CheckNetworkState () {
        if(_connectionInited == false) {
            return ;
        }
        if (IsConnectionAvailable == false) {
            int focusTick = -1;
            if(_focusTime > -1) {
                focusTick = Now - _focusTime;
                // Example: focus regained at Now = 200 and the connection unavailable at 201 gives
                // focusTick 1, so the handlers are removed and a lite restart is marked instead of
                // a retry.
                if (focusTick < 3 && !isKick) {
                    RemoveEventHandler();
                    GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Lite);
                    return;
                }
            }
            if(CanConnect == false) {
                if(loseConnectTime <= 0) {
                    loseConnectTime = Time.time;
                }

                //kick out and exit
                if(isKick){
                    StopCheck = true;
                    return ;
                }

                // Example: a drop is first seen at Time.time 100. The first TryReconnect runs from
                // 102, and each further attempt waits until Now is more than 50 s past the
                // previous attempt.
                if(Time.time - loseConnectTime >= startConnectTime) {
                    if (_reconnectTime <= 0  ||  (Now - _reconnectTime > 50)) {
                        TryReconnect ();
                    }
                }
            }
            else{
                if(_reconnectTime <= 0  ||  (Now - _reconnectTime > 50)) {
                    TryReconnect ();
                }
            }
        }
    }

    /// <summary>
    /// Three attempts (retryMaxCount) are allowed. The fourth call stops polling, logs a
    /// RestartError if no dialog is open yet, and opens a deep restart dialog. The count resets
    /// only through ClearReconnectInfo or OnTryReconnectConfirm.
    /// </summary>
    public void TryReconnect() {
        if(_reconnectCount < retryMaxCount) {
            Instance.SendRTMRetry2RUM(true);
            ++_reconnectCount;
            _reconnectTime = Time.realtimeSinceStartup;
            _isLoseRetry = true;
            GameEngine.Instance.ChatManager.ReConnect ();
        } else {
            StopCheck = true;
            if(!IsReadyRestart())
            {
                SendRestartGameError2RUM(RestartErrorType.RTM , "Retry" , string.Empty);
            }
            RestartGame (true);
        }
    }

    public void ClearReconnectInfo() {
        _reconnectCount = 0;
        _reconnectTime = -1;
    }

    /// <summary>
    /// Same flag as WaittingRestart.
    /// </summary>
    public bool IsReadyRestart()
    {
        return _showRestartPop;
    }

    private bool _showReConnectRTMPop = false;
    /// <summary>
    /// Records when the popup opened so OnTryReconnectConfirm can apply restartTime. Two of the
    /// three callbacks retry, and one marks a deep restart.
    /// </summary>
    void ShowRetryConnectRTMPopup() {
        if(!_showReConnectRTMPop ) {
            loseConnectionTime = Now;
            _showReConnectRTMPop = true;
            StopCheck = true;
            string content = ScriptLocalization.Get("network_error_description", true);
            string bt = ScriptLocalization.Get("network_error_title", true);
            string rightBt = ScriptLocalization.Get("network_error_try_again_button", true);
            string title;
            title = ScriptLocalization.Get("network_error_send_feedback_button", true);
            TutorialManager.Instance.Pause();
            UIManager.inst.ShowNetErrorBox (bt, content, rightBt, title, NetErrorBlocker.ButtonState.YES_LEFT | NetErrorBlocker.ButtonState.NO_RIGHT, OnTryReconnectConfirm, MarkRestartGame, OnTryReconnectConfirm);
        }
    }
    /// <summary>
    /// Whole seconds since startup, unaffected by timeScale; for example, 12.9 s gives 12.
    /// </summary>
    private int Now{
        get{
            return (int)Time.realtimeSinceStartup;
        }
    }
    
    private void OnTryReconnectConfirm()
    {
        // Example: the popup opened at 300 and is confirmed at 450; 150 > 120, so a deep restart
        // is marked instead of another round of three attempts.
        if (Now - loseConnectionTime > restartTime)
        {
            StopCheck = true;
            MarkRestartGame();
        }
        else
        {
            _reconnectCount = 0;
            _showReConnectRTMPop = false;
            StopCheck = false;
            TryReconnect();
        }
    }
    #endregion

    /// <summary>
    /// Appended to RestartError reports with ToString, so renaming a member changes the reported
    /// text.
    /// </summary>
    public enum RestartErrorType{
        SDK,
        Bundle,
        RTM,
        RTM_Consistent_Error,
        Request,
        ServerError,
        Loading,
        Maintenance,
        Other,
        Job,
        LoadAsset,
        ConfigParse,
        CN37_login,
        CheckSessionError,
        Logout_Start,
        Logout_Fail,
        Logout_Finish
    }

    #region RUM

    /// <summary>
    /// Shared by both SaveRUMData overloads; entries are flushed in FIFO order ahead of the next
    /// record that can be sent.
    /// </summary>
    private Queue<RUMInfo> caches = new Queue<RUMInfo>();
    public void SaveRUMData(string action, string httpUrl, string httpStatus, int httpLatency, int requestSize, int responseSize, string requestId, long sendTime, long receviceTime)
    {
        if(httpStatus == null) {
            return;
        }
        // Load-test sessions get "_pztest" on the action; the six-argument overload does not add
        // it.
        if(NetApi.inst.PZTest == "1" )
        {
            action += "_pztest";
        }
        RUMInfo info;
        // Sending needs both the SDK and the player's city, because the kingdom K of the city
        // location is sent as the server id. Flushed entries are sent with the current player and
        // kingdom.
        if(FunplusSdk.Instance.IsSdkInstalled() && PlayerData.inst.playerCityData != null) {
            Coordinate coord = PlayerData.inst.playerCityData.cityLocation;
            string id = coord.K.ToString();
            string playerId = AccountManager.Instance.FunplusID;
            while(caches.Count > 0) {
                info = caches.Dequeue();
                if(info != null) {
                    FunplusRum.GetIntance().TraceServiceMonitoring(info.action, info.httpUrl, info.httpStatus, info.httpLatency, info.requestSize, info.responseSize, playerId, info.requestId, id, info.sendTime, info.receiveTime);
                }
            }
            // The reachability state is appended only to the new record here; queued records got
            // theirs when they were saved.
            httpUrl = httpUrl + "\\CurrentNetWork=" + CurrentNetWork.ToString();
            FunplusRum.GetIntance().TraceServiceMonitoring(action, httpUrl, httpStatus, httpLatency, requestSize, responseSize, playerId, requestId, id, sendTime,receviceTime);
        }
        else
        {
            info = new RUMInfo();
            info.action = action;
            info.httpUrl = httpUrl;
            info.httpUrl = info.httpUrl + "\\CurrentNetWork=" + CurrentNetWork.ToString();
            info.httpStatus = httpStatus;
            info.httpLatency = httpLatency;
            info.requestSize = requestSize;
            info.responseSize = responseSize;
            info.receiveTime = receviceTime;
            info.requestId = requestId;
            info.sendTime = sendTime;
            caches.Enqueue(info);
        }
    }
    public void Send37LoginError2RUM(string reason ) {
        string action = "37Login";
        string httpUrl =reason ;
        string httpStatus = "fail" ;
      
        SaveRUMData(action, httpUrl, httpStatus, 0, 0, 0);
    }

    /// <summary>
    /// Example: errorDetail "", type RTM, subType "Retry" gives "EmptyURL_RTM_Retry", to which
    /// SaveRUMData then appends "\CurrentNetWork=WIFI".
    /// </summary>
    public void SendRestartGameError2RUM(RestartErrorType type , string subType = "" , string errorDetail = ""){
        string action = "RestartError";
        string httpUrl =errorDetail;
        if(string.IsNullOrEmpty(httpUrl)){
            httpUrl = "EmptyURL";
        }
        httpUrl = httpUrl + "_" + type.ToString();
        if(!string.IsNullOrEmpty(subType)){
            httpUrl = httpUrl + "_" + subType;
        }
     
        string httpStatus = "fail" ;
        SaveRUMData(action, httpUrl, httpStatus, 0, 0, 0);
    }
    
    /// <summary>
    /// Logs every call, appends reachability before deciding, and needs only the SDK to send.
    /// Queued entries, including those saved by the nine-argument overload, are flushed through the
    /// shorter call, which carries no ids or times.
    /// </summary>
    public void SaveRUMData(string action, string httpUrl, string httpStatus, int httpLatency, int requestSize, int responseSize)
    {
        D.warn("SaveRUMData action=" + action);
        if(httpStatus == null) {
            return;
        }
        httpUrl = httpUrl + "\\CurrentNetWork=" + CurrentNetWork.ToString();
        RUMInfo info;
        if(FunplusSdk.Instance.IsSdkInstalled()) {
            while(caches.Count > 0) {
                info = caches.Dequeue();
                if(info != null) {
                    FunplusRum.GetIntance().TraceServiceMonitoring(info.action, info.httpUrl, info.httpStatus, info.httpLatency, info.requestSize, info.responseSize);
                }
            }
            FunplusRum.GetIntance().TraceServiceMonitoring(action, httpUrl, httpStatus, httpLatency, requestSize, responseSize);
        } else {
            info = new RUMInfo();
            info.action = action;
            info.httpUrl = httpUrl;
            info.httpStatus = httpStatus;
            info.httpLatency = httpLatency;
            info.requestSize = requestSize;
            info.responseSize = responseSize;
            caches.Enqueue(info);
        }
    }
    #endregion

    #region  BI
    private Queue<BIInfo> bicaches = new Queue<BIInfo>();
    /// <summary>
    /// Same buffering as RUM: events wait in bicaches until the SDK is installed, then go out in
    /// order before the new one.
    /// </summary>
    public void PushBI(string eventName, string json)
    {
        BIInfo info = null;
        if (FunplusSdk.Instance.IsSdkInstalled())
        {
            while (bicaches.Count > 0)
            {
                info = bicaches.Dequeue();
                if (info != null)
                {
                    FunplusBi.Instance.TraceEvent(info.eventName, info.content);
                }
            }
            FunplusBi.Instance.TraceEvent(eventName, json);
        }
        else {
            info = new BIInfo();
            info.eventName = eventName;
            info.content = json;
            bicaches.Enqueue(info);
        }
    }

    #endregion
}
