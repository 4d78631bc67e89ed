/*
 * Holds one named counter of an alliance, decoded from a server row.
 */
using System.Collections;

namespace DB
{
    /// <summary>
    /// One of an alliance's counters, e.g. "edit_alliance_name" (how often it was renamed).
    /// </summary>
    public class AllianceInfoStatsData : BaseData
    {
        public static class Params
        {
            public const string KEY = "alliance_stats";
            public const string ALLIANCE_ID = "alliance_id";
            public const string NAME = "name";
            public const string VALUE = "value";
        }

        public long allianceId;

        public string name;

        public long value;

        public bool Decode(Hashtable data, long updateTime)
        {
            // The update-time check runs first, and only after it passes does a null table return
            // false.
            if (!CheckAndResetUpdateTime(updateTime) || data == null)
                return false;
            bool ret = false;
            // The |= operator reads all three fields, and the result is true if any read reported
            // true.
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.NAME, ref name);
            ret |= DatabaseTools.UpdateData(data, Params.VALUE, ref value);
            return ret;
        }
    }
}
