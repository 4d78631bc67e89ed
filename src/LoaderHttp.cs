/*
 * Runs one HTTP transfer for the LoaderInfo assigned through Info, as a coroutine started on
 * RequestManager, and reports back through the info's OnProgress, OnResult and OnFailure
 * callbacks. Each WWW it creates is tagged in _manifest with the action, plus the sequence number
 * for requests, so when a retry starts a newer transfer on the same object, isFinish recognises a
 * stale response and drops it. A transfer whose progress stalls for TimeOut seconds is failed at
 * once and parked in trash and _recycles while it keeps running. Each finished transfer to a
 * non-file: URL is recorded through NetWorkDetector.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LoaderHttp
{
    private const int HIDE_BLOCK_TIME = 20000;
    private int _sendTime;
    private LoaderInfo _info;
    /// <summary>
    /// -1 for non-request types; otherwise the sequence number stamped into the latest request
    /// body, shared by every coroutine running on this object.
    /// </summary>
    private int _seqNum = -1;
    private bool hideFullScreen;
    private bool _isFinish;
    private bool isDispose;
    private Dictionary<WWW, String> _recycles = new Dictionary<WWW, string>();
    /// <summary>
    /// Token each WWW was sent under, compared against the current info by isFinish.
    /// </summary>
    private Dictionary<WWW, String> _manifest = new Dictionary<WWW, String>();
    /// <summary>
    /// Timed-out WWWs. LoaderManager collects them on Dispose so they can be disposed once done;
    /// assigning a new Info empties the list.
    /// </summary>
    private List<WWW> trash = new List<WWW>();
    private Stopwatch watch = new Stopwatch();

    public LoaderHttp()
    {
    }

    /// <summary>
    /// Info must be set first. Each call starts a new coroutine even if an earlier transfer on this
    /// object is still running, and isFinish decides which response counts.
    /// </summary>
    public void StartHttp()
    {
        if (_info != null)
        {
            RequestManager.inst.BeginCoroutine(HttpEnum());
        }
        else
        {
            MessageHub.inst.OnError("LoaderHttp", "info is null");
        }
    }

    public float Progress { get; set; }

    public List<WWW> Trash
    {
        get
        {
            return trash;
        }

    }

    /// <summary>
    /// Only sets isDispose and empties the bookkeeping; a running coroutine sees the flag after its
    /// WWW is done and stops without logging or reporting.
    /// </summary>
    public void Dispose()
    {
        trash.Clear();
        _recycles.Clear();
        _manifest.Clear();
        isDispose = true;


    }

    private IEnumerator HttpEnum()
    {
        hideFullScreen = false;
        _info.SendCount++;
        _info.IsSending = true;
        _info.IsTimeOut = false;

        _sendTime = NetServerTime.inst.ServerTimestamp;
        watch.Reset();
        watch.Start();

        byte[] postData = null;
        string requestJson = string.Empty;

        // The client millisecond time doubles as the request id sent in req_id and logged with the
        // RUM data.
        var requestSendTime = (long)Utils.ClientSideUnixUTCMillSeconds;
        var requestId = Utils.ClientSideUnixUTCMillSeconds.ToString();
        var receviceTs = (long)0;
        string action = _info.Action;
        string wwwToken = action;
        
        if (_info.PostData != null)
        {
            // Requests carry the shared sequence number, which this file advances only in
            // CompleteHandler, so a resend reuses it. For example, action "login" with SeqNum 7 is
            // tagged "login_7".
            if (_info.Type == LoaderManager.TYPE_REQUEST)
            {
                _info.PostData["seq"] = NetApi.inst.SeqNum;
                _seqNum = NetApi.inst.SeqNum;
                wwwToken = action + "_" + _seqNum;                
            }
            else
            {
                _seqNum = -1;
            }

            _info.PostData["req_id"] = requestId;

            requestJson = Utils.Object2Json(_info.PostData);
            // The JSON string is kept only for logging; the body actually sent comes from
            // Encryptor.LoaderEncode, and its length becomes RequestSize.
            postData = Encryptor.LoaderEncode(_info);
            _info.RequestSize = postData.Length;
        }

        WWW www = null;
        Progress = 0;
        // Transfers from file: URLs skip all RUM logging below.
        var isLocal = _info.URL.IndexOf("file:") > -1;

        // Encryption takes precedence over the per-type header choice; assets go out without extra
        // headers.
        if (Encryptor.NeedEncrypt(_info))
        {
            www = new WWW(_info.URL, postData, NetApi.inst.EncryptHeaders);
        }
        else
        {
            if (_info.Type == LoaderManager.TYPE_ASSET)
            {
                www = new WWW(_info.URL, postData);
            }
            else if (_info.Type == LoaderManager.TYPE_CONFIG)
            {
                www = new WWW(_info.URL, postData, NetApi.inst.ConfigHeaders);
            }
            else if(_info.Type == LoaderManager.TYPE_NLP)
            {
                //nlp只需要最简单数据
                www = new WWW(_info.URL, _info.RawPostData, _info.Headers);
            }
            else
            {
                www = new WWW(_info.URL, postData, NetApi.inst.Headers);
            }
        }
        var isRetry = string.Empty;
        if (!_manifest.ContainsKey(www)){
            _manifest.Add(www, wwwToken);
        }

        // SendCount was incremented above, so any value over 1 means a resend, and the "_retry"
        // suffix keeps resends apart in the logged action name.
        if (_info.SendCount > 1)
        {
            if (_info.Type == LoaderManager.TYPE_REQUEST)
            {
                RequestManager.inst.ShowRetryTip();
            }

            isRetry = "_retry";
        }

        int startTimeOut = 0;
        int bytes = 0;
        float wwwProgress = 0;

        // Set once on the first send and kept across resends, because LoaderInfo.CanResend
        // measures its retry window from it.
        if(_info.FirstSendTime<0){
            _info.FirstSendTime = LoaderManager.inst.Now;
        }
        bool isCanTimeOut = true;
        while (!www.isDone)
        {
            wwwProgress = www.progress;
            isCanTimeOut = true;
            // Stall detection: the timer starts on the first frame on which progress is unchanged,
            // and it resets whenever progress moves. Now is in whole seconds, so with TimeOut 10 a
            // transfer stuck from Now 100 times out at Now 110.
            if(Progress == wwwProgress && isCanTimeOut){
                if(startTimeOut == 0){
                    startTimeOut = Now;
                }else{
                    if(_info!=null && _info.TimeOut>0 && Now-startTimeOut>=_info.TimeOut){
                        // Once a WWW is in trash or _recycles, its timeout has already been
                        // handled, so later frames skip this block while the loop waits for
                        // isDone.
                        if (!trash.Contains(www) && !_recycles.ContainsKey(www))
                        {
                            // Only the transfer matching the current info may time that info out;
                            // an older WWW left running after a resend leaves the info alone.
                            bool isCurrent = false;
                            if (_seqNum == -1)
                            {
                                if (wwwToken == _info.Action)
                                {
                                    isCurrent = true;
                                    
                                }
                            }
                            else
                            {
                                if (wwwToken == _info.Action + "_" + _seqNum)
                                {
                                    isCurrent = true;
                                }
                            }

                            if (isCurrent)
                            {
                                _sendTime = 0;
                                _info.IsTimeOut = true;
                                _info.IsSending = false;
                                _info.ResponseSize = 0;
                                _info.ResData = null;
                                _info.ResponStatus = "TimeOut";

                                if (!isLocal)
                                {
                                    SaveRequestData(_info.Action + isRetry,
                                        "server_url=" + _info.URL + ";request_param=" + requestJson +
                                        ";requst_send=" + _info.SendCount, _info.ResponStatus,
                                        _info.DurationTime, _info.RequestSize, _info.ResponseSize, requestId,
                                        requestSendTime, receviceTs);
                                }
                                // The info is failed immediately, but the WWW is not aborted; the
                                // loop keeps yielding until the WWW finishes.
                                _recycles.Add(www, _info.Action);

                                if (!trash.Contains(www))
                                {
                                    FaultHandler("timeout time is" + _info.TimeOut);

                                }

                                trash.Add(www);
                            }
                        }
                    }
                }
            }else{
                startTimeOut = 0;
                Progress = wwwProgress;
                ProgressHandler();
            }
            yield return null;
        }

        // Drops the result when the info has already completed, is gone, or now carries a
        // different token. The WWW is disposed and removed from all three collections without any
        // callback.
        if (isFinish(www))
        {
            www.Dispose();
            if (_manifest.ContainsKey(www))
            {
                _manifest.Remove(www);
            }
            if (_recycles.ContainsKey(www))
            {
                _recycles.Remove(www);
            }
            if (trash.Contains(www))
            {
                trash.Remove(www);
            }
            yield break;
        }

        // Elapsed milliseconds since the latest send on this object reset the stopwatch.
        _info.DurationTime = (int)watch.ElapsedMilliseconds;
        ProgressHandler();
        _sendTime = 0;
        _info.IsSending = false;
        receviceTs = (long)Utils.ClientSideUnixUTCMillSeconds;
        if (www.isDone)
        {
            // The STATUS header holds the status line, such as "HTTP/1.1 200 OK", and only its
            // second word "200" is kept. A single-word value is kept whole.
            if (www.responseHeaders != null && www.responseHeaders.ContainsKey("STATUS"))
            {
                var status = www.responseHeaders["STATUS"];
                string[] items = status.Split(' ');
                if (items.Length > 1)
                {
                    status = items[1];
                }

                _info.ResponStatus = status;
                _info.ResponseSize = www.bytes.Length;

            }
        }
        else
        {
            _info.ResponStatus = "UnknownError";
        }
        // After Dispose, nothing is logged or reported for a transfer that was still in flight.
        if (isDispose)
        {
            yield break;
        }
        if (!isLocal)
        {

            //处理404的响应码，LOADER包站点不稳定，IP有时候不可用
            //404的是无法通过WWW.Error获得的，无论IP稳定与否。否则就要做两次WWW请求
            if ((!string.IsNullOrEmpty(www.error) && string.IsNullOrEmpty(_info.ResponStatus)) || _info.ResponStatus == "UnknownError")
            {
                _info.ResponStatus = "404";
            }
            var url = "server_url="+_info.URL;
            

            // Only the gateway actions add the WWW error text to the logged URL field.
            if (_info.Action == "gateway" || _info.Action == "gateway_retry") {
                if (!string.IsNullOrEmpty(www.error))
                {
                    url = url + ";error_message=" + www.error;
                }
            }

            string recycling = string.Empty;
            // Trace: with TimeOut 10, trash holding 3 WWWs and this one at index 1, (3 - 1) * 10 *
            // 1000 = 20000 ms is added to the measured duration.
            var index = trash.IndexOf(www);
            if (index > -1)
            {
                //index放到遍历的尾巴上,这里不应该加上已经进入trash堆栈的uri,只加自己的timeout
                _info.DurationTime = (trash.Count - index) * _info.TimeOut *1000 + _info.DurationTime;
            }

            if (_recycles.ContainsKey(www))
            {
                _recycles.Remove(www);
            }
            if (_manifest.ContainsKey(www))
            {
                _manifest.Remove(www);
            }
            SaveRequestData(_info.Action + isRetry, url+";request_param="+requestJson, _info.ResponStatus,
                _info.DurationTime, _info.RequestSize, _info.ResponseSize, requestId,requestSendTime,receviceTs);
        }

        if (www == null || !www.isDone)
        {
            FaultHandler("unknown error");
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
            // A WWW already in trash had FaultHandler called at its timeout, so its error is not
            // reported a second time.
            if (!trash.Contains(www))
            {
                FaultHandler(www.error);
            }
        }
        else if (www.bytes != null && www.bytes.Length == 0)
        {
            var url = "server_url="+_info.URL;
            SaveRequestData("EmptyContent_" + _info.Action + isRetry, url+";request_param="+requestJson, _info.ResponStatus,
                _info.DurationTime, _info.RequestSize, _info.ResponseSize, requestId,requestSendTime,receviceTs);
            if (!trash.Contains(www))
            {
                FaultHandler(www.error);

            }
        }
        else
        {
            CompleteHandler(www.bytes);
        }

        if (www != null)
        {
            www.Dispose();
        }
    }

    /// <summary>
    /// Returns true when this WWW's response must be ignored. A WWW missing from _manifest, as
    /// after Dispose cleared it, is not rejected here.
    /// </summary>
    private bool isFinish(WWW www)
    {
        if (_isFinish || _info == null)
        {
            return true;
        }
        if (_info != null && _manifest.ContainsKey(www))
        {
            if (_seqNum < 0)
            {
                if (_info.Action != _manifest[www])
                {
                    return true;
                }
            }
            else
            {
                var action = _info.Action + "_" + _seqNum;
                if (action != _manifest[www])
                {
                    return true;
                }
            }
        }
        return false;
    }

    private int Now
    {
        get
        {
            return LoaderManager.inst.Now;
        }
    }

    private void SaveRequestData(string action,string httpUrl, string httpStatus,
        int httpLatency,int requestSize,int responseSize,string requestId ,long requestTs,long receiveTs)
    {
        NetWorkDetector.Instance.SaveRUMData(action,httpUrl,httpStatus,httpLatency,requestSize,responseSize,requestId
            ,requestTs,receiveTs);
        
    }

    private void ProgressHandler()
    {
        if (_info != null && _info.OnProgress != null)
        {
            _info.OnProgress(this);
        }
    }

    /// <summary>
    /// Delivers only the first successful result until Info is reassigned. For requests it advances
    /// NetApi's sequence number before the callback, so the next request gets a new seq, and the
    /// body is passed through Utils.DecodeByGzip into ResData.
    /// </summary>
    private void CompleteHandler(byte[] bytes)
    {
        if (_isFinish)
        {
            return;
        }
        _isFinish = true;
        if (_info != null && _info.OnResult != null)
        {
            if (_info.Type == LoaderManager.TYPE_REQUEST)
            {
                NetApi.inst.SeqNum = NetApi.inst.SeqNum + 1;
            }
            _info.ResData = Utils.DecodeByGzip(bytes);
            _info.OnResult(this);
        }
    }

    /// <summary>
    /// Every failure drops the saved server_ip preference and rebuilds the server URL when server
    /// IPs are in use, before OnFailure runs.
    /// </summary>
    private void FaultHandler(string error)
    {
        PlayerPrefsEx.DeleteKey("server_ip");
		if (NetApi.inst.IsUseServerIP ())
			NetApi.inst.BuildFinalServerURL ();
        if (_info != null && _info.OnFailure != null)
        {
            _info.ErrorMsg = error;
            _info.ResData = null;
            _info.OnFailure(this);
        }

    }

    public LoaderInfo Info
    {
        get { return _info; }
        // Resets the finish flag and trash for a fresh transfer. _manifest and _recycles are kept,
        // so responses from earlier WWWs are still filtered.
        set
        {
            _isFinish = false;
            trash.Clear();
            this._info = value;
        }
    }
}
