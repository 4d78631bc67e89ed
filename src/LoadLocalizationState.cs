/*
 * Loads the localization bundles for each configured language while the splash screen shows
 * progress. Prepare turns the language list into a stack of distinct bundle names and subscribes
 * to update ticks and BundleManager events. Each update tick starts loads from that stack up to an
 * in-flight limit. Load reports count successes, update per-bundle progress and call Finish once
 * every distinct bundle has succeeded; failures are collected and offered for retry when the stack
 * is empty. Finish reports to Preloader, unsubscribes and clears the state.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UI;
using UnityEngine;

public class LoadLocalizationState : LoadBaseState
{
    /// <summary>
    /// Static, so its entries persist across instances; Prepare appends a name per language on each
    /// run, and repeated names are filtered only when the stack is built.
    /// </summary>
    public static List<string> localizeBundle = new List<string>();

    /// <summary>
    /// Names reported as failed by BundleManager; RetryCache pushes them back onto the stack in
    /// trimmed form.
    /// </summary>
    private List<string> failBundleNames = new List<string>();

    private Stack<string> bundleNames;

    /// <summary>
    /// Count of successful loads; Finish is reached when it equals total.
    /// </summary>
    private int COMPLETE_COUNT;

    /// <summary>
    /// Number of loads started and not yet reported back; it caps how many run at once.
    /// </summary>
    private int current;

    /// <summary>
    /// Number of distinct bundle names pushed; as a float it keeps the division in
    /// GetBunldeProgress from being integer division.
    /// </summary>
    private float total;

    /// <summary>
    /// Download batches of this state's bundles, keyed by name, read for partial progress and
    /// dropped once a bundle succeeds.
    /// </summary>
    private Dictionary<string, LoaderBatch> bundleBatch;

    /// <summary>
    /// Names this state asked for, used as a filter for download-start events.
    /// </summary>
    private Dictionary<string, bool> currentBundles;

    /// <summary>
    /// Last known progress per bundle, from 0 to 1.
    /// </summary>
    private Dictionary<string, float> bundleProgress;

    public LoadLocalizationState(int step) : base(step)
    {
        bundleProgress = new Dictionary<string, float>();
        bundleBatch = new Dictionary<string, LoaderBatch>();
        currentBundles = new Dictionary<string, bool>();
    }

    public override string Key { get { return "LoadLocalizationState"; } }

    protected override SplashDataConfig.Phase CurrentPhase { get { return SplashDataConfig.Phase.LoadBundles; } }

    protected override void Prepare()
    {
        base.Prepare();

        // Language is initialized before the bundle check so it is ready even when assets do not
        // come from bundles.
        Language.Instance.Initialize();

        // Without bundle loading the state finishes at once and never subscribes to events.
        if (!AssetManager.IsLoadAssetFromBundle)
        {
            Finish();
            return;
        }

        AddCacheEventHalder();

        foreach (var name in Language.Instance.Localization)
        {
            localizeBundle.Add("static+localize_" + name.ToLower());
        }

        bundleNames = new Stack<string>();
        total = 0;
        // Stack.Contains skips repeated names so each bundle is cached once and total counts
        // distinct names; two languages giving the same name yield total 1.
        foreach (var bun in localizeBundle)
        {
            if (!bundleNames.Contains(bun))
            {
                total++;
                bundleNames.Push(bun);
            }

            if (!currentBundles.ContainsKey(bun))
            {
                currentBundles.Add(bun, true);
            }
        }

    }

    private void AddCacheEventHalder()
    {
        Oscillator.Instance.updateEvent += UpdateEventHandler;
        BundleManager.Instance.onBundleLoaded += OnBundleLoadFinished;
        BundleManager.Instance.onBundleBeginToDownload += OnBunlderStartDownload;
        
    }

    private void RemoveCacheEventHalder()
    {
        // The update event is removed only while IsAvailable reports an Oscillator.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= UpdateEventHandler;
        }
        BundleManager.Instance.onBundleLoaded -= OnBundleLoadFinished;
        BundleManager.Instance.onBundleBeginToDownload -= OnBunlderStartDownload;
    }

    private void OnBunlderStartDownload(string bunldName, LoaderBatch batch)
    {
        // Batches for bundles this state did not request are ignored so they cannot enter the
        // progress sum.
        if (!currentBundles.ContainsKey(bunldName))
        {
            return;
        }

        bundleBatch[bunldName] = batch;
    }

    private void UpdateEventHandler(double t)
    {
        float newValue = SplashDataConfig.GetValue(CurrentPhase);
        // Eases the shown value by 2% of the remaining gap per tick; going from 0 toward 0.5, the
        // first tick gives 0.01.
        GameEngine.Instance.iTweenValue = Mathf.Lerp(GameEngine.Instance.iTweenValue, newValue, 0.02f);
        RefreshProgress(GameEngine.Instance.iTweenValue);

        // Once every queued name has been started, the only remaining work is offering a retry for
        // failures.
        if (bundleNames == null || bundleNames.Count == 0)
        {
            CheckFailList();
            return;
        }

        // Starts loads until CACHE_BUNDLE_COUT_FRAME are in flight; current drops again in
        // OnBundleLoadFinished, which frees a slot.
        while (current < SplashDataConfig.CACHE_BUNDLE_COUT_FRAME && bundleNames.Count > 0)
        {
            current++;
            var bundle = bundleNames.Pop();
            BundleManager.Instance.CacheBundle(bundle);
        }
    }

    private void OnBundleLoadFinished(string name, bool success)
    {
        // Every report, success or failure, frees an in-flight slot.
        current--;

        if (success)
        {
            COMPLETE_COUNT++;
            bundleProgress[name] = 1;

            // Removing the batch keeps GetBunldeProgress from overwriting the stored 1 with the
            // batch's own value.
            if (bundleBatch.ContainsKey(name))
            {
                bundleBatch.Remove(name);
            }

            RefreshCurrentProgress();

            // Failed bundles never count, so the state finishes only after each failed one has
            // been retried and loaded.
            if (COMPLETE_COUNT == total)
            {
                Finish();
            }
        }
        else
        {
            // Failures wait here until the stack runs empty and CheckFailList offers a retry.
            failBundleNames.Add(name);
        }
    }

    private void CheckFailList()
    {
        if (failBundleNames.Count > 0)
        {
            string title = I2.Loc.ScriptLocalization.Get("data_error_title");
            string content = I2.Loc.ScriptLocalization.Get("data_error_loading2_description");

            // RetryCache runs only if the retry in this tip is chosen.
            NetWorkDetector.Instance.RetryTip(RetryCache, title, content);
        }
    }

    private void RetryCache()
    {
        for (int i = 0; i < failBundleNames.Count; i++)
        {
            string bundleName = failBundleNames[i];
            // Names are cut at the first dot before requeueing, so x.assetbundle goes back as x.
            int dotIndex = bundleName.IndexOf('.');
            bundleName = bundleName.Substring(0, dotIndex);
            bundleNames.Push(bundleName);
        }
        failBundleNames.Clear();
    }

    private void RefreshCurrentProgress()
    {
        float bundleProgress = GetBunldeProgress();

        float bunldeInfoValue = SplashDataConfig.GetValue(SplashDataConfig.Phase.BunldeInfoVersion);
        float currentValue = SplashDataConfig.GetValue(CurrentPhase);

        // Maps the bundle fraction into the span from the BunldeInfoVersion value to this phase's
        // value; with 0.4 and 0.6 and half the bundles done, value is 0.5.
        float value = bunldeInfoValue + (currentValue - bunldeInfoValue) * bundleProgress;

        // Caps the result at this phase's value if the fraction exceeds 1.
        float maxValue = SplashDataConfig.GetValue(CurrentPhase);
        if (value > maxValue)
        {
            value = maxValue;
        }

        RefreshProgress(value);
    }

    protected override void RefreshProgress(float value)
    {
        var count = string.Empty;
        if (total > 0)
        {
            // With 3 of 5 bundles done the tip gets " 3/5"; no count is shown before any bundle is
            // queued.
            count = string.Format(" {0}/{1}", COMPLETE_COUNT, total);
        }

        // The bar shows this phase's value scaled by the given value.
        Preloader.SplashScreen(SplashDataConfig.GetTipFromPhaseKey(CurrentPhase) + count, SplashDataConfig.GetValue(CurrentPhase) * value);
    }

    private float GetBunldeProgress()
    {
        var tempValue = 0f;
        foreach (var item in bundleBatch)
        {
            var progress = item.Value.Progress;
            // Live batch progress overwrites stored entries; finished bundles keep 1 because their
            // batch was removed.
            bundleProgress[item.Key] = progress;
        }

        foreach (var item in bundleProgress)
        {
            tempValue += item.Value;
        }
        // Unstarted bundles have no entry and add 0: total 4 with two done and one at 0.5 gives
        // 2.5 / 4 = 0.625. Here total is above zero, because this runs only after a success.
        tempValue = tempValue / total;
        return tempValue;
    }

    protected override void Finish()
    {
        // Returns early once IsDestroy is set, so a later call does no teardown.
        if (IsDestroy)
            return;

        base.Finish();

        RefreshProgress();

        Preloader.OnLoadLocalizeBundlesFinish();
        currentBundles.Clear();
        // Unsubscribing stops further load reports and update ticks from reaching this state.
        RemoveCacheEventHalder();

        BundleManager.Instance.ClearUnzipMarkCollection();
        if (bundleNames != null)
        {
            bundleNames.Clear();
        }
    }
}
