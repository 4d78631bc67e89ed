using System.Collections;

namespace DB
{
    /// <summary>
    /// A player's application to an alliance (asking), or an alliance's invitation to a player:
    /// the alliance sees it as sent (invite), the player as received (invited).
    /// </summary>
    public class AllianceInvitedApplyData : BaseData
    {
        public enum Status
        {
            asking = 1,
            invite = 2,
            invited = invite,
        }

        public static class Params
        {
            public const string KEY = "alliance_invited_apply";
            public const string UID = "uid";
            public const string ALLIANCE_ID = "alliance_id";
            public const string STATUS = "status";
            public const string COMMENT = "comment";
        }

        public long uid;

        public long allianceId;

        public Status status;

        /// <summary>
        /// The applicant's message to the alliance.
        /// </summary>
        public string comment;

        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.STATUS, ref status);
            ret |= DatabaseTools.UpdateData(data, Params.COMMENT, ref comment);
            return ret;
        }
    }
}
