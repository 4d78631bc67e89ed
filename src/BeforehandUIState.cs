/// <summary>
/// Opens the basic UI bundles (AssetConfig.basicBundleList) that the first dialogs and the HUD
/// are built from, before the game opens. Nothing to open when assets do not come from bundles.
/// </summary>
public class BeforehandUIState : LoadBaseState
{
    public BeforehandUIState(int step) : base(step)
    {
        NeedLoad = false;
    }

    public override string Key
    {
        get { return "BeforehandUIState"; }
    }

    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.LoadPreUI; }
    }

    protected override void Prepare()
    {
        base.Prepare();
        if (AssetManager.IsLoadAssetFromBundle)
        {
            for (int i = 0; i < AssetConfig.basicBundleList.Count; i++)
                BundleManager.Instance.LoadBasicBundle(AssetConfig.basicBundleList[i]);
        }
        Finish();
    }

    protected override void Finish()
    {
        if (IsDestroy)
            return;
        base.Finish();
        RefreshProgress();
        Preloader.OnLoadUIFinish();
    }
}
