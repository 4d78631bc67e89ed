// Stand-in for the real-time messaging SDK (namespace Rtm.Connection): the socket and the message
// records of the messaging service. The service is kept in memory (see RtmRooms), so the socket
// only keeps its address and time-outs.
using System;
using System.Collections.Generic;
using Thrift.Collections;

namespace Rtm.Connection
{
    public class TSocketClient
    {
        internal readonly string Url;
        internal int ConnectionTimeout;

        /// <summary>The gate's address, as "host:port"; an empty one throws, as a bad URI does.</summary>
        public TSocketClient(string url)
        {
            if (string.IsNullOrEmpty(url)) throw new ArgumentException("empty messaging address", "url");
            Url = url;
        }

        public int Timeout { get; set; }

        public void SetConnectionTimeout(int timeout)
        {
            ConnectionTimeout = timeout;
        }
    }

    /// <summary>A history query: Msg_type 1 is a talk with user From_xid, 2 is room From_xid.</summary>
    public class MsgParam
    {
        public int Msg_type { get; set; }
        public long From_xid { get; set; }
        public int Num { get; set; }
        /// <summary>Only messages older than this message id; -1 from the newest.</summary>
        public long Offset { get; set; }
    }

    /// <summary>A history query limited to some message types.</summary>
    public class MsgParamNew
    {
        public int Msg_type { get; set; }
        public long From_xid { get; set; }
        public int Num { get; set; }
        public long Offset { get; set; }
        public THashSet<byte> Mtypes { get; set; }
    }

    /// <summary>A message: Msg_type 1 sent to user To_xid, 2 sent to room To_xid.</summary>
    public class MsgContent
    {
        public long Mid { get; set; }
        public int Msg_type { get; set; }
        public long From_xid { get; set; }
        public long To_xid { get; set; }
        public byte Mtype { get; set; }
        public string Body { get; set; }
        /// <summary>When it was sent, in seconds since 1970.</summary>
        public int Mtime { get; set; }
    }

    /// <summary>A history answer, newest message first.</summary>
    public class MsgResult
    {
        public List<MsgContent> Msgs { get; set; }
    }
}
