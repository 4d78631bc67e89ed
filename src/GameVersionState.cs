using System.IO;
using UnityEngine;

/// <summary>
/// First loading stage: makes sure the download folders exist, and when the installed app
/// version differs from the one that filled them, drops the downloaded config files so the new
/// version fetches its own.
/// </summary>
public class GameVersionState : LoadBaseState
{
    private const string APP_VERSION_KEY = "local_app_version";

    public GameVersionState(int step) : base(step)
    {
        NeedLoad = false;
    }

    public override string Key
    {
        get { return "GameVersionState"; }
    }

    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.GameVersion; }
    }

    protected override void Prepare()
    {
        base.Prepare();

        string appVersion = NativeManager.inst.AppVersion;
        if (PlayerPrefs.GetString(APP_VERSION_KEY, string.Empty) != appVersion)
        {
            if (Directory.Exists(AssetConfig.localPath))
                Directory.Delete(AssetConfig.localPath, true);
            PlayerPrefs.SetString(APP_VERSION_KEY, appVersion);
            PlayerPrefs.Save();
        }

        Directory.CreateDirectory(AssetConfig.localPath);
        Directory.CreateDirectory(AssetConfig.BundleCacheDir);
        Finish();
    }

    protected override void Finish()
    {
        if (IsDestroy)
            return;
        base.Finish();
        RefreshProgress();
        Preloader.OnGameVersionFinish();
    }
}
