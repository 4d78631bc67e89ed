using System.Collections;
using System.IO;

/// <summary>
/// Reads the version list of the config files already on the device, and the list of the
/// config version the manifest names: from the device when that version is the one already
/// downloaded, else from the CDN ("VersionList.json" of that version, name to MD5). The next
/// stages compare the two lists and fetch the files that differ.
/// </summary>
public class ConfigFilesVerListState : LoadBaseState
{
    private const string LOCAL_LIST = "ConfigVersionList.json";
    private const string LOCAL_VERSION = "local_config_version";
    private const string REMOTE_LIST = "VersionList.json";

    public ConfigFilesVerListState(int step) : base(step) { }

    public override string Key
    {
        get { return "ConfigFilesVerListState"; }
    }

    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.ConfigFilesVersion; }
    }

    protected override void Prepare()
    {
        base.Prepare();
        Preloader._localConfigVerHt = ReadLocalHashtable(LOCAL_LIST) ?? new Hashtable();

        string localVersion = ReadLocalText(LOCAL_VERSION);
        if (Preloader._localConfigVerHt.Count > 0 && localVersion != null && localVersion == NetApi.inst.ConfigFilesVersion)
        {
            Preloader._remoteConfigVerHt = new Hashtable(Preloader._localConfigVerHt);
            Finish();
            return;
        }
        LoadRemote();
    }

    private void LoadRemote()
    {
        batch.AddConfig(REMOTE_LIST, NetApi.inst.BuildConfigUrl(REMOTE_LIST), null, false);
        LoaderManager.inst.Add(batch, false);
    }

    protected override void OnOneFileDone(LoaderInfo info)
    {
        base.OnOneFileDone(info);
        if (info.ResData == null)
            return;
        Hashtable remote = Utils.Json2Object(Utils.ByteArray2String(info.ResData), true) as Hashtable;
        if (remote == null)
        {
            IsFail = true;
            return;
        }
        Preloader._remoteConfigVerHt = remote;
    }

    protected override void OnAllFileFinish(LoaderBatch finished)
    {
        base.OnAllFileFinish(finished);
        if (!IsFail && Preloader._remoteConfigVerHt != null)
            Finish();
    }

    protected override void Retry()
    {
        IsFail = false;
        ResetBatch();
        LoadRemote();
    }

    protected override void Finish()
    {
        if (IsDestroy)
            return;
        base.Finish();
        RefreshProgress();
        Preloader.OnConfigFilseVerListFinish();
    }

    private static string ReadLocalText(string name)
    {
        string path = NetApi.inst.BuildLocalPath(name);
        if (!File.Exists(path))
            return null;
        return File.ReadAllText(path).Trim();
    }

    private static Hashtable ReadLocalHashtable(string name)
    {
        string text = ReadLocalText(name);
        if (string.IsNullOrEmpty(text))
            return null;
        return Utils.Json2Object(text, true) as Hashtable;
    }
}
