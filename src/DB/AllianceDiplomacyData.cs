/*
 * Holds one diplomacy row, filled by Decode from a server Hashtable: the two alliance ids and a
 * status bit field that the three properties test one bit each.
 */
using System.Collections;

namespace DB
{
    /// <summary>
    /// The player's alliance's relation with another alliance. status is a bit field: 0x1 friend,
    /// 0x2 enemy, 0x4 a friend request pending.
    /// </summary>
    public class AllianceDiplomacyData : BaseData
    {
        public const int STATUS_FRIEND = 0x1;
        public const int STATUS_ENEMY = 0x2;
        public const int STATUS_INVITED = 0x4;

        public static class Params
        {
            public const string KEY = "alliance_diplomacy";
            public const string ALLIANCE_ID = "alliance_id";
            public const string OPP_ALLIANCE_ID = "opp_alliance_id";
            public const string STATUS = "status";
        }

        public long allianceId;

        public long oppAllianceId;

        public int status;

        public bool isFriends
        {
            // The bits are independent: status 5 (0x1 | 0x4) makes isFriends and isInvited true
            // and isEnemy false.
            get { return (status & STATUS_FRIEND) != 0; }
        }

        public bool isEnemy
        {
            get { return (status & STATUS_ENEMY) != 0; }
        }

        public bool isInvited
        {
            get { return (status & STATUS_INVITED) != 0; }
        }

        public bool Decode(object orgData, long updateTime)
        {
            // When the base update-time check fails, Decode returns false before any field is
            // read.
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool ret = false;
            // The |= operator does not short-circuit, so every field is read, and the result is
            // true if any one read reported true.
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.OPP_ALLIANCE_ID, ref oppAllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.STATUS, ref status);
            return ret;
        }
    }
}
