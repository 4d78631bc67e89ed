/*
 * Keeps one dragon per owner uid. Each update row is decoded, and each removal list of uids is
 * parsed. onDataChanged is raised with the uid only when a row actually changed a dragon or a
 * dragon was removed.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The players' dragons (DragonData rows), by owner uid. Removal takes uids.
    /// </summary>
    public class DragonDB
    {
        public const string KEY = "user_dragon";

        private readonly Dictionary<long, DragonData> _datas = new Dictionary<long, DragonData>();

        /// <summary>
        /// Raised with the owner uid of the dragon that came, changed or went.
        /// </summary>
        public event System.Action<long> onDataChanged;

        /// <summary>
        /// Gives out the stored dictionary itself, not a copy.
        /// </summary>
        public Dictionary<long, DragonData> Datas
        {
            get { return _datas; }
        }

        public DragonData Get(long uid)
        {
            DragonData data;
            return _datas.TryGetValue(uid, out data) ? data : null;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            // The row must parse and carry a non-zero uid. There is no check against the local
            // player, so every player's dragon is cached.
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid) || uid == 0)
                return false;
            DragonData data;
            if (!_datas.TryGetValue(uid, out data))
            {
                data = new DragonData();
                // The entry is added before Decode runs, so it stays even if Decode reports no
                // change.
                _datas.Add(uid, data);
            }
            // The event is raised only when Decode reports a change.
            if (!data.Decode(hash, updateTime))
                return false;
            Publish_OnDataChanged(uid);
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

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList uids = orgDatas as ArrayList;
            if (uids == null)
                return;
            for (int i = 0; i < uids.Count; i++)
            {
                long uid;
                DragonData data;
                // Ids that cannot be parsed, unknown uids, and entries whose CheckUpdateTime
                // rejects this batch's time are all skipped.
                if (uids[i] == null || !long.TryParse(uids[i].ToString(), out uid) || !_datas.TryGetValue(uid, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(uid);
                // The event is raised after removal, so a handler's Get(uid) returns null, which
                // tells a removal apart from an update.
                Publish_OnDataChanged(uid);
            }
        }

        private void Publish_OnDataChanged(long uid)
        {
            if (onDataChanged != null)
                onDataChanged(uid);
        }
    }
}
