/*
 * Provides the shared lifecycle for loading steps. OnEnter takes a loader batch from LoaderManager
 * when NeedLoad is set, subscribes to its per-file and finished events, restarts a stopwatch and
 * calls the overridable Prepare. Per-file results set IsFail, and the batch-finished handler
 * offers a retry prompt when the step failed and CanRetry is set. Server replies are decoded into
 * a Hashtable whose "ok" code selects a handler that either accepts the reply or shows a
 * maintenance, data-error, ban or session dialog. Finish unsubscribes, records elapsed time, sends
 * analytics outside the editor and drops the batch; Dispose marks the state destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class LoadBaseState : IState {
    /// <summary>
    /// The first occurrence of this marker in a path makes WriteFile treat the bytes as LZMA data
    /// and cut the output path just before it.
    /// </summary>
    private const string ZIP_MARK = ".zip";
    #region exception0
    public const int EXCEPTION_0_MAX_COUNT = 10;
    public const int EXCEPTION_0_DEFAULT = 0;
    public const int EXCEPTION_0_WITHOUT_POPUP = 1;
    #endregion
    /// <summary>
    /// Key/value pair serialized into the analytics payload that PushBI builds.
    /// </summary>
    public class BIStep
    {
        public string value;
        public string key = "loading_step";
    }

    /// <summary>
    /// Analytics payload with three steps: PushBI puts the load step in d_c1, the phase tip in d_c2
    /// and the elapsed time in d_c3.
    /// </summary>
    public class BIDataFormat
    {
        public BIStep d_c1;
        public BIStep d_c2;
        public BIStep d_c3;
    }

    /// <summary>
    /// Stays empty, so the base Key returns an empty string; subclasses override Key with their own
    /// name.
    /// </summary>
    private string key = string.Empty;
    /// <summary>
    /// Defaults to true, so ShowRetry prompts on failure unless CanRetry is cleared.
    /// </summary>
    private bool _canRetry = true;
    private long elapseTime;
    private bool isDestroy;
    protected LoaderBatch batch;
    private bool needLoad = true;
    /// <summary>
    /// Measures the time from OnEnter to Finish, which is stored in ElapseTime and sent by PushBI.
    /// </summary>
    private Stopwatch watch = new Stopwatch();
    /// <summary>
    /// The step number is kept in CurrentLoadStep and reported as the first field of the analytics
    /// payload.
    /// </summary>
    public LoadBaseState(int step)
    {
        CurrentLoadStep = step;
    }

    public virtual string Key
    {
        get { return key; }
    }

    public Hashtable Data { get; set; }

    protected Preloader Preloader
    {
        get { return Preloader.inst; }
    }

    /// <summary>
    /// Used as RetryMaxTime for each LoaderInfo that GetLoaderInfo builds.
    /// </summary>
    private static int RetryTime
    {
        get { return 30; }
    }
    public int CurrentLoadStep
    {
        get;
        set;
    }

    /// <summary>
    /// Takes a pooled LoaderInfo from LoaderManager and sets the action, URL, normal file type, a
    /// timeout of 5, and auto-retry limited by RetryTime.
    /// </summary>
    protected LoaderInfo GetLoaderInfo(string action, string apiUrl)
    {
        LoaderInfo info = LoaderManager.inst.PopInfo();
        info.Action = action;
        info.AutoRetry = true;
        info.RetryMaxTime = RetryTime;
        info.URL = apiUrl;
        info.Type = LoaderInfo.FileType.Normal;
        info.TimeOut = 5;
        return info;
    }

    public void OnEnter()
    {
        // A batch is taken only when this step loads files and none is held yet. Finish sets batch
        // to null, so entering again after Finish takes a fresh batch. Entering again without
        // Finish keeps the old batch and its handlers.
        if (NeedLoad && batch == null)
        {
            batch = LoaderManager.inst.PopBatch();
            AddEventHandler();
        }
        // Reset comes before Start so the timer counts only this entry.
        watch.Reset();
        watch.Start();
        // Prepare runs last, so overrides can use the batch and handlers set up above.
        Prepare();
    }

    protected virtual void Prepare()
    {
        // The base only sets the splash bar for this phase to zero; the overrides call it first
        // and then queue their own work.
        RefreshProgress(0f);
    }

    protected virtual bool NeedLoad
    {
        get { return needLoad; }
        set { needLoad = value; }
    }

    /// <summary>
    /// ResetBatch and RetryLoad unhook the old batch before they call this, so only the current
    /// batch calls back into this state.
    /// </summary>
    protected void AddEventHandler()
    {
        if (batch != null)
        {
            batch.processEvent += OnOneFileDone;
            batch.finishedEvent += OnAllFileFinish;
        }
    }

    /// <summary>
    /// Unhooking must happen before the swap, because RemoveEventHandler only reaches the batch
    /// held at that moment.
    /// </summary>
    protected void ResetBatch()
    {
        RemoveEventHandler();
        batch = LoaderManager.inst.PopBatch();
        AddEventHandler();
    }

    protected virtual void OnOneFileDone(LoaderInfo info)
    {
        if (!string.IsNullOrEmpty(info.ErrorMsg))
        {
            D.warn("[Loading Error]:" + info.ErrorMsg + " Action =" + info.Action);
        }
        // IsFail is overwritten for each file, so ShowRetry sees the outcome of the last file
        // reported.
        IsFail = !CheckIsSuccess(info.ResData);
    }

    /// <summary>
    /// Default success test: any non-null payload counts, even an empty array.
    /// </summary>
    protected virtual bool CheckIsSuccess(byte[] ResData)
    {
        if (ResData == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Decodes the response with Encryptor and parses it as JSON. If the result is not a Hashtable,
    /// the overload receives null and returns false.
    /// </summary>
    protected bool CheckResult(LoaderInfo info)
    {
        string json = Encryptor.LoaderDecode(info);
        Hashtable ht = Utils.Json2Object(json, true) as Hashtable;
        return CheckResult(ht, info);
    }

    /// <summary>
    /// Only codes "0" and "1" return true. Code "6" marks a deep restart and then leaves the switch
    /// to return false, as do unknown codes and replies without "ok". The other codes show a dialog
    /// and return false, so callers see a failure.
    /// </summary>
    bool CheckResult(Hashtable ht, LoaderInfo info)
    {
        if (ht != null && ht.ContainsKey("ok"))
        {
            LoginErrDialog.LoginErrLog(string.Format("Code {0}", ht["ok"].ToString()));
            switch (ht["ok"].ToString())
            {
                case "0":
                    return HandleException0(ht);
                case "1":
                    return HandleException1(ht);
                case "2":
                    return HandleException2(ht);
                case "3":
                    return HandleException3(info.Action, ht);
                case "4":
                    return HandleException4(info.Action, ht);
                case "5":
                    return HandleBanAccount(ht);
                case "6":
                    GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Deep);
                    break;
                case "7":
                    return HandleException7(ht);
            }
        }
        return false;
    }
    /// <summary>
    /// 登录过期，请求loading/info失败
    /// </summary>
    private bool HandleException7(Hashtable ht) {
        // Fallback text sent to monitoring when the reply has no msg field.
        string errorMessage = "check session fail";
        if (ht.ContainsKey("msg"))
        {
            errorMessage = ht["msg"].ToString();
        }

        string title = I2.Loc.ScriptLocalization.Get("data_error_title", true);
        string message = I2.Loc.ScriptLocalization.Get("data_error_sync_description", true);

        if (!NetWorkDetector.Instance.IsReadyRestart())
            NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.CheckSessionError, "call init", errorMessage);

        string retry = I2.Loc.ScriptLocalization.Get("network_error_reestablish_connection_button", true);
        string cannel = I2.Loc.ScriptLocalization.Get("network_error_exit_game", true);
        // All three button callbacks log the account out, so every choice in this dialog ends the
        // session.
        UI.UIManager.inst.ShowNetErrorBox(title, message, retry, cannel, NetErrorBlocker.ButtonState.OK_CENTER, OnLogOutHandler, OnLogOutHandler, OnLogOutHandler);

        return false;
    }

    private void OnLogOutHandler()
    {
        AccountManager.Instance.LogoutNow();
    }

    /// <summary>
    /// Codes 0 and 1 accept the reply without reading it.
    /// </summary>
    private bool HandleException0(Hashtable ht)
    {
        return true;
    }

    private bool HandleException1(Hashtable ht)
    {
        return true;
    }

    /// <summary>
    /// Server maintenance: msg is read as a Unix time in seconds. If msg is absent or can't be
    /// parsed, seconds stays 0, and null title, message and button text go to RestartOrQuitGame.
    /// </summary>
    private bool HandleException2(Hashtable ht)
    {
        Dictionary<string, string> replace = new Dictionary<string, string>();
        Int64 seconds = 0;
        if (ht.ContainsKey("msg"))
        {
            string invalidUntil = ht["msg"].ToString();
            Int64.TryParse(invalidUntil, out seconds);
        }

        int distance = 0;
        string title = null;
        string message = null;
        string buttonTitle = null;
        // Whichever branch runs below, the last lines of this block overwrite title, message and
        // buttonTitle with the start-date text, so only that text reaches the dialog.
        if (seconds > 0)
        {
            // Minutes are rounded up. A start 125 seconds ahead gives 125 / 60 = 2 with remainder
            // 5, so 3 is shown.
            distance = (int)(seconds - Utils.ClientSideUnixUTCSeconds);
            if (distance > 0)
            {
                var distanceMinutes = distance / 60;
                if (distance % 60 > 0)
                    distanceMinutes++;
                replace.Add("0", distanceMinutes.ToString());
            }
            title = I2.Loc.ScriptLocalization.Get("server_maintenance_time_title", true);
            message = I2.Loc.ScriptLocalization.GetWithPara("server_maintenance_time_description", replace, true);
            // A start time that is now or in the past is made positive and rounded up the same
            // way, so 30 seconds ago gives 0 with remainder 30, shown as 1.
            if (distance <= 0)
            {
                distance = Mathf.Abs(distance);
                var distanceMinutes = distance / 60;
                if (distance % 60 > 0)
                {
                    distanceMinutes++;
                }
                replace.Clear();
                replace.Add("0", distanceMinutes.ToString());
                message = I2.Loc.ScriptLocalization.GetWithPara("toast_server_not_open_yet", replace, true);
                buttonTitle = I2.Loc.ScriptLocalization.Get("event_server_ready_login", true);
            }
            // The month, the day and the short-time ("t") string fill placeholders 0, 1 and 2 of
            // the start-date message.
            DateTime startDate = Utils.ServerTime2DateTime(seconds);
            replace.Clear();
            replace.Add("0", startDate.Month.ToString());
            replace.Add("1", startDate.Day.ToString());
            replace.Add("2", startDate.ToString("t"));
            title = I2.Loc.ScriptLocalization.Get("server_maintenance_time_title", true);
            message = I2.Loc.ScriptLocalization.GetWithPara("load_event_37wan_start_date", replace, true);
            buttonTitle = null;
        }
        #region 服务器维护提示从loadingInfo接口解析
        // When payload has no loadingAnnounce, the announcement is cleared. When payload itself is
        // missing, the earlier announcement is kept; HandleBanAccount reads it later.
        if (ht.ContainsKey("payload") && ht["payload"] != null)
        {
            Hashtable payload = ht["payload"] as Hashtable;
            if (payload.ContainsKey("loadingAnnounce") && payload["loadingAnnounce"] != null)
            {
                string loadingAnnounce = payload["loadingAnnounce"].ToString();
                GameLoadingAnnouncementPayload.Instance.AnnouncementContent = loadingAnnounce;
            }
            else
            {
                GameLoadingAnnouncementPayload.Instance.AnnouncementContent = null;
            }
        }
        #endregion  服务器维护提示从loadingInfo接口解析
        if (!NetWorkDetector.Instance.IsReadyRestart())
            NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.Loading, "Maintenance", string.Empty);

        NetWorkDetector.Instance.RestartOrQuitGame(message, title, buttonTitle);
        Utils.HideNetErrorWindowBlocker();
        return false;
    }

    /// <summary>
    /// Codes 3 and 4 send the action and server message to monitoring, then offer restart or quit
    /// with the generic data-error text.
    /// </summary>
    private bool HandleException3(string action, Hashtable ht)
    {
        var sMsg = "server msg = ";
        if (ht.ContainsKey("msg"))
        {
            sMsg = ht["msg"].ToString();
        }
        string title = I2.Loc.ScriptLocalization.Get("data_error_title", true);
        string message = I2.Loc.ScriptLocalization.Get("data_error_sync_description", true);

        if (!NetWorkDetector.Instance.IsReadyRestart())
            NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.ServerError, action, sMsg);

        NetWorkDetector.Instance.RestartOrQuitGame(message, title, null);
        Utils.HideNetErrorWindowBlocker();
        return false;
    }

    /// <summary>
    /// Handled the same way as code 3.
    /// </summary>
    private bool HandleException4(string action, Hashtable ht)
    {
        var sMsg = "server msg = ";
        if (ht.ContainsKey("msg"))
        {
            sMsg = ht["msg"].ToString();
        }
        string title = I2.Loc.ScriptLocalization.Get("data_error_title", true);
        string message = I2.Loc.ScriptLocalization.Get("data_error_sync_description", true);

        if (!NetWorkDetector.Instance.IsReadyRestart())
            NetWorkDetector.Instance.SendRestartGameError2RUM(NetWorkDetector.RestartErrorType.ServerError, action, sMsg);

        NetWorkDetector.Instance.RestartOrQuitGame(message, title, null);
        Utils.HideNetErrorWindowBlocker();
        return false;
    }

    /// <summary>
    /// Loads three basic bundles before the popup opens. reason and end_time must be numeric
    /// strings, because int.Parse throws on null or non-numeric text.
    /// </summary>
    private bool HandleBanAccount(Hashtable ht) {
        LoginErrDialog.LoginErrLog("HandleBanAccount");
        BundleManager.Instance.LoadBasicBundle("static+basic_common");
        BundleManager.Instance.LoadBasicBundle("static+basic_gui2");
        BundleManager.Instance.LoadBasicBundle("static+scene_ui");

        string username = ht["msg"] as string;
        int reason = int.Parse(ht["reason"] as string);
        int timestamp = int.Parse(ht["end_time"] as string);
        LoginErrDialog.LoginErrLog(string.Format("Ban Username {0}, reason {1}, unban timestamp {2}", username, reason, timestamp));
        if (ht.ContainsKey("service_37"))
        {
            TorlaZoSdkManager.Instance.Service37Url = ht["service_37"] as string;
        }
        UI.Popup popup = UI.UIManager.inst.OpenPopup("Account/LoginErrPopup", new LoginErrDialog.Parameter() { username = username, reason = reason, timestamp = timestamp });
        // A non-null announcement stored by HandleException2 turns off the popup's z_Blocker
        // child.
        if (GameLoadingAnnouncementPayload.Instance.AnnouncementContent != null)
        {
            var mask = popup.transform.FindChild("z_Blocker");
            if (mask != null)
                mask.gameObject.SetActive(false);
        }

        return false;
    }

    /// <summary>
    /// Base reaction to a finished batch; LoadConfigFilesState overrides it to run its own retry
    /// check instead.
    /// </summary>
    protected virtual void OnAllFileFinish(LoaderBatch info)
    {
        ShowRetry();
    }

    /// <summary>
    /// The prompt appears only for a failed step that allows retries. Its button calls Retry, which
    /// does nothing in the base class.
    /// </summary>
    protected void ShowRetry()
    {
        if (IsFail && CanRetry)
        {
            string title = I2.Loc.ScriptLocalization.Get("data_error_title", true);
            string message = I2.Loc.ScriptLocalization.Get("data_error_loading1_description", true);

            NetWorkDetector.Instance.RetryTip(Retry, title, message);
            Utils.HideNetErrorWindowBlocker();
        }
    }

    protected void RemoveEventHandler()
    {
        if (batch != null)
        {
            batch.processEvent -= OnOneFileDone;
            batch.finishedEvent -= OnAllFileFinish;
        }
    }

    protected virtual SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.None; }
    }

    protected void RefreshProgress()
    {
        GameEngine.Instance.iTweenValue = SplashDataConfig.GetValue(CurrentPhase);
        Preloader.SplashScreen(SplashDataConfig.GetTipFromPhaseKey(CurrentPhase), SplashDataConfig.GetValue(CurrentPhase));
    }

    protected virtual void RefreshProgress(float value)
    {
        Preloader.SplashScreen(SplashDataConfig.GetTipFromPhaseKey(CurrentPhase), SplashDataConfig.GetValue(CurrentPhase) * value);
    }

    protected bool IsFail
    {
        get;
        set;
    }

    protected bool CanRetry
    {
        get
        {
            return _canRetry;
        }
        set
        {
            _canRetry = value;
        }
    }

    protected virtual void Retry()
    {

    }

    /// <summary>
    /// Unhooks from the batch, stores elapsed milliseconds and sends analytics outside the editor.
    /// batch is cleared last, so the next OnEnter takes a new one.
    /// </summary>
    protected virtual void Finish()
    {
        RemoveEventHandler();
        ElapseTime = watch.ElapsedMilliseconds;
        if (!UnityEngine.Application.isEditor)
            PushBI();

        watch.Stop();
        batch = null;
    }

    /// <summary>
    /// Marks the state destroyed after subclass cleanup. Both Finish overrides here return early
    /// once IsDestroy is set, so late events cannot finish a disposed state.
    /// </summary>
    public void Dispose()
    {
        RemoveEventHandler();
        if (Data != null)
            Data = null;
        OnDispose();
        isDestroy = true;

    }

    protected virtual void OnDispose()
    {

    }

    public bool IsDestroy
    {
        get { return isDestroy; }
    }

    /// <summary>
    /// WriteFileSuccess is cleared first and set only after a full write, so it shows the outcome
    /// of the latest call.
    /// </summary>
    protected void WriteFile(string path, byte[] bytes)
    {
        WriteFileSuccess = false;
        try
        {
            // The bytes are first written as they are, then LZMA-decoded to the path cut at the
            // first ".zip" ("cfg/a.zip" becomes "cfg/a"), and then the compressed file is deleted.
            if (path.Contains(ZIP_MARK))
            {
                Utils.WriteFile(path, bytes);
                string unzippedPath = path.Substring(0, path.IndexOf(ZIP_MARK));
                SevenZip.Compression.LZMA.Decoder coder = new SevenZip.Compression.LZMA.Decoder();
                FileStream inFile = new FileStream(path, FileMode.Open);
                FileStream outFile = new FileStream(unzippedPath, FileMode.Create);
                // LZMA header: 5 bytes of decoder properties, then an 8-byte uncompressed length
                // read with BitConverter, which tells Code how many bytes to produce.
                byte[] properties = new byte[5];
                inFile.Read(properties, 0, 5);
                byte[] fileLengthBytes = new byte[8];
                inFile.Read(fileLengthBytes, 0, 8);
                Int64 fileLength = System.BitConverter.ToInt64(fileLengthBytes, 0);
                coder.SetDecoderProperties(properties);
                coder.Code(inFile, outFile, inFile.Length, fileLength, null);
                outFile.Flush();
                outFile.Close();
                inFile.Close();
                File.Delete(path);
                WriteFileSuccess = true;
            }
            else
            {
                Utils.WriteFile(path, bytes);
                WriteFileSuccess = true;
            }
        }
        catch (System.IO.IOException)
        {
            WriteFileSuccess = false;
            WriteException();
        }
    }

    protected bool WriteFileSuccess { get; set; }

    protected void WriteException()
    {
        string title = I2.Loc.ScriptLocalization.Get("insufficient_space_title", true);
        string message = I2.Loc.ScriptLocalization.Get("insufficient_space_description", true);
        NetWorkDetector.Instance.QuitGame(title, message);
    }

    public void OnProcess()
    {

    }

    protected long ElapseTime
    {
        get { return elapseTime; }
        set { elapseTime = value; }
    }

    /// <summary>
    /// Sends the three steps as JSON under the "loading" event; ElapseTime must be set first, as
    /// Finish does.
    /// </summary>
    protected void PushBI()
    {
        BIStep b1 = new BIStep();
        b1.value = CurrentLoadStep.ToString();
        b1.key = "loading_step";
        BIStep b2 = new BIStep();
        b2.value = ElapseTime.ToString();
        b2.key = "elapse_time";
        BIStep b3 = new BIStep();
        b3.value = SplashDataConfig.GetTipFromPhaseKey(CurrentPhase);
        b3.key = "loading_step";
        BIDataFormat biData = new BIDataFormat();
        biData.d_c1 = b1;
        biData.d_c2 = b3;
        biData.d_c3 = b2;
        var payload = Utils.Object2Json(biData);
        NetWorkDetector.Instance.PushBI("loading", payload);
    }

    /// <summary>
    /// Unhooks the batch and runs subclass cleanup, but unlike Dispose it does not mark the state
    /// destroyed.
    /// </summary>
    public void OnExit()
    {
        RemoveEventHandler();
        OnDispose();
    }
}
