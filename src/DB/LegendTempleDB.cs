/*
 * Keeps one LegendTempleData per uid from server rows. It creates the entry on the first row of a
 * uid and decodes later rows into the same object. No events are raised, so readers poll with Get
 * or GetLegendTempleData.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The players' summoning at the temple (LegendTempleData rows), by uid.
    /// </summary>
    public class LegendTempleDB
    {
        public const string KEY = "user_legend_temple";

        private readonly Dictionary<long, LegendTempleData> _datas = new Dictionary<long, LegendTempleData>();

        public LegendTempleData Get(long uid)
        {
            LegendTempleData data;
            return _datas.TryGetValue(uid, out data) ? data : null;
        }

        /// <summary>
        /// The player's own.
        /// </summary>
        public LegendTempleData GetLegendTempleData()
        {
            return Get(PlayerData.inst.uid);
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            // Rows without a uid, or with uid 0, are rejected, so key 0 never holds an entry.
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid) || uid == 0)
                return false;
            LegendTempleData data;
            if (!_datas.TryGetValue(uid, out data))
            {
                data = new LegendTempleData();
                _datas.Add(uid, data);
            }
            // The Decode result is returned as is, and UpdateDatas ignores it.
            return data.Decode(hash, updateTime);
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }
    }
}
