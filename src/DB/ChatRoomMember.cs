using System.Collections;

namespace DB
{
    /// <summary>
    /// One player's place in a chat room (rows {"room_id", "uid", "channel_id", "name", "portrait",
    /// "title", "status"}): whether the player owns, runs or sits in the room, applies to it, is
    /// invited or is banned, and whether the player may speak there.
    /// </summary>
    public class ChatRoomMember : BaseData
    {
        /// <summary>
        /// Ordered by rank: the code compares titles (a title above member runs the room, one above
        /// admin owns it).
        /// </summary>
        public enum Title
        {
            blackList = 0,
            application = 1,
            beinvited = 2,
            member = 3,
            admin = 4,
            owner = 5,
        }

        public enum Status
        {
            safe = 0,
            silence = 1,
        }

        public long roomId;
        public long uid;
        public long channelId;
        public string userName = string.Empty;
        public int portrait;
        public Title title = Title.member;
        public Status status = Status.safe;

        public string PortraitIconPath
        {
            get { return UserData.GetPortraitIconPath(portrait); }
        }

        /// <summary>
        /// A member who chats in the room: a member, an admin or the owner.
        /// </summary>
        public bool IsNormalMember()
        {
            return title >= Title.member;
        }

        /// <summary>
        /// A member who runs the room: an admin or the owner.
        /// </summary>
        public bool IsManageMember()
        {
            return title >= Title.admin;
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "room_id", ref roomId);
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            changed |= DatabaseTools.UpdateData(data, "channel_id", ref channelId);
            changed |= DatabaseTools.UpdateData(data, "name", ref userName);
            changed |= DatabaseTools.UpdateData(data, "portrait", ref portrait);
            changed |= DatabaseTools.UpdateData(data, "title", ref title);
            changed |= DatabaseTools.UpdateData(data, "status", ref status);
            return changed;
        }
    }
}
