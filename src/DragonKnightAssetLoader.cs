/*
 * Caches a set of dungeon asset bundles, shows progress on the loading screen and calls back once
 * every bundle has succeeded. Initialize subscribes to frame updates and bundle events, then
 * queues each name. OnUpdate sends queued names to the bundle manager and counts at most one
 * completed bundle per frame. OnBundleLoadFinished records successes and requeues failures. Finish
 * runs the callback, then unsubscribes and clears all state so the instance can be initialized
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 龙骑士副本资源加载类~
/// </summary>
public class DragonKnightAssetLoader
{
    private const int RETRY_MAX_TIMES = 20;
    private const string EXTENSION = ".assetbundle";

    /// <summary>
    /// Per-bundle success flags keyed by name without extension; their count is the total in the
    /// progress tip.
    /// </summary>
    private Dictionary<string, bool> _bundleStates = new Dictionary<string, bool>();
    private Queue<string> _bundleQueue = new Queue<string>();
    /// <summary>
    /// Successes waiting to be counted, drained one per frame so each loading step is shown.
    /// </summary>
    private Queue<string> _doneQueue = new Queue<string>();
    private int _doneCount = 0;
    private Action _callback;
    /// <summary>
    /// One budget shared by all bundles of an Initialize call, not kept per bundle.
    /// </summary>
    private int _retryCount;

    private static DragonKnightAssetLoader _instance;
    public static DragonKnightAssetLoader Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DragonKnightAssetLoader();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 传入bundleName请统一小写~
    /// </summary>
    public void Initialize(string[] bundleNames, Action callback)
    {
        Reset();
        _callback = callback;
        _retryCount = RETRY_MAX_TIMES;
        AddListener();

        // Without bundle loading, the loading screen still advances once per name so its total
        // matches, and Finish runs right away.
        if (!AssetManager.IsLoadAssetFromBundle)
        {
            foreach (var name in bundleNames)
            {
                LoadingScreenDivide.Instance.Add();
            }
            Finish();
            return;
        }

        foreach (var name in bundleNames)
        {
            _bundleStates[name] = false;
            _bundleQueue.Enqueue(name);
        }
       
        if (_bundleStates.Count > 0)
        {
            string tip = Utils.XLAT("load_cache_bundle") + string.Format(" {0}/{1}", _doneCount, _bundleStates.Count);
            LoadingScreenDivide.Instance.ShowTip(tip);
        }
    }

    private void Reset()
    {
        _bundleStates.Clear();
        _bundleQueue.Clear();
        _doneQueue.Clear();
        _doneCount = 0;
    }

    private void Finish()
    {
        if (_callback != null)
        {
            _callback();
        }

        RemoveListener();
        Reset();
    }

    private void AddListener()
    {
        Oscillator.Instance.updateEvent += OnUpdate;
        BundleManager.Instance.onBundleLoaded += OnBundleLoadFinished;
        BundleManager.Instance.onBundleBeginToDownload += OnBunldeStartDownload;
    }

    private void RemoveListener()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= OnUpdate;
        }
        BundleManager.Instance.onBundleLoaded -= OnBundleLoadFinished;
        BundleManager.Instance.onBundleBeginToDownload -= OnBunldeStartDownload;
    }

    private void OnUpdate(double t)
    {
        // Every queued request, requeued failures included, is sent in the same frame.
        while (_bundleQueue.Count > 0)
        {
            var name = _bundleQueue.Dequeue();
            BundleManager.Instance.CacheBundle(name);
        }
        if (_doneQueue.Count > 0)
        {
            _doneQueue.Dequeue();
            _doneCount++;
            LoadingScreenDivide.Instance.Add();

            string tip = Utils.XLAT("load_cache_bundle") + string.Format(" {0}/{1}", _doneCount, _bundleStates.Count);
            LoadingScreenDivide.Instance.ShowTip(tip);
        }
        else
        {
            // Reached only when no success is waiting. With an empty name list, Done is true on
            // the first frame, so the callback still runs.
            if (Done)
            {
                Finish();
            }
        }
    }

    private void OnBunldeStartDownload(string name, LoaderBatch batch)
    {

    }

    private void OnBundleLoadFinished(string name, bool success)
    {

        // Names arriving with the extension are stripped to match the names given to Initialize;
        // names outside this load are ignored.
        if (name.EndsWith(EXTENSION))
        {
            name = name.Substring(0, name.Length - EXTENSION.Length);
        }


        if (_bundleStates.ContainsKey(name))
        {

                if (!success)
                {
                    // When the shared budget is spent, listening stops and the dialog's Retry
                    // action re-initializes with the pending names.
                    if(_retryCount  ==0)
                    {
                        RemoveListener();
                        string title = I2.Loc.ScriptLocalization.Get("data_error_title", true);
                        string content = I2.Loc.ScriptLocalization.Get("data_error_loading2_description", true);
                        NetWorkDetector.Instance.RetryTip(Retry, title, content);

                    }
                    else
                    {
                        _retryCount --;
                        _bundleQueue.Enqueue(name);
                    }
                    
                }
                else
                {
                    // A repeated success for a bundle already done is not counted twice.
                    if (!_bundleStates[name])
                    {
                        _bundleStates[name] = success;
                        _doneQueue.Enqueue(name);
                    }
                }
            
        }

    }

    private bool Done
    {
        get
        {
            foreach (var kv in _bundleStates)
            {
                if (!kv.Value)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Restarts Initialize with the names whose state is false, resetting the retry budget.
    /// </summary>
    private void Retry()
    {

        // Pending names are copied out first because Initialize clears _bundleStates.
        List<string> files = new List<string>();
        foreach (var kv in _bundleStates)
        {
            if (kv.Value == false)
            {
                files.Add(kv.Key);
            }
        }
        this.Initialize(files.ToArray(), _callback);

    }
}
