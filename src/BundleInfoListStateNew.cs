/// <summary>
/// Loads the bundle version lists and the asset-to-bundle configs through VersionManager, when
/// the game loads its assets from bundles; otherwise there is nothing to look up.
/// </summary>
public class BundleInfoListStateNew : LoadBaseState
{
    public BundleInfoListStateNew(int step) : base(step)
    {
        NeedLoad = false;
    }

    public override string Key
    {
        get { return "BundleInfoListStateNew"; }
    }

    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.BunldeInfoVersion; }
    }

    protected override void Prepare()
    {
        base.Prepare();
        if (!AssetManager.IsLoadAssetFromBundle)
        {
            Finish();
            return;
        }
        VersionManager.Instance.onVersionLoadFinished = OnVersionLoadFinished;
        VersionManager.Instance.Init();
    }

    private void OnVersionLoadFinished(bool success)
    {
        if (success)
            Finish();
    }

    protected override void OnDispose()
    {
        VersionManager.Instance.onVersionLoadFinished = null;
    }

    protected override void Finish()
    {
        if (IsDestroy)
            return;
        VersionManager.Instance.onVersionLoadFinished = null;
        base.Finish();
        RefreshProgress();
        Preloader.OnBundleVerListFinish();
    }
}
