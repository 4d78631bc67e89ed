/*
 * Caches a fixed list of asset bundles at startup and drives the splash progress while they load.
 * Prepare finishes at once when assets don't come from bundles. Otherwise it queues each distinct
 * name and hooks a timer tick and BundleManager load events. Each tick eases the bar and starts
 * caches until SplashDataConfig.CACHE_BUNDLE_COUT_FRAME are in flight; the step finishes when
 * successes reach total. Failed names are retried through an AutoRetryTask. When that task ends, a
 * retry prompt pauses the loop until the player confirms.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadBundlesState : LoadBaseState
{
    /// <summary>
    /// Names are pushed onto a stack, so the last entry, "static+missiles", is cached first.
    /// </summary>
    public static List<string> preloadBundle = new List<string>() { "static+basic_common"
            ,"static+scene_ui"
            ,"static+basic_gui2"
            ,"static+ui_pre"
            ,"static+ui_1"
            ,"static+troops"
            ,"static+kingdom_tiles"
            ,"static+kingdom_buildings"
            ,"static+sfx"
            ,"static+vfx"
            ,"static+ui_tutorial"
            ,"static+missiles"};
    private Stack<string> bundleNames;
    /// <summary>
    /// Count of successful loads; Finish runs when it reaches total.
    /// </summary>
    private int COMPLETE_COUNT;
    /// <summary>
    /// Caches started but not yet reported back; it limits how many run at once.
    /// </summary>
    private int current;
    /// <summary>
    /// Count of distinct bundles; it is also the divisor in GetBunldeProgress.
    /// </summary>
    private float total;
    /// <summary>
    /// Batches still downloading, read for partial progress and removed on success.
    /// </summary>
    private Dictionary<string, LoaderBatch> bundleBatch;
    /// <summary>
    /// Bundles this state waits for; events for any other bundle are ignored.
    /// </summary>
    private Dictionary<string, bool> currentBundles;
    private Dictionary<string, float> bundleProgress;
    private List<string> failBundleNames = new List<string>();
    private bool pause;
    private int taskId = -1;


    public LoadBundlesState(int step) : base(step)
    {
        bundleProgress = new Dictionary<string, float>();
        bundleBatch = new Dictionary<string, LoaderBatch>();
        currentBundles = new Dictionary<string, bool>();
    }

    public override string Key
    {
        get { return "LoadBundlesState"; }
    }

    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.LoadBundles; }
    }

    protected override void Prepare()
    {
        base.Prepare();
        // Without bundle loading there is nothing to cache, so the step finishes before it hooks
        // any events.
        if (!AssetManager.IsLoadAssetFromBundle)
        {
            Finish();
            return;
        }
        AddCacheEventHalder();
        bundleNames = new Stack<string>();
        total = 0;
        foreach (string b in preloadBundle)
        {
            // Duplicates are pushed and counted once, so total matches the number of successes
            // needed.
            if (!bundleNames.Contains(b))
            {
                total++;
                bundleNames.Push(b);
            }
            if (!currentBundles.ContainsKey(b))
            {
                currentBundles.Add(b, true);
            }
        }
    }

    private void AddCacheEventHalder()
    {
        Oscillator.Instance.secondEvent += UpdateEventHandler;
        BundleManager.Instance.onBundleLoaded += OnBundleLoadFinished;
        BundleManager.Instance.onBundleBeginToDownload += OnBunlderStartDownload;
    }

    private void RemoveCacheEventHalder()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateEventHandler;
        }
        BundleManager.Instance.onBundleLoaded -= OnBundleLoadFinished;
        BundleManager.Instance.onBundleBeginToDownload -= OnBunlderStartDownload;
    }

    protected override void OnDispose()
    {
        RemoveCacheEventHalder();
    }

    void OnBunlderStartDownload(string bunldName, LoaderBatch batch)
    {
        if (!currentBundles.ContainsKey(bunldName))
        {
            return;
        }
        bundleBatch[bunldName] = batch;
    }

    /// <summary>
    /// Each tick moves iTweenValue 2% of the way toward this phase's value; from 0.5 toward 0.6 it
    /// becomes 0.502.
    /// </summary>
    private void UpdateEventHandler(int t)
    {
        float ivalue = SplashDataConfig.GetValue(CurrentPhase);
        GameEngine.Instance.iTweenValue = Mathf.Lerp(GameEngine.Instance.iTweenValue, ivalue, 0.02f);
        RefreshProgress(GameEngine.Instance.iTweenValue);
        // Failures are checked only after every queued name has been started.
        if (bundleNames == null || bundleNames.Count == 0)
        {
            CheckFailList();
            return;
        }

        // Because current counts caches in flight, at most CACHE_BUNDLE_COUT_FRAME run at once;
        // OnBundleLoadFinished frees slots.
        while (current < SplashDataConfig.CACHE_BUNDLE_COUT_FRAME && bundleNames.Count > 0)
        {
            current++;
            string b = bundleNames.Pop();
            BundleManager.Instance.CacheBundle(b);
        }


    }

    private void OnBundleLoadFinished(string name, bool success)
    {
        if (!currentBundles.ContainsKey(name))
        {
            return;
        }
        // current drops on both success and failure, freeing a slot for the next tick.
        current--;
        if (success)
        {
            COMPLETE_COUNT++;
            bundleProgress[name] = 1f;
            if (bundleBatch.ContainsKey(name))
            {
                bundleBatch.Remove(name);
            }
            RefreshCurrentProgress();
            // Failures don't add to the count, so a failed bundle must succeed on a retry before
            // Finish can run.
            if (COMPLETE_COUNT == total)
            {
                Finish();
            }
        }
        else
        {
            failBundleNames.Add(name);
        }
    }

    /// <summary>
    /// The first call with failures starts an AutoRetryTask that runs RetryCache; later calls pass
    /// false to SetAutoRetryTask. Once TaskManager reports the task finished, the loop pauses and a
    /// prompt asks the player to retry, and OnRetry clears pause.
    /// </summary>
    private void CheckFailList()
    {
        if (pause)
        {
            return;
        }
        if (failBundleNames.Count > 0)
        {
            if (taskId < 0)
            {
                AutoRetryTask task = new AutoRetryTask();
                task.ExecuteHandler = RetryCache;
                taskId = TaskManager.Instance.Execute(task);
            }
            else
            {
                TaskManager.Instance.SetAutoRetryTask(taskId, false);
            }
            bool isFinish = TaskManager.Instance.IsFinish(taskId);
            if (isFinish)
            {
                taskId = -1;
                pause = true;
                string title = I2.Loc.ScriptLocalization.Get("data_error_title", true);
                string message = I2.Loc.ScriptLocalization.Get("data_error_loading2_description", true);

                NetWorkDetector.Instance.RetryTip(OnRetry, title, message);
            }

        }

    }
    void OnRetry()
    {
        pause = false;
        RetryCache();
    }
    /// <summary>
    /// Drops everything from the first '.' on, so "static+ui_1.x" is pushed again as "static+ui_1";
    /// the next tick starts it.
    /// </summary>
    private void RetryCache()
    {

        for (int i = 0; i < failBundleNames.Count; i++)
        {
            string bName = failBundleNames[i];
            int n = bName.IndexOf('.');
            if (n > -1)    
                bName = bName.Substring(0, n);
            if (!string.IsNullOrEmpty(bName))
            {
                bundleNames.Push(bName);
            }
        }
        failBundleNames.Clear();
    }

    private void RefreshCurrentProgress()
    {
        // Maps bundle progress between the BunldeInfoVersion value and this phase's value, capped
        // at the latter; with 0.2 and 0.6 and half done, the result is 0.4.
        float bValue = GetBunldeProgress();
        float sStart = SplashDataConfig.GetValue(SplashDataConfig.Phase.BunldeInfoVersion);
        float sEnd = SplashDataConfig.GetValue(CurrentPhase);
        float progress = sStart + (sEnd - sStart) * bValue;
        float max = SplashDataConfig.GetValue(CurrentPhase);
        if (progress > max)
        {
            progress = max;
        }
        RefreshProgress(progress);
    }

    /// <summary>
    /// Adds a done/total counter such as " 3/12" to the phase tip.
    /// </summary>
    protected override void RefreshProgress(float value)
    {
        string tip = string.Empty;
        if (total > 0)
        {
            tip = string.Format(" {0}/{1}", COMPLETE_COUNT, total);
        }
        Preloader.SplashScreen(SplashDataConfig.GetTipFromPhaseKey(CurrentPhase)+tip, SplashDataConfig.GetValue(CurrentPhase) * value);
    }

    /// <summary>
    /// Bundles still downloading report live progress, finished ones hold 1 and the rest count 0.
    /// With 12 bundles, 3 done and one at 0.5, the result is 3.5 / 12, about 0.29.
    /// </summary>
    private float GetBunldeProgress()
    {
        float p = 0;
        Dictionary<string, LoaderBatch>.Enumerator iter = bundleBatch.GetEnumerator();
        while (iter.MoveNext())
        {
            LoaderBatch batch = iter.Current.Value;
            bundleProgress[iter.Current.Key] = batch.Progress;
        }
        Dictionary<string, float>.Enumerator pIter = bundleProgress.GetEnumerator();
        while (pIter.MoveNext())
        {
            p += pIter.Current.Value;
        }
        p /= total;
        return p;
    }

    /// <summary>
    /// Does nothing after Dispose. Clearing currentBundles makes any late bundle events do nothing.
    /// </summary>
    protected override void Finish()
    {
        if (IsDestroy)
        {
            return;
        }
        base.Finish();
        RefreshProgress();
        TaskManager.Instance.SetAutoRetryTask(taskId, true);
        taskId = -1;
        Preloader.OnLoadBundlesFinish();
        currentBundles.Clear();
        RemoveCacheEventHalder();
        BundleManager.Instance.ClearUnzipMarkCollection();
        if (bundleNames != null)
        {
            bundleNames.Clear();
        }
    }
}
