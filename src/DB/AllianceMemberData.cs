using System.Collections;

namespace DB
{
    /// <summary>
    /// A member of an alliance: the member's title (rank) and status (0 for a full member).
    /// Titles 1 to 4 are the ranks R1 to R4, 5 the temporary high lord, 6 the high lord (R5).
    /// </summary>
    public class AllianceMemberData : BaseData
    {
        public const int TITLE_VASSAL = 1;
        public const int TITLE_KNIGHT = 2;
        public const int TITLE_BARON = 3;
        public const int TITLE_DUKE = 4;
        public const int TITLE_TEMP_HIGH_LORD = 5;
        public const int TITLE_HIGH_LORD = 6;

        public static class Params
        {
            public const string KEY = "alliance_member";
            public const string ALLIANCE_ID = "alliance_id";
            public const string UID = "uid";
            public const string TITLE = "title";
            public const string STATUS = "status";
            public const string JOIN_TIME = "join_time";
        }

        public long allianceId;

        public long uid;

        public int title;

        public int status;

        public long joinTime;

        /// <summary>
        /// R4 and up stock the alliance store from the fund.
        /// </summary>
        public bool HasAllianceStoreAccess()
        {
            return title >= TITLE_DUKE;
        }

        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            ret |= DatabaseTools.UpdateData(data, Params.TITLE, ref title);
            ret |= DatabaseTools.UpdateData(data, Params.STATUS, ref status);
            ret |= DatabaseTools.UpdateData(data, Params.JOIN_TIME, ref joinTime);
            return ret;
        }
    }
}
