/*
 * Keeps one HeroData per player uid and keeps it current from server rows. UpdateDatas passes each
 * row to Update, which decodes it into the known lord or a new one and then raises the events.
 * RemoveDatas drops lords by the uid in each row. Both events carry only the uid, so listeners
 * read the lord back through Get.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The players' lords (HeroData rows, table "user_hero"), by uid. Removal takes rows {"uid"}.
    /// </summary>
    public class HeroDB
    {
        public const string KEY = "user_hero";

        private readonly Dictionary<long, HeroData> _datas = new Dictionary<long, HeroData>();

        /// <summary>
        /// Raised with the uid for every lord that came, changed or went.
        /// </summary>
        public event System.Action<long> onDataChanged;

        /// <summary>
        /// Raised with the uid for a lord already known whose row changed (a level or the gear).
        /// </summary>
        public event System.Action<long> onDataUpdated;

        public HeroData Get(long uid)
        {
            HeroData data;
            return _datas.TryGetValue(uid, out data) ? data : null;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            // Rows that cannot be parsed, have no "uid" or have uid 0 are rejected before any
            // lookup.
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid) || uid == 0)
                return false;
            HeroData data;
            bool known = _datas.TryGetValue(uid, out data);
            if (!known)
                data = new HeroData();
            if (!data.Decode(hash, updateTime))
                return false;
            // A new lord enters the map only after Decode succeeds, so a rejected row for an
            // unknown uid leaves no empty entry behind.
            if (!known)
                _datas.Add(uid, data);
            // For a known lord, onDataUpdated is raised before onDataChanged; a new lord raises
            // only onDataChanged.
            if (known && onDataUpdated != null)
                onDataUpdated(uid);
            if (onDataChanged != null)
                onDataChanged(uid);
            return true;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            // Update's result is ignored, so a bad row is skipped and the rest still apply.
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row;
                long uid = 0;
                HeroData data;
                // A row is skipped when it is malformed, its uid is unknown or CheckUpdateTime
                // rejects updateTime.
                if (!DatabaseTools.CheckAndParseOrgData(rows[i], out row) || !DatabaseTools.UpdateData(row, "uid", ref uid)
                    || !_datas.TryGetValue(uid, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(uid);
                if (onDataChanged != null)
                    onDataChanged(uid);
            }
        }
    }
}
