// Stand-in for the real-time messaging SDK (namespace Rtm.Rpc): the messaging service itself,
// kept in memory. It keeps each room's messages and each talk between two users, knows which
// users are signed in, delivers a message sent to a room to every other signed-in client (the
// room's listeners; rooms are joined by the game server, not by the client) and a message sent to
// a user to that user's clients, and answers history queries. What a user missed while signed
// out is kept as unread. It starts with the history it kept before the game (history.json, built in:
// lines other players said in the realm's and an alliance's rooms).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Rtm.Connection;
using Thrift.Collections;

namespace Rtm.Rpc
{
    internal static class RtmRooms
    {
        internal const int ToUser = 1;
        internal const int ToRoom = 2;

        static readonly object gate = new object();
        static readonly Dictionary<long, List<MsgContent>> rooms = new Dictionary<long, List<MsgContent>>();
        static readonly Dictionary<string, List<MsgContent>> talks = new Dictionary<string, List<MsgContent>>();
        static readonly List<RtmGateClient> signedIn = new List<RtmGateClient>();
        static readonly Dictionary<long, HashSet<long>> unreadFrom = new Dictionary<long, HashSet<long>>();
        static long lastMid;

        static RtmRooms()
        {
            using (Stream file = typeof(RtmRooms).Assembly.GetManifestResourceStream("Rtm.history.json"))
            using (StreamReader reader = new StreamReader(file))
            {
                foreach (JProperty room in ((JObject)JObject.Parse(reader.ReadToEnd())["rooms"]).Properties())
                    foreach (JToken line in room.Value)
                        ListOf(rooms, long.Parse(room.Name)).Add(new MsgContent
                        {
                            Mid = ++lastMid,
                            Msg_type = ToRoom,
                            From_xid = (long)line["from"],
                            To_xid = long.Parse(room.Name),
                            Mtype = (byte)line["mtype"],
                            Body = line["body"].ToString(Newtonsoft.Json.Formatting.None),
                        });
            }
        }

        internal static void SignIn(RtmGateClient client)
        {
            lock (gate)
            {
                if (!signedIn.Contains(client)) signedIn.Add(client);
            }
        }

        internal static void SignOut(RtmGateClient client)
        {
            lock (gate) signedIn.Remove(client);
        }

        /// <summary>Keeps the message and returns the clients it goes to.</summary>
        internal static List<RtmGateClient> Post(RtmGateClient sender, int msgType, long to, byte mtype, string body, out MsgContent msg)
        {
            lock (gate)
            {
                msg = new MsgContent
                {
                    Mid = ++lastMid,
                    Msg_type = msgType,
                    From_xid = sender.Uid,
                    To_xid = to,
                    Mtype = mtype,
                    Body = body,
                    Mtime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                };
                List<RtmGateClient> listeners = new List<RtmGateClient>();
                if (msgType == ToRoom)
                {
                    ListOf(rooms, to).Add(msg);
                    foreach (RtmGateClient c in signedIn)
                        if (c != sender) listeners.Add(c);
                }
                else
                {
                    ListOf(talks, TalkKey(sender.Uid, to)).Add(msg);
                    foreach (RtmGateClient c in signedIn)
                        if (c != sender && c.Uid == to) listeners.Add(c);
                    if (listeners.Count == 0)
                    {
                        HashSet<long> from;
                        if (!unreadFrom.TryGetValue(to, out from)) unreadFrom[to] = from = new HashSet<long>();
                        from.Add(sender.Uid);
                    }
                }
                return listeners;
            }
        }

        internal static List<long> Online(List<long> uids)
        {
            lock (gate)
            {
                List<long> online = new List<long>();
                if (uids == null) return online;
                foreach (long uid in uids)
                    if (signedIn.Exists(c => c.Uid == uid) && !online.Contains(uid)) online.Add(uid);
                return online;
            }
        }

        /// <summary>The talks with messages the user has not fetched, as history queries.</summary>
        internal static List<MsgParam> Unread(long uid)
        {
            lock (gate)
            {
                List<MsgParam> unread = new List<MsgParam>();
                HashSet<long> from;
                if (unreadFrom.TryGetValue(uid, out from))
                    foreach (long other in from)
                        unread.Add(new MsgParam { Msg_type = ToUser, From_xid = other, Num = ListOf(talks, TalkKey(uid, other)).Count, Offset = -1 });
                return unread;
            }
        }

        /// <summary>
        /// Up to num messages, newest first, older than offset (a message id; -1 for the newest),
        /// of the given types (all when none are given). Fetching a talk marks it read.
        /// </summary>
        internal static MsgResult History(long uid, int msgType, long xid, int num, long offset, THashSet<byte> mtypes)
        {
            lock (gate)
            {
                List<MsgContent> kept;
                if (msgType == ToRoom)
                {
                    kept = ListOf(rooms, xid);
                }
                else
                {
                    kept = ListOf(talks, TalkKey(uid, xid));
                    HashSet<long> from;
                    if (unreadFrom.TryGetValue(uid, out from)) from.Remove(xid);
                }
                List<MsgContent> msgs = new List<MsgContent>();
                for (int i = kept.Count - 1; i >= 0 && msgs.Count < num; i--)
                {
                    MsgContent m = kept[i];
                    if (offset > 0 && m.Mid >= offset) continue;
                    if (mtypes != null && mtypes.Count > 0 && !mtypes.Contains(m.Mtype)) continue;
                    msgs.Add(m);
                }
                return new MsgResult { Msgs = msgs };
            }
        }

        static List<MsgContent> ListOf<TKey>(Dictionary<TKey, List<MsgContent>> all, TKey key)
        {
            List<MsgContent> list;
            if (!all.TryGetValue(key, out list)) all[key] = list = new List<MsgContent>();
            return list;
        }

        static string TalkKey(long a, long b)
        {
            return Math.Min(a, b) + ":" + Math.Max(a, b);
        }
    }
}
