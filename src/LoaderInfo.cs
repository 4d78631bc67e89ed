/*
 * Holds the state of one load: its target and encoding, its callbacks, and the retry, timing and
 * size figures that LoaderHttp and LoaderManager write while it runs. Instances are handed out and
 * taken back by LoaderManager's pool through PopInfo and ReleaseInfo, and Dispose clears most
 * fields for reuse. CanResend decides whether a failed load may go again, and NeedResend reports
 * that decision to LoaderManager.AutoRetry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LoaderInfo
{
    /// <summary>
    /// The loader type of a plain download (LoaderManager.TYPE_OTHER): sent as it is, encrypted
    /// only when ForceEncrypt is set.
    /// </summary>
    public static class FileType
    {
        public const int Normal = LoaderManager.TYPE_OTHER;
    }

    /// <summary>
    /// The loader type whose body and headers are sent raw (LoaderManager.TYPE_NLP).
    /// </summary>
    public static class eLoadType
    {
        public const int Raw = LoaderManager.TYPE_NLP;
    }

    private string _url;
    private string _action;
    private string _errorMsg;
    private int _type;
    private int _timeout;
    /// <summary>
    /// With the default of 1, the count is used up by the first send, so CanResend then allows
    /// retries only within the RetryMaxTime window.
    /// </summary>
    private int _maxResendCount = 1;
    private int _sendCount;
    /// <summary>
    /// Stays -1 until LoaderHttp records the first send, in LoaderManager.Now seconds.
    /// </summary>
    private int _fristSendTime = -1;
    private int _reSendTime;
    private bool _autoRetry;
    private bool _isWorker;
    private bool _isSending;
    private bool _forceEncrypt;
    private Hashtable _postData;
    private byte[] _resData;
    private System.Action<LoaderHttp> _onResult;
    private System.Action<LoaderHttp> _onFailure;
    private System.Action<LoaderHttp> _onProgress;
    private System.Action<bool, object> _onCallback;
    private bool _isTimeOut;
    private int _retryMaxTime;
    private bool _needResend;
    private int _totalBytes;
    private int _currentBytes;
    private string _responStatus = string.Empty;
    private bool _blockScreen;
    private int _requestSize;
    private int _responseSize;
    private int _durationTime;

    public LoaderInfo()
    {

    }

    public string URL
    {
        get
        {
            return this._url;
        }
        set
        {
            this._url = value;
        }
    }

    public string Action
    {
        get
        {
            return this._action;
        }
        set
        {
            this._action = value;
        }
    }

    public bool IsTimeOut
    {
        get
        {
            return this._isTimeOut;
        }
        set
        {
            this._isTimeOut = value;
        }
    }

    public string ErrorMsg
    {
        get
        {
            return this._errorMsg;
        }
        set
        {
            this._errorMsg = value;
        }
    }

    public int Type
    {
        get
        {
            return this._type;
        }
        set
        {
            this._type = value;
        }
    }

    /// <summary>
    /// Seconds without progress before LoaderHttp fails the transfer; zero or less turns the stall
    /// check off.
    /// </summary>
    public int TimeOut
    {
        get
        {
            return this._timeout;
        }
        set
        {
            this._timeout = value;
        }
    }

    /// <summary>
    /// LoaderHttp increments it at the start of every send, so the first send counts too.
    /// </summary>
    public int SendCount
    {
        get
        {
            return this._sendCount;
        }
        set
        {
            this._sendCount = value;
        }
    }

    public int MaxResendCount
    {
        get
        {
            return this._maxResendCount;
        }
        set
        {
            this._maxResendCount = value;
        }
    }

    /// <summary>
    /// Returns the result of the last CanResend call without recomputing it; after Dispose it is
    /// false until CanResend runs again.
    /// </summary>
    public bool NeedResend()
    {
        return _needResend;
    }

    /// <summary>
    /// Allows a resend while SendCount is below MaxResendCount, and after that only within
    /// RetryMaxTime seconds of the first send. Example: MaxResendCount 4, SendCount 4,
    /// FirstSendTime 100 gives a diff of 20 at Now 120, which is under 30 and allowed, but at Now
    /// 131 it is refused. With the count used up and no first send recorded, it returns false.
    /// </summary>
    public bool CanResend()
    {
        _needResend = false;
        if (SendCount < MaxResendCount)
        {
            _needResend = true;
            return _needResend;
        }

        if (FirstSendTime > -1)
        {
            var diff = LoaderManager.inst.Now - FirstSendTime;
            if (RetryMaxTime <= 0 && RetryMaxTime <= 0)
            {
                // The 30-second default is written back into the property, not just used for this
                // call.
                RetryMaxTime = 30;
            }
          
            _needResend = diff < RetryMaxTime;

            return _needResend;
        }
        return _needResend;
    }

    public int RetryMaxTime
    {
        get
        {
            return this._retryMaxTime;
        }
        set
        {
            this._retryMaxTime = value;
        }
    }

    public int FirstSendTime
    {
        get
        {
            return this._fristSendTime;
        }
        set
        {
            this._fristSendTime = value;
        }
    }

    /// <summary>
    /// LoaderManager.AutoRetry restarts the load only while this is above zero, and sets it back to
    /// 0 when it does.
    /// </summary>
    public int ReSendTime
    {
        get
        {
            return this._reSendTime;
        }
        set
        {
            this._reSendTime = value;
        }
    }

    /// <summary>
    /// True hands resends to LoaderManager.AutoRetry; LoaderManager.RequestRetry refuses infos with
    /// this set.
    /// </summary>
    public bool AutoRetry
    {
        get
        {
            return this._autoRetry;
        }
        set
        {
            this._autoRetry = value;
        }
    }

    public bool IsWroker
    {
        get
        {
            return this._isWorker;
        }
        set
        {
            this._isWorker = value;
        }
    }

    public bool IsSending
    {
        get
        {
            return this._isSending;
        }
        set
        {
            this._isSending = value;
        }
    }

    public bool ForceEncrypt
    {
        get
        {
            return this._forceEncrypt;
        }
        set
        {
            this._forceEncrypt = value;
        }
    }

    public Hashtable PostData
    {
        get
        {
            return this._postData;
        }
        set
        {
            this._postData = value;
        }
    }

    public byte[] ResData
    {
        get
        {
            return this._resData;
        }
        set
        {
            this._resData = value;
        }
    }

    /// <summary>
    /// Called by LoaderHttp after ResData holds the decoded body, at most once until a new Info is
    /// assigned there.
    /// </summary>
    public System.Action<LoaderHttp> OnResult
    {
        get
        {
            return this._onResult;
        }
        set
        {
            this._onResult = value;
        }
    }

    /// <summary>
    /// Called on a stall timeout and on each failed response, with ErrorMsg set and ResData
    /// cleared.
    /// </summary>
    public System.Action<LoaderHttp> OnFailure
    {
        get
        {
            return this._onFailure;
        }
        set
        {
            this._onFailure = value;
        }
    }

    /// <summary>
    /// Called whenever the WWW progress value changes and once more when the transfer ends.
    /// </summary>
    public System.Action<LoaderHttp> OnProgress
    {
        get
        {
            return this._onProgress;
        }
        set
        {
            this._onProgress = value;
        }
    }

    public System.Action<bool, object> OnCallback
    {
        get
        {
            return this._onCallback;
        }
        set
        {
            this._onCallback = value;
        }
    }

    public int TotalBytes
    {
        get
        {
            return this._totalBytes;
        }
        set
        {
            this._totalBytes = value;
        }
    }

    public int CurrentBytes
    {
        get
        {
            return this._currentBytes;
        }
        set
        {
            this._currentBytes = value;
        }
    }

    public string ResponStatus
    {
        get
        {
            return this._responStatus;
        }
        set
        {
            this._responStatus = value;
        }
    }

    public bool BlockScreen
    {
        get
        {
            return this._blockScreen;
        }
        set
        {
            this._blockScreen = value;
        }
    }

    public int RequestSize
    {
        get
        {
            return this._requestSize;
        }
        set
        {
            this._requestSize = value;
        }
    }

    public int ResponseSize
    {
        get
        {
            return this._responseSize;
        }
        set
        {
            this._responseSize = value;
        }
    }

    /// <summary>
    /// Milliseconds from send to response; for a WWW that had timed out, TimeOut seconds per later
    /// trash entry are added.
    /// </summary>
    public int DurationTime
    {
        get
        {
            return this._durationTime;
        }
        set
        {
            this._durationTime = value;
        }
    }

    /// <summary>
    /// Used only for the raw type (eLoadType.Raw), which sends RawPostData with these headers
    /// instead of the encoded PostData.
    /// </summary>
    public Dictionary<string, string> Headers { get; set; }

    public byte[] RawPostData { get; set; }
    

    public override string ToString()
    {
        // The format indices place URL last even though it is argument 0.
        return string.Format("[LoaderInfo]: Action={1}, PostData={2}, ResData={3}, URL={0}", this.URL, this.Action, Utils.Object2Json(this.PostData), Utils.ByteArray2String(this.ResData));
    }

    /// <summary>
    /// Builds a fresh info carrying only Action, OnCallback and PostData["params"]["args"], which
    /// becomes the new PostData; without a "params" key, PostData stays null. URL, Type and the
    /// counters stay at defaults, and the args table is the same object rather than a copy, so
    /// edits show in both.
    /// </summary>
    public LoaderInfo Clone()
    {
        LoaderInfo info = new LoaderInfo();
        info.Action = this.Action;

        Hashtable ht = null;
        if (this.PostData != null)
        {
            if (PostData.ContainsKey("params"))
            {
                var par = PostData["params"] as Hashtable;
                if (par.ContainsKey("args") && par["args"] != null)
                {
                    ht = par["args"] as Hashtable;
                }
            }
        }

        info.PostData = ht;
        info.OnCallback = this.OnCallback;
        return info;
    }


    /// <summary>
    /// Resets the state so the instance can go back to the pool. RetryMaxTime, the byte
    /// counters and BlockScreen are not reset.
    /// </summary>
    public void Dispose()
    {
        _fristSendTime = -1;
        _durationTime = 0;
        // Null here versus the initial empty string makes no difference to LoaderHttp's 404 check,
        // which tests for null or empty.
        _responStatus = null;
        _requestSize = 0;
        _responseSize = 0;
        _url = null;
        _type = 0;
        _timeout = 0;
        _sendCount = 0;
        _reSendTime = 0;
        _action = null;
        _isWorker = false;
        _autoRetry = false;
        _isSending = false;
        _postData = null;
        _errorMsg = null;
        _resData = null;
        _onResult = null;
        _onFailure = null;
        _onCallback = null;
        _onProgress = null;
        _forceEncrypt = false;
        _isTimeOut = false;
        _needResend = false;
        Headers = null;
        RawPostData = null;
    }
}
