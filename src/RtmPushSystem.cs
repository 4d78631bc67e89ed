/*
 * Implements IPushSystem over an RTM client. DoConnect lazily creates a TSocketClient for a
 * randomly chosen push node, wraps it in a TRtmClient, connects asynchronously and then
 * authenticates. Each stage writes NetApi.inst.RTM_Status and ends by invoking the callback stored
 * by DoConnect. Send, history and online-user calls forward to _rtmc.client with callbacks built
 * by the RtmCallback.Pop helpers. When no client exists they return without invoking the caller's
 * callback. After every successful authentication except the first, CheckConsistency fetches the
 * newest message and raises OnConsistentError when its body differs from the static
 * _lastPushMsgContent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rtm.Rpc;
using Rtm.Connection;
using Thrift.Collections;
using UnityEngine;

public class RtmPushSystem : IPushSystem {

    /// <summary>
    /// MTYPE_NORMAL tags JSON messages from Send and SendGroup; MTYPE_PUSH tags the string messages
    /// from PushGroup.
    /// </summary>
    public const int MTYPE_NORMAL = 100;
    public const int MTYPE_PUSH = 120;
    /// <summary>
    /// Compared with the difference between timestamps passed to Process, so its unit is whatever
    /// the caller's timestamps use.
    /// </summary>
    public const int PING_INTERVAL = 30;

    private int _sPingTime;

    private long _userChannel;

    private Action<bool> _connectCallback;

    // rtm
    private TSocketClient _sc;
    private TRtmClient _rtmc;
    private RtmCallback.Rtm_Process _rtmProcess;
    /// <summary>
    /// Stays false until the first successful authentication; after that, each further success
    /// counts as a reconnect and triggers the consistency check.
    /// </summary>
    private bool _reconnect = false;

    /// <summary>
    /// This field is static, so every instance shares it and the consistency check compares against
    /// it.
    /// </summary>
    public static string _lastPushMsgContent;
    private int _lastMsgOnAuth = -1;

    public event Action OnConsistentError;

    public bool ConnectionState {
        get {
            return _rtmc != null && _rtmc.Connected;
        }
    }

    public void Init (long userChannel) {
        _userChannel = userChannel;
        // init inner event
        _reconnect = false;
        // Resets both this instance's mark and the shared RtmCallback.LastTimeMark.
        _lastMsgOnAuth = RtmCallback.LastTimeMark = -1;
        _lastPushMsgContent = string.Empty;
    }
    
    #region RM
    /// <summary>
    /// Builds the socket and RTM client only when they are missing. With a non-empty node list, a
    /// random node replaces RTM_URL; the int overload of Random.Range excludes its upper bound, so
    /// three nodes give an index of 0 to 2. On success the chosen URL is stored back into RTM_URL.
    /// </summary>
    private void InitRtm () {
        if (_sc == null) {
            string nodeUrl = NetApi.inst.RTM_URL;
            ArrayList psNodes = NetApi.inst.PushSystemNodes;
            if (psNodes != null && psNodes.Count > 0) {
                int idx = UnityEngine.Random.Range (0, psNodes.Count);
                nodeUrl = psNodes[idx] as string;
            }
            if (!string.IsNullOrEmpty (nodeUrl)) {
                try {
                    _sc = new TSocketClient (nodeUrl);
                    _sc.SetConnectionTimeout (NetApi.inst.ConnectTimout);
                    _sc.Timeout = NetApi.inst.PushSystemTimeout;
                    NetApi.inst.RTM_URL = nodeUrl;
                }
                catch (Exception e) {
                    NetApi.inst.RTM_Status = NetApi.RTMSTATE.ConnectionFail;
                    NetApi.inst.RTMError = e.Message;
                }
            }
        }
        // Reached when the URL was empty or the constructor threw; the waiting caller then
        // receives false.
        if (_sc == null) {
            if (_connectCallback != null) {
                _connectCallback (false);
            }
            return;
        }
        if (_rtmProcess == null) {
            _rtmProcess = Disconnect;
        }
        if (_rtmc == null) {
            // The client is created once and reused until ResetRtm clears it.
            _rtmc = new TRtmClient (_sc, _rtmProcess, NetApi.inst.PushSystemTimeout, 5000, NetApi.inst.PushSystemPingTimeout);
        }
    }

    // update for ping
    private void Process (int timestamp) {
        // Pings only while connected and once the interval is exceeded; after a ping at 100,
        // timestamp 131 pings again and 130 does not.
        if (_rtmc != null && _rtmc.Connected && (timestamp - _sPingTime) > PING_INTERVAL) {
            _sPingTime = timestamp;
            this.Ping ();
        }
    }

    /// <summary>
    /// Clearing _reconnect means the next successful authentication is treated as a first
    /// connection and skips the consistency check.
    /// </summary>
    private void ResetRtm () {
        _sc = null;
        _reconnect = false;
        _rtmProcess = null;
        if (_rtmc != null) {
            _rtmc.Close ();
            _rtmc = null;
        }
    }

    private void Disconnect () {
        if (_connectCallback != null) {
            _connectCallback (false);
        }
    }

    private void Auth () {
        if (_rtmc != null) {
            NetApi.inst.RTM_Status = NetApi.RTMSTATE.InAuth;
            _rtmc.client.Auth (NetApi.inst.PushSystemId, _userChannel, NetApi.inst.RtmToken, RtmCallback.PopRtm_Auth (AuthCallback));
            // Records the shared time mark at the moment authentication is sent.
            _lastMsgOnAuth = RtmCallback.LastTimeMark;
        }
    }

    private void AuthCallback (bool ret) {
        if (ret) {
            // The flag is checked before it is set, so the first success skips CheckConsistency
            // and every later one runs it.
            if (_reconnect) {
                this.CheckConsistency ();
            }
            _reconnect = true;
        }
        if (!ret) {
            NetApi.inst.RTM_Status = NetApi.RTMSTATE.AuthFail;
        }
        else {
            NetApi.inst.RTM_Status = NetApi.RTMSTATE.Success;
        }
        if (_connectCallback != null) {
            _connectCallback (ret);
        }
    }

    private void Ping () {
        if (_rtmc != null) {
            _rtmc.client.Ping (RtmCallback.PopRtm_Ping ());
        }
    }

    private void ClearUnread () {
        if (_rtmc != null) {
            _rtmc.client.CheckUnread (RtmCallback.PopRtm_ClearUnread ());
        }
    }

    private void CheckUnread () {
        if (_rtmc != null) {
            _rtmc.client.CheckUnread (RtmCallback.PopRtm_CheckUnread (UnreadMsg));
        }
    }

    /// <summary>
    /// Requests history once for each parameter in the list; a null list does nothing.
    /// </summary>
    private void UnreadMsg (List<MsgParam> hlist) {
        if (_rtmc != null && hlist != null) {
            for (int i = 0; i < hlist.Count; i++) {
                _rtmc.client.HistoryMsg (hlist[i], RtmCallback.PopRtm_UnreadMsg ());
            }
        }
    }
    #endregion

    /// <summary>
    /// Closes the client and clears callbacks and counters so that a later Init and DoConnect start
    /// fresh.
    /// </summary>
    public void Dispose () {
        ResetRtm ();
        _lastMsgOnAuth = RtmCallback.LastTimeMark = -1;

        _lastPushMsgContent = string.Empty;
        // inner event
        _connectCallback = null;
        _sPingTime = 0;
        _userChannel = 0;
    }

    /// <summary>
    /// When not connected, the callback is stored and authentication follows from
    /// AsyncConnectCallback. When already connected, authentication runs immediately, but the new
    /// callback is not stored, so the result goes to the previously stored one.
    /// </summary>
    public void DoConnect (List<long> ids, Action<bool> callback) {
        if (_rtmc == null || !_rtmc.Connected) {
            _connectCallback = callback;

            NetApi.inst.RTM_Status = NetApi.RTMSTATE.InConnection;

            InitRtm ();
            if (_rtmc != null) {
                _rtmc.AsyncConnect (AsyncConnectCallback);
            }
        }
        if (_rtmc != null && _rtmc.Connected) {
            Auth ();
        }
    }

    private void AsyncConnectCallback (bool connected, string msg) {
        if (connected) {
            NetApi.inst.RTM_Status = NetApi.RTMSTATE.ConnectionSuccess;
            Auth ();
        }
        else {
            NetApi.inst.RTM_Status = NetApi.RTMSTATE.ConnectionFail;
            Disconnect ();
        }
    }

    /// <summary>
    /// Reports success without contacting the server; GroupLeave does the same.
    /// </summary>
    public void GroupJoin (long id, Action<bool> callback) {
        if (callback != null) {
            callback (true);
        }
    }

    public void GroupLeave (long id, Action<bool> callback) {
        if (callback != null) {
            callback (true);
        }
    }

    public void Send (long id, object msg, Action<bool> callback) {
        if (_rtmc != null) {
            _rtmc.client.Send (id, MTYPE_NORMAL, Utils.Object2Json(msg), RtmCallback.PopRtm_Send (callback));
        }
    }

    public void SendGroup (long id, object msg, Action<bool> callback) {
        if (_rtmc != null) {
            _rtmc.client.SendGroup (id, MTYPE_NORMAL, Utils.Object2Json(msg), RtmCallback.PopRtm_SendGroup (callback));
        }
    }

    /// <summary>
    /// Unlike SendGroup, this sends msg.ToString() rather than JSON, and a null message returns
    /// without invoking the callback.
    /// </summary>
    public void PushGroup (long id, object msg, Action<bool> callback) {
        if (_rtmc != null) {
            if (msg == null) {
                return;
            }
            _rtmc.client.SendGroup (id, MTYPE_PUSH, msg.ToString (), RtmCallback.PopRtm_SendGroup (callback));
        }
    }

    public void GetOnlineUsers (List<long> uids, Action<List<long>> callback) {
        if (_rtmc != null) {
            _rtmc.client.GetOnlineUsers (uids, RtmCallback.PopRtm_GetOnlineUsers (callback));
        }
    }

    /// <summary>
    /// Uses MsgParamNew with Msg_type 1 and restricts results to the single message type mType;
    /// GroupHistoryMessage differs only in Msg_type 2.
    /// </summary>
    public void HistoryMessage (long id, int num, long offset, Action<MsgResult> callback, byte mType) {
        if (_rtmc != null) {
			MsgParamNew param=new MsgParamNew();
			param.Msg_type=1;
			param.From_xid=id;
			param.Num=num;
			param.Offset=offset;
            param.Mtypes = new THashSet<byte>() { mType };
            _rtmc.client.HistoryMsgNew (param, RtmCallback.PopRtm_HistoryMsg (callback));
        }
    }

    public void GroupHistoryMessage (long id, int num, long offset, Action<MsgResult> callback, byte mType) {
        if (_rtmc != null) {
			MsgParamNew param=new MsgParamNew();
			param.Msg_type=2;
			param.From_xid=id;
			param.Num=num;
			param.Offset=offset;                   
            param.Mtypes = new THashSet<byte>() { mType };
            _rtmc.client.HistoryMsgNew (param, RtmCallback.PopRtm_HistoryMsg (callback));
        }
    }

	/// <summary>
	/// Uses the older MsgParam and HistoryMsgP2P, which have no message-type filter.
	/// </summary>
	public void PersenalHistoryMessage (long id, int num, long offset, Action<MsgResult> callback) {
        if (_rtmc != null) {
			MsgParam param=new MsgParam();
			param.Msg_type=1;
			param.From_xid=id;
			param.Num=num;
			param.Offset=offset;
			_rtmc.client.HistoryMsgP2P (param, RtmCallback.PopRtm_HistoryMsg (callback));
        }
    }

    #region CallBack
    public void CheckConsistency () {
        if (_lastPushMsgContent != null) {
            // Requests one message (num 1, offset -1) for id 100 with message type 90.
            HistoryMessage (100, 1, -1, ConsistencyCheckCallback, 90);
        }
    }

    private void ConsistencyCheckCallback (MsgResult result) {
        // Empty or missing results end the check silently.
        if (result == null || result.Msgs == null || 1 > result.Msgs.Count) {
            return;
        }
        MsgContent mc = result.Msgs[0];
        if (mc == null) {
            return;
        }
        // string.Compare here is culture-sensitive; any non-zero result raises the event.
        if (_lastPushMsgContent != null && string.Compare (mc.Body, _lastPushMsgContent) != 0) {
            if (OnConsistentError != null) {
                OnConsistentError ();
            }
        }
    }
    #endregion
}
