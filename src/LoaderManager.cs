/*
 * Schedules loads over five LoaderHttp slots. Slot 0 serves one request batch at a time through
 * RequestStart and RequestRetry, and slots 1 to 4 are filled on update ticks by AutoLoader from
 * pending batches. Batches added with Add wait on a stack, a FIFO list or an idle stack, and each
 * leaves through its dispose event, which returns it to the batch pool. Once a second, AutoRetry
 * restarts slots whose info asks for a resend; Init must run before other calls because it creates
 * the collections and subscribes both handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
public class LoaderManager
{
    public const int TYPE_REQUEST = 1;
    public const int TYPE_LOADER = 2;
    public const int TYPE_OTHER = 3;
    public const int TYPE_ASSET = 4;
    public const int TYPE_CONFIG = 5;
    public const int TYPE_NLP = 6;

    public const int MaxResendCount = 4;

    private const int MaxHttpCount = 5;
    private List<LoaderHttp> _httpQueue;
    private List<LoaderBatch> _batchQueue;
    private Stack<LoaderBatch> _batchStack;
    private Stack<LoaderBatch> _idleBatchStack;
    private LoaderBatch _currStackBatch;
    private LoaderBatch _currRequestBatch;
    private LoaderBatch _currIdleStackBatch;

    private ObjectPool<LoaderInfo> _infoPool = new ObjectPool<LoaderInfo>();
    private ObjectPool<LoaderBatch> _batchPool = new ObjectPool<LoaderBatch>();

    private static LoaderManager _instance;

    /// <summary>
    /// WWWs gathered from every slot's trash, kept after Dispose until ClearTrash finds them done.
    /// </summary>
    private List<WWW> totalTrashs = new List<WWW>();

    public LoaderManager()
    {
    }

    public static LoaderManager inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LoaderManager();
            }
            return _instance;
        }
    }

    public void Init()
    {
        _batchStack = new Stack<LoaderBatch>();
        _batchQueue = new List<LoaderBatch>();
        _httpQueue = new List<LoaderHttp>(MaxHttpCount);
        _idleBatchStack = new Stack<LoaderBatch>();
        for (int i = 0; i < MaxHttpCount; i ++)
        {
            _httpQueue.Add(new LoaderHttp());
        }

        IsReady = true;
        Oscillator.Instance.updateEvent += AutoLoader;
        Oscillator.Instance.secondEvent += AutoRetry;
    }

    /// <summary>
    /// A batch with no infos is never queued: Accident is called on it, it is disposed and it goes
    /// straight back to the pool. isIdle wins over useStack when both are set.
    /// </summary>
    public void Add(LoaderBatch batch,bool useStack = false, bool isIdle = false)
    {

        if (batch.GetInfoCount() > 0) {
            if (isIdle) {
                batch.disposeEvent += OnIdleDispose;
                _idleBatchStack.Push (batch);
            } else if (useStack) {
                batch.disposeEvent += OnStackDispose;
                _batchStack.Push (batch);
            } else {
                batch.disposeEvent += OnQueueDispose;
                _batchQueue.Add (batch);
            }
        }else{
            batch.Accident();
            batch.Dispose();
            LoaderManager.inst.ReleaseBatch(batch);
        }

    }

    private void OnQueueDispose(LoaderBatch batch)
    {
        batch.disposeEvent -= this.OnQueueDispose;
        _batchQueue.Remove(batch);
        batch.Dispose();
        LoaderManager.inst.ReleaseBatch(batch);
    }

    /// <summary>
    /// Clearing _currStackBatch lets GetLoaderInfo pop the next stacked batch.
    /// </summary>
    private void OnStackDispose(LoaderBatch batch)
    {
        batch.disposeEvent -= this.OnStackDispose;
        _currStackBatch = null;
        batch.Dispose();
        LoaderManager.inst.ReleaseBatch(batch);
    }

    /// <summary>
    /// The idle stack is left alone here; GetLoaderInfo pops an idle batch once it yields no info.
    /// </summary>
    private void OnIdleDispose(LoaderBatch batch)
    {
        batch.disposeEvent -= this.OnIdleDispose;
        batch.Dispose();
        LoaderManager.inst.ReleaseBatch(batch);
    }

    /// <summary>
    /// Starts only when no request batch is active and slot 0 has no info; otherwise the batch is
    /// not kept and an error goes to MessageHub.
    /// </summary>
    public void RequestStart(LoaderBatch batch, bool blockScreen = true)
    {
        if (_currRequestBatch == null && this.RequestEnAble)
        {
            _currRequestBatch = batch;
            _currRequestBatch.processEvent += OnRequestProcess;
            LoaderInfo info = _currRequestBatch.GetLoaderInfo();
            _httpQueue[0].Info = info;
            _httpQueue[0].StartHttp();
        }
        else
        {
            MessageHub.inst.OnError("LoaderManager", "no request");
        }
    }

    private void OnRequestProcess(LoaderInfo info)
    {
        if (!IsReady) return;
    }

    /// <summary>
    /// Disposes and pools the active request batch; slot 0's Info is not cleared by this method.
    /// </summary>
    public void ReuqestDone()
    {
        if (_currRequestBatch != null)
        {
            _currRequestBatch.Dispose();
            LoaderManager.inst.ReleaseBatch(_currRequestBatch);
            _currRequestBatch = null;
        }
    }

    /// <summary>
    /// Manual resend on slot 0, only for an info that does not auto-retry and is not mid-send. The
    /// URL is rebuilt from the current SendCount, and assigning Info clears the slot's trash and
    /// finish flag before the restart.
    /// </summary>
    public void RequestRetry()
    {
        if (_currRequestBatch != null  && RequestEnAble)
        {
            LoaderInfo info = _currRequestBatch.GetLoaderInfo();
            if (info != null &&  !info.AutoRetry && !info.IsSending)
            {
                info.URL = NetApi.inst.ReBuildUrl(info.URL, info.SendCount);
                _httpQueue[0].Info = info;
                _httpQueue[0].StartHttp();
                return;
            }
        }
        MessageHub.inst.OnError("LoaderManager", "no retry");
    }

    /// <summary>
    /// True while slot 0 has no info assigned.
    /// </summary>
    public bool RequestEnAble
    {
        get
        {
            return _httpQueue[0].Info == null;
        }
    }

    /// <summary>
    /// Starts at 1 because slot 0 is kept for request batches; returns null before Init or when all
    /// four other slots hold an info.
    /// </summary>
    private LoaderHttp GetLoaderHttp()
    {
        if (_httpQueue == null)
        {
            return null;
        }
        for (int i = 1; i < _httpQueue.Count; i++)
        {
            if (_httpQueue[i].Info == null)
            {
                return this._httpQueue[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Priority order: the current stack batch (last pushed first), then the queued batches in FIFO
    /// order, then idle batches. The stack batch is kept until its dispose event, while an idle
    /// batch is popped once it returns no info.
    /// </summary>
    private LoaderInfo GetLoaderInfo()
    {
        if (_currStackBatch == null && _batchStack.Count > 0)
        {
            _currStackBatch = _batchStack.Pop();
        }

        if (_currStackBatch != null)
        {
            LoaderInfo info = _currStackBatch.GetLoaderInfo();
            if (info != null)
            {
                return info;
            }
        }

        for (int i = 0; i < _batchQueue.Count; i++)
        {
            LoaderInfo info = _batchQueue[i].GetLoaderInfo();
            if (info != null)
            {
                return info;
            }
        }

        if (_idleBatchStack.Count > 0) {
            LoaderInfo info = _idleBatchStack.Peek ().GetLoaderInfo ();
            if (info != null) {
                return info;
            }
            _idleBatchStack.Pop ();
        }

        return null;
    }

    /// <summary>
    /// Starts at most one load per tick, and only into a free slot.
    /// </summary>
    private void AutoLoader(double timestamp)
    {
        LoaderHttp http = GetLoaderHttp();
        if (http != null)
        {
            LoaderInfo info = GetLoaderInfo();
            if (info != null)
            {
                http.Info = info;
                http.StartHttp();
            }
        }
    }

    /// <summary>
    /// Whole seconds since the game started, truncated, so Time.time 12.9 gives 12. Timeouts and
    /// retry windows use this scale.
    /// </summary>
    public int Now
    {
        get
        {
            return (int)Time.time;
        }
    }

    /// <summary>
    /// StartHttp runs without reassigning Info, so the slot keeps its trash list and finish flag
    /// from the failed send.
    /// </summary>
    private void AutoRetry(int timestamp)
    {
        for (int i = 0; i < _httpQueue.Count; i++)
        {
            LoaderInfo info = _httpQueue[i].Info;
            if (info == null || !info.AutoRetry)
            {
                continue;
            }
            if (info.NeedResend() == false)
            {
                continue;
            }

            if (info.ReSendTime > 0)
            {
                info.ReSendTime = 0;
                info.URL = NetApi.inst.ReBuildUrl(info.URL, info.SendCount);
                _httpQueue[i].StartHttp();
            }
        }
    }

    public LoaderBatch PopBatch()
    {
        return _batchPool.Allocate();
    }

    public void ReleaseBatch(LoaderBatch batch)
    {
        _batchPool.Release(batch);
    }

    public LoaderInfo PopInfo()
    {
        return _infoPool.Allocate();
    }

    public void ReleaseInfo(LoaderInfo info)
    {
        _infoPool.Release(info);
    }

    private bool IsReady { get; set; }

    public void Dispose()
    {
        this.IsReady = false;
        // Unsubscribing is skipped when Oscillator is no longer available.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= this.AutoLoader;
            Oscillator.Instance.secondEvent -= this.AutoRetry;
        }
        _infoPool.Clear();
        _batchPool.Clear();
        if (_batchQueue != null)
        {
            _batchQueue.Clear();
            _batchQueue = null;
        }
        if (_batchStack != null)
        {
            _batchStack.Clear();
            _batchStack = null;
        }
        if (_idleBatchStack != null) {
            _idleBatchStack.Clear ();
            _idleBatchStack = null;
        }
        if (_httpQueue != null)
        {
            // Each slot's trash is copied out before LoaderHttp.Dispose clears it, so WWWs still
            // running can be disposed later.
            for (int i = 0; i < _httpQueue.Count; i++)
            {
                totalTrashs.AddRange(_httpQueue[i].Trash);
                _httpQueue[i].Dispose();
            }
            _httpQueue.Clear();
            _httpQueue = null;
        }
        if (_currRequestBatch != null)
        {
            _currRequestBatch.processEvent -= this.OnRequestProcess;
        }
        _currStackBatch = null;
        _currRequestBatch = null;
        ClearTrash();
    }

    public void ClearTrash()
    {
        // Done WWWs are collected first and removed afterwards, so removal never shifts the list
        // being indexed; unfinished ones stay for a later call.
        var list = new List<WWW>();
        for (int i = 0; i < totalTrashs.Count; i++)
        {
            if (totalTrashs[i].isDone)
            {
                totalTrashs[i].Dispose();
                list.Add(totalTrashs[i]);
            }
        }
        for (int i = 0; i < list.Count; i++)
        {
            totalTrashs.Remove(list[i]);
        }
        list.Clear();
    }
}
