using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A player-made chat room (rows {"room_id", "channel_id", "name", "title", "is_open",
    /// "is_search"}): its chat channel, name and welcome text, whether anyone may join without
    /// applying (is_open 1, else 2) and whether it shows in searches (is_search 1, else 2), and its
    /// members by uid, applicants, invited and banned players included.
    /// </summary>
    public class ChatRoomData : BaseData
    {
        public const string ROOM_MAX_NUMBER_KEY = "chat_room_max_number";

        public long roomId;
        public long channelId;
        public string roomName = string.Empty;
        public string roomTitle = string.Empty;
        public bool isOpen;
        public bool isSearch;

        public Dictionary<long, ChatRoomMember> members = new Dictionary<long, ChatRoomMember>();

        /// <summary>
        /// The players who chat in the room.
        /// </summary>
        public int MemberCount
        {
            get
            {
                int count = 0;
                foreach (ChatRoomMember member in members.Values)
                {
                    if (member.IsNormalMember())
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// How many players a room holds at most.
        /// </summary>
        public int TotalCount
        {
            get { return ConfigManager.inst.DB_GameConfig.GetData(ROOM_MAX_NUMBER_KEY).ValueInt; }
        }

        public int ApplyingCount()
        {
            int count = 0;
            foreach (ChatRoomMember member in members.Values)
            {
                if (member.title == ChatRoomMember.Title.application)
                    count++;
            }
            return count;
        }

        public ChatRoomMember GetOwnerMember()
        {
            foreach (ChatRoomMember member in members.Values)
            {
                if (member.title == ChatRoomMember.Title.owner)
                    return member;
            }
            return null;
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "room_id", ref roomId);
            changed |= DatabaseTools.UpdateData(data, "channel_id", ref channelId);
            changed |= DatabaseTools.UpdateData(data, "name", ref roomName);
            changed |= DatabaseTools.UpdateData(data, "title", ref roomTitle);
            int open = isOpen ? 1 : 2;
            if (DatabaseTools.UpdateData(data, "is_open", ref open))
            {
                isOpen = open == 1;
                changed = true;
            }
            int search = isSearch ? 1 : 2;
            if (DatabaseTools.UpdateData(data, "is_search", ref search))
            {
                isSearch = search == 1;
                changed = true;
            }
            return changed;
        }
    }
}
