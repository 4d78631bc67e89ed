/*
 * Loading stage that caches missing bundles one at a time before starting the game. Prepare
 * collects the names, subscribes to bundle load events and starts the first bundle. Each
 * successful load event starts the next one. A failed load shows a retry prompt, and Retry resumes
 * with the same bundle. An empty queue calls Finish.
 */
using System.Collections.Generic;

/// <summary>
/// Last stage before the game opens: caches, one at a time, the "static+" bundles of the new
/// version list that are not on the device yet, then starts the game (GameEngine.StartGame) and
/// hands the "ota+" bundles to the background update stage.
/// </summary>
public class PreOpenBundleUpdateState : LoadBaseState
{
    private const string STATIC_MARK = "static+";
    private const string BUNDLE_MARK = ".assetbundle";

    private readonly Stack<string> _pending = new Stack<string>();
    private string _caching;

    public PreOpenBundleUpdateState(int step) : base(step)
    {
        NeedLoad = false;
    }

    public override string Key
    {
        get { return "PreOpenBundleUpdateState"; }
    }

    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.PreOpen; }
    }

    protected override void Prepare()
    {
        base.Prepare();
        // Without bundle loading there is nothing to cache, so the stage ends at once.
        if (!AssetManager.IsLoadAssetFromBundle)
        {
            Finish();
            return;
        }

        _pending.Clear();
        foreach (var kv in VersionManager.Instance.Newversionlist)
        {
            // Key static+ui.assetbundle gives the bundle name static+ui; keys lacking the prefix
            // or the extension are skipped.
            int end = kv.Key.IndexOf(BUNDLE_MARK);
            if (!kv.Key.StartsWith(STATIC_MARK) || end < 0)
                continue;
            string bundleName = kv.Key.Substring(0, end);
            if (!BundleManager.Instance.IsBundleCached(bundleName))
                _pending.Push(bundleName);
        }
        BundleManager.Instance.onBundleLoaded += OnBundleLoaded;
        CacheNext();
    }

    private void CacheNext()
    {
        if (_pending.Count == 0)
        {
            _caching = null;
            Finish();
            return;
        }
        _caching = _pending.Pop();
        BundleManager.Instance.CacheBundle(_caching);
    }

    private void OnBundleLoaded(string name, bool success)
    {
        // Events for other bundles are ignored, and so are late ones once _caching is null.
        if (_caching == null || !name.StartsWith(_caching))
            return;
        if (!success)
        {
            IsFail = true;
            // Pushed back so that Retry pops and caches the same bundle again.
            _pending.Push(_caching);
            ShowRetry();
            return;
        }
        CacheNext();
    }

    protected override void Retry()
    {
        IsFail = false;
        CacheNext();
    }

    protected override void OnDispose()
    {
        BundleManager.Instance.onBundleLoaded -= OnBundleLoaded;
    }

    protected override void Finish()
    {
        // A destroyed stage does not start the game.
        if (IsDestroy)
            return;
        BundleManager.Instance.onBundleLoaded -= OnBundleLoaded;
        base.Finish();
        RefreshProgress();
        GameEngine.Instance.StartGame();
        Preloader.OnPreOpenFinish();
    }
}
