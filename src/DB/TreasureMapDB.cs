/*
 * Keeps the latest state of each opened treasure map, keyed by its map id. UpdateDatas hands each
 * row of a list to Update, which finds or creates the map's entry and lets TreasureMapData.Decode
 * apply the row with its update time. RemoveDatas drops the entries named by its rows. Both take
 * the same updateTime, and the entry itself decides through Decode or CheckUpdateTime whether a
 * row is applied.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's opened treasure maps (rows {"map_id", "uid", "map_x", "map_y"}), by map id.
    /// Removed maps come as {"map_id"} rows.
    /// </summary>
    public class TreasureMapDB
    {
        public const string KEY = TreasureMapData.Params.KEY;

        private readonly Dictionary<long, TreasureMapData> _datas = new Dictionary<long, TreasureMapData>();

        /// <summary>
        /// Returns null when no row for the id has been stored.
        /// </summary>
        public TreasureMapData Get(long mapId)
        {
            TreasureMapData data;
            _datas.TryGetValue(mapId, out data);
            return data;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long mapId = 0;
            // Rows with no map id, or with an id of 0, are skipped and the method returns false.
            if (!DatabaseTools.UpdateData(hash, TreasureMapData.Params.MAP_ID, ref mapId) || mapId == 0)
                return false;
            TreasureMapData data;
            // The entry is stored before decoding, so a first row fills a fresh TreasureMapData.
            if (!_datas.TryGetValue(mapId, out data))
            {
                data = new TreasureMapData();
                _datas.Add(mapId, data);
            }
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

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable hash = rows[i] as Hashtable;
                long mapId = 0;
                if (hash == null || !DatabaseTools.UpdateData(hash, TreasureMapData.Params.MAP_ID, ref mapId))
                    continue;
                TreasureMapData data;
                // A map is dropped only when its entry's CheckUpdateTime accepts this updateTime;
                // an unknown id is ignored.
                if (_datas.TryGetValue(mapId, out data) && data.CheckUpdateTime(updateTime))
                    _datas.Remove(mapId);
            }
        }
    }
}
