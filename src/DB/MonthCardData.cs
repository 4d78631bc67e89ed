using System.Collections;

namespace DB
{
    /// <summary>
    /// The player's month card (rows of "user_month_card": {"uid", "expiration_date",
    /// "last_award_time", "prosperity_value"}): active until its expiration date, its daily
    /// award taken on the day of last_award_time, and the prosperity that raises its level.
    /// </summary>
    public class MonthCardData : BaseData
    {
        public struct Params
        {
            public const string KEY = "user_month_card";
            public const string UID = "uid";
            public const string EXPIRATION_DATE = "expiration_date";
            public const string LAST_AWARD_TIME = "last_award_time";
            public const string PROSPERITY_VALUE = "prosperity_value";
        }

        public long uid;
        public long expiration_date;
        public long last_award_time;
        public int prosperityvalue;

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            changed |= DatabaseTools.UpdateData(data, Params.EXPIRATION_DATE, ref expiration_date);
            changed |= DatabaseTools.UpdateData(data, Params.LAST_AWARD_TIME, ref last_award_time);
            changed |= DatabaseTools.UpdateData(data, Params.PROSPERITY_VALUE, ref prosperityvalue);
            return changed;
        }
    }
}
