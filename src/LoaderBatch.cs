/*
 * Groups several LoaderInfo requests into one batch that reports combined progress and raises
 * events as requests finish. Add keys each info by Action in _dic, queues it, and routes its
 * result, failure and progress callbacks back to this batch. GetLoaderInfo hands pending infos to
 * workers. Each completion dequeues its info and raises processEvent. When the queue empties,
 * finishedEvent and then disposeEvent fire and all handlers are cleared. Dispose returns every
 * info to LoaderManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class LoaderBatch
{
    private int type;
    //总数量
    private float total;

    /// <summary>
    /// Holds only pending infos; this list becoming empty is what ends the batch.
    /// </summary>
    private List<LoaderInfo> _infoQueue = new List<LoaderInfo>();
    /// <summary>
    /// Keeps every info added, finished ones included, so GetResultInfo can read results until
    /// Dispose. A duplicate key reports an error but still overwrites the earlier entry.
    /// </summary>
    private Dictionary<string, LoaderInfo> _dic = new Dictionary<string, LoaderInfo>();
    /// <summary>
    /// Last reported progress per Action key. Entries are never removed, so finished requests keep
    /// contributing their last value.
    /// </summary>
    private Dictionary<string, float> _progressKey = new Dictionary<string, float>();

    public event Action<LoaderInfo> processEvent;
    public event Action<LoaderBatch> finishedEvent;
    public event Action<LoaderBatch> disposeEvent;

    #region Property

    /// <summary>
    /// 加载类型
    /// </summary>
    public int Type { get { return type; } set { type = value; } }

    /// <summary>
    /// 进度
    /// </summary>
    public float Progress { get; protected set; }

    /// <summary>
    /// 当前接收字节数
    /// </summary>
    public int CurrentBytes { get; protected set; }

    /// <summary>
    /// 总字节数
    /// </summary>
    public int TotalBytes { get; protected set; }

    public bool BlockScreen { get; set; }
    #endregion

    public void Add(LoaderInfo info)
    {
        // Infos with Type 0 or below, or with no Action, are rejected with an error and are not
        // queued.
        if (info != null && info.Type > 0 && info.Action != null)
        {
            if (_dic.ContainsKey(info.Action))
            {
                MessageHub.inst.OnError(info.Action, "action already exists.");
            }
            info.OnResult = OnResult;
            info.OnFailure = OnFailure;
            info.OnProgress = OnProgress;

            _dic[info.Action] = info;
            _infoQueue.Add(info);
            // Every add is counted, duplicates included, and this count is the divisor in
            // UpdateProgress.
            total++;
        }
        else
        {
            MessageHub.inst.OnError("LoaderBatch", "info error.");
        }
    }

    public void Add(string key, string url, System.Collections.Hashtable postHt = null, bool autoRetry = true, int type = 3, bool forceEncrypt = false)
    {
        if (_dic.ContainsKey(key))
        {
            MessageHub.inst.OnError(key, "key already exists.");
        }

        LoaderInfo info = LoaderManager.inst.PopInfo();
        info.URL = url;
        info.Action = key;
        info.Type = type;
        info.ForceEncrypt = forceEncrypt;
        // Timeout by type: 4 gives 180, 5 gives 30, 1 and 2 give 5, and any other type gives 15.
        int timeout = 15;
        switch (type)
        {
            case 4:
                timeout = 180;
                break;
            case 5:
                timeout = 30;
                break;
            case 1:
            case 2:
                timeout = 5;
                break;
        }
        info.TimeOut = timeout;
        info.AutoRetry = autoRetry;
        info.PostData = postHt;

        info.OnResult = OnResult;
        info.OnFailure = OnFailure;
        info.OnProgress = OnProgress;

        _dic[key] = info;
        _infoQueue.Add(info);
        total++;
    }

    /// <summary>
    /// Config requests use type 5, so they get a timeout of 30 and are never force-encrypted.
    /// </summary>
    public void AddConfig(string key, string url, System.Collections.Hashtable postHt = null, bool autoRetry = true)
    {
        Add(key, url, postHt, autoRetry, 5, false);
    }

    public void AddAsset(string key, string url, System.Collections.Hashtable postHt = null, bool autoRetry = true)
    {
        Add(key, url, postHt, autoRetry, 4, false);
    }

    void OnResult(LoaderHttp http)
    {
        RemoveInfo(http);
    }

    void OnProgress(LoaderHttp http)
    {
        _progressKey[http.Info.Action] = http.Progress;

        UpdateProgress();
    }

    void UpdateProgress()
    {
        float currentProgress = 0.0f;
        Dictionary<string, float>.Enumerator Enu = _progressKey.GetEnumerator();
        while (Enu.MoveNext())
        {
            currentProgress += Enu.Current.Value;
        }
        // Progress is the mean over all added requests. For example, three requests reporting 1.0,
        // 0.5 and nothing give 1.5 / 3 = 0.5.
        Progress = currentProgress / total;
    }

    void OnFailure(LoaderHttp http)
    {
        LoaderInfo info = http.Info;
        // Without auto-retry, a failure ends the request just as a result does.
        if (!info.AutoRetry)
        {
            RemoveInfo(http);
        }
        else if (info.CanResend())
        {
            MessageHub.inst.OnError(info.Action, info.ErrorMsg);
            info.ReSendTime = NetServerTime.inst.ServerTimestamp;
        }
        else
        {
            RemoveInfo(http);
        }
    }

    void RemoveInfo(LoaderHttp http)
    {
        // Only a type 1 info without auto-retry has IsWroker cleared on removal.
        if (http.Info.Type == 1)
        {
            if (!http.Info.AutoRetry)
                http.Info.IsWroker = false;
        }
        _infoQueue.Remove(http.Info);
        if (processEvent != null)
        {
            processEvent(http.Info);
        }
        http.Info = null;

        if (_infoQueue.Count == 0)
        {
            if (finishedEvent != null)
            {
                finishedEvent(this);
            }

            if (disposeEvent != null)
            {
                disposeEvent(this);
            }
            // Handlers are cleared after the final events, so this path raises them once.
            ClearEvents();
        }
    }

    /// <summary>
    /// Raises the finished and dispose events for a batch that is already empty, but does not clear
    /// the handlers.
    /// </summary>
    public void Accident()
    {
        if (_infoQueue.Count == 0)
        {
            if (finishedEvent != null)
            {
                finishedEvent(this);
            }

            if (disposeEvent != null)
            {
                disposeEvent(this);
            }
        }
    }
    /// <summary>
    /// Claims the first queued info whose IsWroker is false and marks it, so each info is handed
    /// out once. Returns null when every queued info is claimed.
    /// </summary>
    public LoaderInfo GetLoaderInfo()
    {
        LoaderInfo info = null;
        for (int i = 0; i < _infoQueue.Count; ++i)
        {
            info = _infoQueue[i];
            if (!info.IsWroker)
            {
                info.IsWroker = true;
                return info;
            }
        }
        return null;
    }

    public LoaderInfo GetResultInfo(string key)
    {
        if (_dic.ContainsKey(key))
        {
            return _dic[key];
        }
        return null;
    }

    public int GetInfoCount()
    {
        return _infoQueue.Count;
    }

    public void ClearEvents()
    {
        if (finishedEvent != null)
        {
            finishedEvent = null;
        }

        if (disposeEvent != null)
        {
            disposeEvent = null;
        }

        if (processEvent != null)
        {
            processEvent = null;
        }
    }

    /// <summary>
    /// Drops handlers, pending infos and progress, then disposes every info in _dic and returns it
    /// to LoaderManager; after this GetResultInfo returns null.
    /// </summary>
    public void Dispose()
    {
        if (finishedEvent != null)
        {
            finishedEvent = null;
        }

        if (disposeEvent != null)
        {
            disposeEvent = null;
        }

        if (processEvent != null)
        {
            processEvent = null;
        }

        if (_infoQueue != null)
        {
            _infoQueue.Clear();
        }

        if (_progressKey != null)
        {
            _progressKey.Clear();
        }

        total = 0;
        if (_dic != null)
        {
            IDictionaryEnumerator enu = _dic.GetEnumerator() as IDictionaryEnumerator;
            while (enu.MoveNext())
            {
                LoaderInfo info = enu.Entry.Value as LoaderInfo;
                info.Dispose();
                LoaderManager.inst.ReleaseInfo(info);
            }
            _dic.Clear();
        }
    }
}
