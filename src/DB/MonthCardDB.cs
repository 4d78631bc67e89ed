/*
 * Keeps one MonthCardData per uid. The entry is created on the first row for that uid and decoded
 * again from each later row. Creation, update and removal all report through the single
 * onDataUpdated event with the uid, so a listener calls Get to tell a removed card (null) from a
 * present one.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The players' month cards (rows of "user_month_card"), by uid.
    /// </summary>
    public class MonthCardDB
    {
        public const string KEY = MonthCardData.Params.KEY;

        private readonly Dictionary<long, MonthCardData> _datas = new Dictionary<long, MonthCardData>();

        /// <summary>
        /// Raised with the uid after a card is created, updated or removed.
        /// </summary>
        public event System.Action<long> onDataUpdated;

        public MonthCardData Get(long uid)
        {
            MonthCardData data;
            return _datas.TryGetValue(uid, out data) ? data : null;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long uid = 0;
            DatabaseTools.UpdateData(hash, MonthCardData.Params.UID, ref uid);
            // A row without a uid, or with uid 0, is rejected, so key 0 never holds a card.
            if (uid == 0)
                return false;
            MonthCardData data;
            if (!_datas.TryGetValue(uid, out data))
            {
                data = new MonthCardData();
                _datas.Add(uid, data);
            }
            // No event fires when Decode returns false.
            if (!data.Decode(hash, updateTime))
                return false;
            if (onDataUpdated != null)
                onDataUpdated(uid);
            return true;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        /// <summary>
        /// Removes cards by uid.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList uids = orgDatas as ArrayList;
            if (uids == null)
                return;
            for (int i = 0; i < uids.Count; i++)
            {
                long uid;
                MonthCardData data;
                // Each entry is read through ToString, so 1001 and "1001" both name uid 1001;
                // null, non-numeric, unknown and stale entries are skipped.
                if (uids[i] == null || !long.TryParse(uids[i].ToString(), out uid) || !_datas.TryGetValue(uid, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(uid);
                if (onDataUpdated != null)
                    onDataUpdated(uid);
            }
        }
    }
}
