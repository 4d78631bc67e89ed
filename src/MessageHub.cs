/*
 * Buffers incoming messages and history results in queues and handles them on each Oscillator
 * update tick, once Init has subscribed Process. Each tick first runs every queued history result,
 * then takes at most one message. That message updates the server time, passes its data to
 * DB.DBManager, merges its payload into the HubPort for its action, runs its callback and goes
 * back to the pool.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

public class MessageHub
{

    static MessageHub _instance;

    /// <summary>
    /// One HubPort per action name, created on first request and removed only in Dispose.
    /// </summary>
    Dictionary<string, HubPort> _dic = new Dictionary<string, HubPort>(512);

    /// <summary>
    /// Backs PopMsgInfo and ReleaseMsgInfo; it is null until Init runs and again after Dispose.
    /// </summary>
    ObjectPool<MessageInfo> _mInfoPool;

    public bool showMsgBody = true;

    /// <summary>
    /// Thread-safe queues created in Init: OnMessage and PushHistoryResult fill them and Process
    /// drains them; Dispose sets them to null so later ticks return early.
    /// </summary>
    ConcurrentQueue<MessageInfo> _recordQueue;
    ConcurrentQueue<HistoryMsgReslut> _historyMsgQueue;

    #region Public Func

    /// <summary>
    /// Created lazily on first access; Init must still be called before OnMessage or
    /// PushHistoryResult, since the queues are created there.
    /// </summary>
    public static MessageHub inst
    {
        get
        {
            if (_instance == null)
                _instance = new MessageHub();
            return _instance;
        }
    }

    public void Init()
    {
        Oscillator.Instance.updateEvent += Process;
        _mInfoPool = new ObjectPool<MessageInfo>();
        _recordQueue = new ConcurrentQueue<MessageInfo>();
        _historyMsgQueue = new ConcurrentQueue<HistoryMsgReslut>();
    }

    void Process(double timestamp)
    {
      
        ProcessHistoryMessage();
        if (_recordQueue == null)
            return;
        MessageInfo tempMsg;
        MessageInfo msg;
        // Only one message is taken per tick, so a burst of N messages needs N ticks to dispatch.
        if (_recordQueue.TryPeek(out tempMsg) && _recordQueue.TryDequeue(out msg))
        {
                PushMessage(msg);
        }
    }

    void ShowMessageLog(MessageInfo msg)
    {
        if ((msg.Action == null || !msg.Action.Equals("Player:ping")) && showMsgBody)
        {
        }
    }

    void PushMessage(MessageInfo msgInfo)
    {
            // A positive stamp is divided by 1000 for the server clock, so 1500 becomes 1.5; Data
            // is passed on only in this case, together with the raw stamp.
            if (msgInfo.TimeStamp > 0)
            {
                NetServerTime.inst.SetServerTime(msgInfo.TimeStamp / 1000d);
                if (msgInfo.Data != null)
                {
                    DB.DBManager.inst.ReciveDatas(msgInfo.Data, msgInfo.TimeStamp);
                }
                
            }
            if (msgInfo.Action != null)
                GetPortByAction(msgInfo.Action).MergeMessage(msgInfo.Payload);
            if (msgInfo.Callback != null)
                msgInfo.Callback(msgInfo.Ret, msgInfo.Payload);
            // The message is cleared and returned to the pool, so callers must not keep a
            // reference to it after the callback.
            ReleaseMsgInfo(msgInfo);
    }

    public void OnMessage(MessageInfo msgInfo)
    {
        if (msgInfo != null)
        {
            _recordQueue.Enqueue(msgInfo);
        }
        else
        {
            OnError("OnMessage", "msgInfo is null");
        }
    }

    public void OnError(string action, string error)
    {
    }

    #endregion

    #region Private Func

    /// <summary>
    /// Callers fill the returned instance and hand it to OnMessage, which returns it to the pool
    /// after dispatch.
    /// </summary>
    public MessageInfo PopMsgInfo()
    {
        return _mInfoPool.Allocate();
    }

    public void ReleaseMsgInfo(MessageInfo msgInfo)
    {
        msgInfo.Dispose();
        _mInfoPool.Release(msgInfo);
    }

    /// <summary>
    /// Gets the HubPort by action.
    /// </summary>
    /// <returns>The port by action.</returns>
    /// <param name="action">Action.</param>
    public HubPort GetPortByAction(string action)
    {
        // An unknown action gets a new HubPort stored under its name, so repeated calls with the
        // same action return the same port.
        if (!_dic.ContainsKey(action))
        {
            _dic[action] = new HubPort(action);
        }

        return _dic[action];
    }

    #endregion

    public void Dispose()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= Process;
        }

        // Each port is disposed before the dictionary is cleared; the pool and queues are dropped,
        // so Init must run again before the hub can be used.
        System.Collections.IDictionaryEnumerator it = _dic.GetEnumerator();
        while (it.MoveNext())
        {
            (it.Entry.Value as HubPort).Dispose();
        }
        _dic.Clear();

        if (_mInfoPool != null)
        {
            _mInfoPool.Clear();
            _mInfoPool = null;
        }

        _recordQueue = null;
        _historyMsgQueue = null;
    }

    public void PushHistoryResult(HistoryMsgReslut result)
    {
        if (result == null)
            return;
        _historyMsgQueue.Enqueue(result);
    }

    void ProcessHistoryMessage()
    {
        if (_historyMsgQueue == null)
            return;
        HistoryMsgReslut result;
        // Unlike messages, all queued results are drained in one tick, and each is disposed after
        // its call, which drops its callback and parameter.
        while (_historyMsgQueue.TryDequeue(out result))
        {
            if (result != null)
            {
                result.Call();
                result.Dispose();
            }
        }
    }

    /// <summary>
    /// Pairs a callback with its MsgResult so the call can run later on the update tick.
    /// </summary>
    public class HistoryMsgReslut
    {
        public Action<Rtm.Connection.MsgResult> callback;
        public Rtm.Connection.MsgResult param;
        public void Call()
        {
            if (callback != null)
                callback(param);
        }

        public void Dispose()
        {
            callback = null;
            param = null;
        }
    }

}
