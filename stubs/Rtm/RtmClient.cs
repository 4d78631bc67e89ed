// Stand-in for the real-time messaging SDK (namespace Rtm.Rpc): the client of the messaging gate
// and its callbacks, talking to the in-memory service (RtmRooms). Every answer comes back on the
// engine's main loop, in a later frame, as the network's would. Messages pushed to this client
// (sent to a room by another client, or to this user) are handed to RtmCallback.OnPushMsg.
using System;
using System.Collections.Generic;
using Rtm.Connection;

namespace Rtm.Rpc
{
    /// <summary>The answer a request waits for, and the client's push listeners.</summary>
    public class RtmCallback
    {
        public delegate void Rtm_Process();
        public delegate void Rtm_Push(MsgContent msg);

        /// <summary>When the last pushed message was sent, in seconds since 1970; -1 for none.</summary>
        public static int LastTimeMark = -1;

        /// <summary>Raised for each message pushed to a signed-in client of this process.</summary>
        public static event Rtm_Push OnPushMsg;

        readonly Action<object> answer;

        RtmCallback(Action<object> answer)
        {
            this.answer = answer;
        }

        internal void Answer(object result)
        {
            if (answer != null) answer(result);
        }

        internal static void Push(MsgContent msg)
        {
            LastTimeMark = msg.Mtime;
            Rtm_Push listeners = OnPushMsg;
            if (listeners != null) listeners(msg);
        }

        public static RtmCallback PopRtm_Auth(Action<bool> callback)
        {
            return new RtmCallback(r => { if (callback != null) callback((bool)r); });
        }

        public static RtmCallback PopRtm_Ping()
        {
            return new RtmCallback(null);
        }

        public static RtmCallback PopRtm_CheckUnread(Action<List<MsgParam>> callback)
        {
            return new RtmCallback(r => { if (callback != null) callback((List<MsgParam>)r); });
        }

        /// <summary>The unread list is only fetched; fetching the talks clears it.</summary>
        public static RtmCallback PopRtm_ClearUnread()
        {
            return new RtmCallback(null);
        }

        /// <summary>Unread messages are handed to the push listeners, oldest first.</summary>
        public static RtmCallback PopRtm_UnreadMsg()
        {
            return new RtmCallback(r =>
            {
                MsgResult result = (MsgResult)r;
                if (result == null || result.Msgs == null) return;
                for (int i = result.Msgs.Count - 1; i >= 0; i--) Push(result.Msgs[i]);
            });
        }

        public static RtmCallback PopRtm_Send(Action<bool> callback)
        {
            return PopRtm_Auth(callback);
        }

        public static RtmCallback PopRtm_SendGroup(Action<bool> callback)
        {
            return PopRtm_Auth(callback);
        }

        public static RtmCallback PopRtm_GetOnlineUsers(Action<List<long>> callback)
        {
            return new RtmCallback(r => { if (callback != null) callback((List<long>)r); });
        }

        public static RtmCallback PopRtm_HistoryMsg(Action<MsgResult> callback)
        {
            return new RtmCallback(r => { if (callback != null) callback((MsgResult)r); });
        }
    }

    /// <summary>The connection to the messaging gate.</summary>
    public class TRtmClient
    {
        readonly RtmGateClient gateClient;

        public TRtmClient(TSocketClient socket, RtmCallback.Rtm_Process onClosed, int timeout, int connectRetryDelay, int pingTimeout)
        {
            gateClient = new RtmGateClient();
        }

        public RtmGateClient client { get { return gateClient; } }

        public bool Connected { get { return gateClient.Connected; } }

        public void AsyncConnect(Action<bool, string> callback)
        {
            gateClient.Connected = true;
            RtmMainLoop.Post(() => { if (callback != null) callback(true, string.Empty); });
        }

        public void Close()
        {
            gateClient.Connected = false;
            gateClient.SignedIn = false;
            RtmRooms.SignOut(gateClient);
        }
    }

    /// <summary>The gate's requests. A request on a connection that is not signed in fails.</summary>
    public class RtmGateClient
    {
        internal bool Connected;
        internal bool SignedIn;
        internal long Uid;

        internal RtmGateClient()
        {
        }

        /// <summary>Signs the user in; a connection without a token is refused.</summary>
        public void Auth(int pid, long uid, string token, RtmCallback callback)
        {
            bool ok = Connected && !string.IsNullOrEmpty(token);
            if (ok)
            {
                Uid = uid;
                SignedIn = true;
                RtmRooms.SignIn(this);
            }
            Answer(callback, ok);
        }

        public void Ping(RtmCallback callback)
        {
            Answer(callback, null);
        }

        public void CheckUnread(RtmCallback callback)
        {
            Answer(callback, SignedIn ? RtmRooms.Unread(Uid) : new List<MsgParam>());
        }

        public void Send(long to, byte mtype, string body, RtmCallback callback)
        {
            Deliver(RtmRooms.ToUser, to, mtype, body, callback);
        }

        public void SendGroup(long room, byte mtype, string body, RtmCallback callback)
        {
            Deliver(RtmRooms.ToRoom, room, mtype, body, callback);
        }

        public void GetOnlineUsers(List<long> uids, RtmCallback callback)
        {
            Answer(callback, SignedIn ? RtmRooms.Online(uids) : new List<long>());
        }

        public void HistoryMsg(MsgParam param, RtmCallback callback)
        {
            Answer(callback, SignedIn ? RtmRooms.History(Uid, param.Msg_type, param.From_xid, param.Num, param.Offset, null) : null);
        }

        public void HistoryMsgP2P(MsgParam param, RtmCallback callback)
        {
            Answer(callback, SignedIn ? RtmRooms.History(Uid, RtmRooms.ToUser, param.From_xid, param.Num, param.Offset, null) : null);
        }

        public void HistoryMsgNew(MsgParamNew param, RtmCallback callback)
        {
            Answer(callback, SignedIn ? RtmRooms.History(Uid, param.Msg_type, param.From_xid, param.Num, param.Offset, param.Mtypes) : null);
        }

        void Deliver(int msgType, long to, byte mtype, string body, RtmCallback callback)
        {
            if (!SignedIn)
            {
                Answer(callback, false);
                return;
            }
            MsgContent msg;
            List<RtmGateClient> listeners = RtmRooms.Post(this, msgType, to, mtype, body, out msg);
            Answer(callback, true);
            foreach (RtmGateClient listener in listeners)
            {
                RtmGateClient receiver = listener;
                RtmMainLoop.Post(() => { if (receiver.SignedIn) RtmCallback.Push(msg); });
            }
        }

        static void Answer(RtmCallback callback, object result)
        {
            if (callback == null) return;
            RtmMainLoop.Post(() => callback.Answer(result));
        }
    }

    /// <summary>Asks the dispatcher for a service's address; the in-memory service answers itself.</summary>
    public class TDispatchClient
    {
        readonly string address;

        public TDispatchClient(string ip, int port, int timeout)
        {
            address = ip + ":" + port;
        }

        public string Get(string service)
        {
            return address;
        }
    }
}
