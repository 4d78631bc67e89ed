/*
 * Downloads the OTA bundles from the new version list during startup, one at a time and in
 * priority order. InitOTAList takes every key containing "ota+" without its ".assetbundle" suffix
 * and lets OTABundleUpdateHelper order them into a stack. BeginUpdateOTABundle starts the first
 * download, and each load report for a tracked bundle starts the next one. The state finishes when
 * the stack is empty and no tracked download remains. It also finishes at once when there is
 * nothing to download or assets are not loaded from bundles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;


public class OTABundleUpdateState : LoadBaseState
{
    public OTABundleUpdateState(int step)
        : base(step)
    {
    }

    public override string Key { get { return "OTABundleUpdateState"; } }

    protected override SplashDataConfig.Phase CurrentPhase { get { return SplashDataConfig.Phase.OTAUpdate; } }

    /// <summary>
    /// Number of downloads started at once; with 1, OTA bundles download strictly in sequence.
    /// </summary>
    const int maxthread = 1;
    /// <summary>
    /// Pending bundle names, with the highest priority on top.
    /// </summary>
    Stack<string> otaversionStack = new Stack<string>();
    /// <summary>
    /// Names currently downloading, used to tell this state's reports from other bundle loads.
    /// </summary>
    HashSet<string> cachingOtaBundle = new HashSet<string>();
    int startTime;

    #region State Life Cycle

    protected override void Prepare()
    {
        base.Prepare();

        // Subscribed before the bundle check, so the early Finish below also has a handler to
        // remove.
        BundleManager.Instance.onBundleLoaded += OnBundleLoadFinished;
        if (!AssetManager.IsLoadAssetFromBundle)
        {
            Finish();
            return;
        }

        InitOTAList();

        BeginUpdateOTABundle();
    }
    #endregion
    #region handler
    /// <summary>
    /// A failed OTA bundle is skipped, so the next download still starts and this state can
    /// finish.
    /// </summary>
    void OnBundleLoadFinished(string name, bool success)
    {
        // Success and failure both advance the queue.
        {
            var otaFile = name;
            // Reports may carry the .assetbundle suffix while tracked names do not, so it is
            // stripped before lookup.
            var postfixIdx = name.IndexOf(".assetbundle");
            if (postfixIdx != -1)
            {
                otaFile = name.Substring(0, postfixIdx);
            }
            if (cachingOtaBundle.Contains(otaFile))
            {
                cachingOtaBundle.Remove(otaFile);
                if (otaversionStack.Count > 0)
                {
                    string nextOtaFile = otaversionStack.Pop();
                    cachingOtaBundle.Add(nextOtaFile);
                    BundleManager.Instance.CacheBundle(nextOtaFile);
                }
                else if (cachingOtaBundle.Count == 0)
                {
                    Finish();
                }
            }
        }
    }
    #endregion
    void InitOTAList()
    {
        List<string> otaBundles = new List<string>();
        foreach (var kv in VersionManager.Instance.Newversionlist)
        {
            if (kv.Key.Contains("ota+"))
            {
                // Keeps the text before .assetbundle, so the stored name matches the stripped name
                // OnBundleLoadFinished sees.
                string keyStr = kv.Key.Substring(0, kv.Key.IndexOf(".assetbundle"));
                otaBundles.Add(keyStr);
            }
        }
        OTABundleUpdateHelper.GetOrderedOtaversionStack(otaBundles, ref otaversionStack);
    }

    void BeginUpdateOTABundle()
    {
        // If the list is empty, nothing starts, so the state finishes right away.
        if (otaversionStack.Count == 0)
        {
            Finish();
            return;
        }
        // Starts up to maxthread downloads; each later one starts from a finished report.
        for (int i = 0; i < maxthread; i++)
        {
            if (otaversionStack.Count > 0)
            {
                string otaFile = otaversionStack.Pop();
                cachingOtaBundle.Add(otaFile);
                BundleManager.Instance.CacheBundle(otaFile);
            }
            else
            {
                break;
            }
        }
    }

    #region finished callback
    protected override void Finish()
    {
        if (IsDestroy)
            return;
        base.Finish();
        // Unsubscribed after base.Finish so no later report can pop and start another bundle.
        BundleManager.Instance.onBundleLoaded -= OnBundleLoadFinished;
    }
    #endregion

    private void UpdateEventHandler(double t)
    {
        if (startTime == 0)
        {
            startTime = -1;
        }

    }
}

/// <summary>
/// Orders bundle names so the one with the highest Priority value is popped first from the stack.
/// </summary>
class OTABundleUpdateHelper
{
    enum Priority
    {
        Normal = 0,

        DragonKnight = 10,
        Troop = 15,
        Monster = 20,
    }
    struct PriorityOtaBundle
    {
        public Priority priority;
        public string bundlename;
    }

    /// <summary>
    /// Keys are checked in this order and the first match wins, so a name containing both troop and
    /// monster gets Troop.
    /// </summary>
    static List<string> priorityKeys = new List<string>
    {
        "dragon_knight",
        "troop",
        "monster"
    };

    static Dictionary<string, Priority> priorityMap = new Dictionary<string, Priority>
    {
        {"dragon_knight",        Priority.DragonKnight},
        {"troop",                Priority.Troop},
        {"monster",              Priority.Monster},
    };

    public static void GetOrderedOtaversionStack(List<string> list, ref Stack<string> otaBundleStack)
    {
        List<PriorityOtaBundle> orderedList = new List<PriorityOtaBundle>();
        foreach (var kv in list)
        {
            Priority priority = Priority.Normal;
            foreach (var key in priorityKeys)
            {
                if (kv.Contains(key) && priorityMap.ContainsKey(key))
                {
                    priority = priorityMap[key];
                    break;
                }
            }
            orderedList.Add(new PriorityOtaBundle { priority = priority, bundlename = kv });
        }
        // Sorts ascending by priority; List.Sort is not stable, so names with equal priority may
        // come out in any order.
        orderedList.Sort((PriorityOtaBundle x, PriorityOtaBundle y) =>
        {
            return x.priority.CompareTo(y.priority);
        });

        // Pushing lowest first leaves the highest on top: ui_a (0), troop_b (15) and monster_c
        // (20) are popped as monster_c, troop_b, ui_a.
        foreach (var pob in orderedList)
        {
            otaBundleStack.Push(pob.bundlename);
        }
    }
}
