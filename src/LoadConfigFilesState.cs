/*
 * Downloads configuration files whose version differs from the local record or whose local copy is
 * missing, and saves them. Prepare queues those names in the batch that OnEnter took, and hooks a
 * per-frame update that eases the splash bar and finishes once every queued file is saved. Each
 * file that has data updates the local version table, is checked for a closing brace and is then
 * written. Failures are requested again through an AutoRetryTask, with a prompt when that task
 * ends. Finish writes the version list, the version marker and, unless restarting, the manifest,
 * then notifies Preloader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadConfigFilesState : LoadBaseState {
    private const string ZIP_MARK = ".zip";
    private Dictionary<string, byte[]> configs = new Dictionary<string, byte[]>();
    /// <summary>
    /// Names requested and not yet answered; replies for any other action are ignored.
    /// </summary>
    private List<string> configNames = new List<string>();
    private int COMPLETE_COUNT = 0;
    private int current;
    /// <summary>
    /// Names to request again in the next RetryLoad.
    /// </summary>
    private List<string> failNames = new List<string>();
    private bool pause;
    private int startTime;
    /// <summary>
    /// Number of files LoadConfig queued. Retries don't add to it, so COMPLETE_COUNT reaching it
    /// means every file was saved.
    /// </summary>
    private int total = 0;
    private int taskId = -1;
    public LoadConfigFilesState(int step)
        : base(step) {
    }

    public int completecount {
        get {
            return COMPLETE_COUNT;
        }
        set {
            COMPLETE_COUNT = value;
        }
    }

    protected override SplashDataConfig.Phase CurrentPhase {
        get { return SplashDataConfig.Phase.LoadConfigFiles; }
    }

    public override string Key {
        get { return "LoadConfigFilesState"; }
    }

    /// <summary>
    /// A config is skipped when the local and remote versions match and the local file exists. Any
    /// other config is added to the batch that OnEnter took. The batch is submitted even when it is
    /// empty.
    /// </summary>
    private void LoadConfig() {
        string name = null;
        IDictionaryEnumerator iter = Preloader._remoteConfigVerHt.GetEnumerator();
        configNames.Clear();
        while (iter.MoveNext()) {
            name = iter.Key.ToString();
            if (Preloader._localConfigVerHt.ContainsKey(name) &&
                Preloader._localConfigVerHt[name].Equals(Preloader._remoteConfigVerHt[name]) &&
                Utils.CheckFile(NetApi.inst.BuildLocalPath(name))) {
            }
            else {
                total++;
                LoaderInfo li = GetLoaderInfo(name, NetApi.inst.BuildConfigUrl(name));
                batch.AddConfig(name, NetApi.inst.BuildConfigUrl(name), null, false);
                configNames.Add(name);
            }
        }
        LoaderManager.inst.Add(batch, false, false);
    }


    private void RefreshCurrentProgress() {
        // currentValue falls as files complete. With 3 of 10 done it is 0.7, which places progress
        // 70% of the way from the LoadPreUI value to this phase's value, capped there.
        float currentValue = 1 - (float)COMPLETE_COUNT / total;
        float sstart = SplashDataConfig.GetValue(SplashDataConfig.Phase.LoadPreUI);
        float sEnd = SplashDataConfig.GetValue(CurrentPhase);
        float progress = sstart + (sEnd - sstart) * currentValue;
        float max = SplashDataConfig.GetValue(CurrentPhase);
        if (progress > max) {
            progress = max;
        }
        RefreshProgress(progress);
    }

    protected override void RefreshProgress(float value) {
        string tip = string.Empty;
        if (total > 0) {
            tip = string.Format(" {0}/{1}", COMPLETE_COUNT, total);
        }
        Preloader.SplashScreen(SplashDataConfig.GetTipFromPhaseKey(CurrentPhase) + tip, SplashDataConfig.GetValue(CurrentPhase) * value);
    }

    protected override void Prepare() {
        base.Prepare();
        LoadConfig();
        Oscillator.Instance.updateEvent += UpdateEventHandler;
    }

    /// <summary>
    /// Finishing needs every queued file counted and the latest write to have succeeded, or nothing
    /// to load at all.
    /// </summary>
    private void UpdateEventHandler(double t) {
        StartProgressTween();
        if (configNames == null) {
            return;
        }
        if (COMPLETE_COUNT == total) {
            if (WriteFileSuccess || total == 0)
                Finish();
        }
    }

    private void StartProgressTween() {
        float ivalue = SplashDataConfig.GetValue(CurrentPhase);
        GameEngine.Instance.iTweenValue = Mathf.Lerp(GameEngine.Instance.iTweenValue, ivalue, 0.02f);
        RefreshProgress(GameEngine.Instance.iTweenValue);
    }

    protected override void OnOneFileDone(LoaderInfo info) {
        base.OnOneFileDone(info);
        if (configNames.IndexOf(info.Action) == -1) {
            return;
        }
        string name = null;
        configNames.Remove(info.Action);
        // The version is recorded only for responses that have data; a null response goes to the
        // retry list.
        if (info.ResData != null) {
            Preloader._localConfigVerHt[info.Action] = Preloader._remoteConfigVerHt[info.Action];
            InfoData infoData = new InfoData();
            infoData.url = info.Action;
            infoData.data = info.ResData;
            ParseConfig(infoData);
        }
        else {
            failNames.Add(info.Action);
        }
        RefreshCurrentProgress();
    }

    /// <summary>
    /// TrimEnd with an empty array strips trailing whitespace, so a body ending in "}\n" passes.
    /// Any other ending puts the file on the retry list instead of saving it.
    /// </summary>
    private void ParseConfig(System.Object li) {
        InfoData data = li as InfoData;
        string s = System.Text.Encoding.UTF8.GetString(data.data);
        s = s.TrimEnd(new char[0]);
        if (s.EndsWith("}")) {
            WriteFile(NetApi.inst.BuildLocalPath(data.url), data.data);
            COMPLETE_COUNT++;
        }
        else {
            failNames.Add(data.url);
        }
    }


    /// <summary>
    /// Saves the updated local version table and NetApi's config version next to the downloaded
    /// files.
    /// </summary>
    private void WriteConfigVerList() {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(Utils.Object2Json(Preloader._localConfigVerHt));
        WriteFile(NetApi.inst.BuildLocalPath("ConfigVersionList.json"), bytes);
        WriteFile(NetApi.inst.BuildLocalPath("local_config_version"), System.Text.Encoding.UTF8.GetBytes(NetApi.inst.ConfigFilesVersion));
    }

    protected override void Retry() {
        pause = false;
        RetryLoad();
    }

    /// <summary>
    /// Does nothing after Dispose. It stops the retry task, writes the version files and manifest,
    /// unhooks the frame update and then notifies Preloader.
    /// </summary>
    protected override void Finish() {
        if (IsDestroy) {
            return;
        }
        TaskManager.Instance.SetAutoRetryTask(taskId, true);
        taskId = -1;
        base.Finish();
        RefreshProgress();
        WriteConfigVerList();
        WriteManifest();
        if (Oscillator.IsAvailable) {
            Oscillator.Instance.updateEvent -= UpdateEventHandler;
        }
        Preloader.OnLoadConfigFilesFinish();
    }

    protected override void OnDispose() {
        if (Oscillator.IsAvailable) {
            Oscillator.Instance.updateEvent -= UpdateEventHandler;
        }
    }

    private void WriteManifest() {
        // Write manifest
        if (!Preloader.IsRestart) {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(Utils.Object2Json(NetApi.inst.Manifest));
            WriteFile(NetApi.inst.BuildLocalPath("manifest"), data);
        }
    }

    /// <summary>
    /// Runs when a batch finishes. The first failure starts an AutoRetryTask running RetryLoad.
    /// When the task reports finished, the loop pauses and ShowRetry offers a manual retry through
    /// Retry, if IsFail is set.
    /// </summary>
    private void CheckFailList() {
        if (pause) {
            return;
        }
        if (failNames.Count > 0) {
            if (taskId < 0) {
                AutoRetryTask task = new AutoRetryTask();
                task.ExecuteHandler = RetryLoad;
                taskId = TaskManager.Instance.Execute(task);
            }
            else {
                TaskManager.Instance.SetAutoRetryTask(taskId, false);
            }
            bool isFinish = TaskManager.Instance.IsFinish(taskId);
            if (isFinish) {
                taskId = -1;
                pause = true;
                ShowRetry();

            }
        }
    }

    protected override void OnAllFileFinish(LoaderBatch info) {
        CheckFailList();
    }

    /// <summary>
    /// Unhooks the old batch so its events stop reaching this state. It then requests each failed
    /// name again in a fresh batch, with IsFail reset.
    /// </summary>
    private void RetryLoad() {
        RemoveEventHandler();
        batch = LoaderManager.inst.PopBatch();
        IsFail = false;
        for (int i = 0; i < failNames.Count; i++) {
            batch.AddConfig(failNames[i], NetApi.inst.BuildConfigUrl(failNames[i]), null, false);
            configNames.Add(failNames[i]);
        }
        failNames.Clear();
        AddEventHandler();
        LoaderManager.inst.Add(batch, false, false);
    }





    /// <summary>
    /// Carries a config name and its raw bytes into ParseConfig.
    /// </summary>
    class InfoData {
        public string url;
        public byte[] data;
    }
}
