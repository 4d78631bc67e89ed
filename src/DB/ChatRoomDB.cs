/*
 * Tracks chat rooms by room id and keeps each room's members inside that room's members map. The
 * rooms and their members come from two separate tables. Rows of either table go through
 * GetOrCreate, so a member row can create a bare room before the room's own row arrives. Room
 * updates raise onDataCreated and onDataChanged, and member updates raise onMemberChanged and
 * onMemberUpdated. Removals of rooms or members older than the held data are ignored.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The chat rooms the player knows (owns, sits in, applied to or is invited to), by room id:
    /// the rooms come under "chat_room" (removed by room id), their members under
    /// "chat_room_member" (removed by {"room_id", "uid"} rows).
    /// </summary>
    public class ChatRoomDB
    {
        public const string KEY = "chat_room";
        public const string MEMBER_KEY = "chat_room_member";

        /// <summary>
        /// Room id to room, filled only through GetOrCreate.
        /// </summary>
        public Dictionary<long, ChatRoomData> _datas = new Dictionary<long, ChatRoomData>();

        /// <summary>
        /// Raised once when a room is first added, whether a room row or a member row added it.
        /// </summary>
        public event System.Action<long> onDataCreated;
        public event System.Action<long> onDataChanged;
        /// <summary>
        /// Raised while the room can still be read, just before it goes.
        /// </summary>
        public event System.Action<long> onDataRemove;
        /// <summary>
        /// Raised after each room removal, without saying which room it was.
        /// </summary>
        public event System.Action onDataRemoved;
        /// <summary>
        /// A member row whose data changed (room id, uid).
        /// </summary>
        public event System.Action<long, long> onMemberChanged;
        /// <summary>
        /// Every member row received (room id, uid), changed or not.
        /// </summary>
        public event System.Action<long, long> onMemberUpdated;
        /// <summary>
        /// A member left the room (room id).
        /// </summary>
        public event System.Action<long> onMemberRemoved;

        public ChatRoomData Get(long roomId)
        {
            ChatRoomData data;
            _datas.TryGetValue(roomId, out data);
            return data;
        }

        /// <summary>
        /// Returns the first room with that channel id, or null, after scanning every room.
        /// </summary>
        public ChatRoomData GetRoomByChannelId(long channelId)
        {
            foreach (ChatRoomData data in _datas.Values)
            {
                if (data.channelId == channelId)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// created tells the caller whether the room was new, since the caller raises onDataCreated
        /// itself; a new room gets its roomId here.
        /// </summary>
        private ChatRoomData GetOrCreate(long roomId, out bool created)
        {
            ChatRoomData data;
            created = !_datas.TryGetValue(roomId, out data);
            if (created)
            {
                data = new ChatRoomData();
                data.roomId = roomId;
                _datas.Add(roomId, data);
            }
            return data;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long roomId = 0;
            // roomId stays 0 when the row has none, and a room id of 0 is rejected.
            DatabaseTools.UpdateData(hash, "room_id", ref roomId);
            if (roomId == 0)
                return false;
            bool created;
            ChatRoomData data = GetOrCreate(roomId, out created);
            // Decode runs before the events so handlers read the new fields. A new room raises
            // onDataChanged even when Decode reported no change.
            bool changed = data.Decode(hash, updateTime);
            if (created && onDataCreated != null)
                onDataCreated(roomId);
            if ((created || changed) && onDataChanged != null)
                onDataChanged(roomId);
            // Always true for a room that was just created.
            return created || changed;
        }

        public bool UpdateMember(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long roomId = 0;
            long uid = 0;
            DatabaseTools.UpdateData(hash, "room_id", ref roomId);
            DatabaseTools.UpdateData(hash, "uid", ref uid);
            // Both ids are needed, so a row missing either is dropped before any room is created.
            if (roomId == 0 || uid == 0)
                return false;
            bool created;
            ChatRoomData room = GetOrCreate(roomId, out created);
            // A member row for an unknown room adds a bare room and raises onDataCreated, but not
            // onDataChanged.
            if (created && onDataCreated != null)
                onDataCreated(roomId);
            ChatRoomMember member;
            if (!room.members.TryGetValue(uid, out member))
            {
                // The member is added before decoding, so it stays even when Decode reports no
                // change.
                member = new ChatRoomMember();
                room.members.Add(uid, member);
            }
            bool changed = member.Decode(hash, updateTime);
            if (changed && onMemberChanged != null)
                onMemberChanged(roomId, uid);
            // Raised for every accepted member row, unlike onMemberChanged, which needs a change.
            if (onMemberUpdated != null)
                onMemberUpdated(roomId, uid);
            return changed;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        public void UpdateMemberDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                UpdateMember(rows[i], updateTime);
        }

        /// <summary>
        /// Removes rooms given by id.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                long roomId;
                // Room removals are plain ids and are parsed from their text, so numbers and
                // numeric strings both work; null or other entries are skipped.
                if (rows[i] == null || !long.TryParse(rows[i].ToString(), out roomId))
                    continue;
                ChatRoomData data = Get(roomId);
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                // Raised while the room is still in the dictionary, so handlers can still Get it.
                if (onDataRemove != null)
                    onDataRemove(roomId);
                _datas.Remove(roomId);
                if (onDataRemoved != null)
                    onDataRemoved();
            }
        }

        /// <summary>
        /// Removes members given as {"room_id", "uid"}.
        /// </summary>
        public void RemoveMemberDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable hash = rows[i] as Hashtable;
                long roomId = 0;
                long uid = 0;
                // The room id is required, but the uid may stay 0, and the lookup then uses 0.
                if (hash == null || !DatabaseTools.UpdateData(hash, "room_id", ref roomId))
                    continue;
                DatabaseTools.UpdateData(hash, "uid", ref uid);
                ChatRoomData room = Get(roomId);
                ChatRoomMember member;
                if (room == null || !room.members.TryGetValue(uid, out member) || !member.CheckUpdateTime(updateTime))
                    continue;
                // onMemberRemoved carries only the room id, so handlers cannot tell which member
                // left.
                room.members.Remove(uid);
                if (onMemberRemoved != null)
                    onMemberRemoved(roomId);
            }
        }
    }
}
