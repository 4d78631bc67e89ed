/*
 * Keeps every decoded building row in one dictionary keyed by owner uid, city id and building id,
 * so buildings of several cities can coexist. UpdateDatas passes each row to Update, which creates
 * or redecodes a CityMapData and raises the change events. RemoveDatas resolves building ids, and
 * Remove drops every matching row. Listeners get onDataChanged for creates, updates and removals
 * alike, and onDataUpdated only for rows already held.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The buildings of the cities (rows of "city_map"), by owner, city and building id.
    /// </summary>
    public class CityMapDB
    {
        public const string KEY = CityMapData.Params.KEY;

        private readonly Dictionary<CityMapKey, CityMapData> _datas = new Dictionary<CityMapKey, CityMapData>();

        /// <summary>
        /// Raised after a building is created, updated or removed.
        /// </summary>
        public event System.Action<CityMapData> onDataChanged;

        /// <summary>
        /// Raised after a known building is updated.
        /// </summary>
        public event System.Action<CityMapData> onDataUpdated;

        public CityMapData Get(CityMapKey key)
        {
            CityMapData data;
            return _datas.TryGetValue(key, out data) ? data : null;
        }

        /// <summary>
        /// Scans every held row and returns a new list on each call, empty when the city has no
        /// buildings here.
        /// </summary>
        public List<CityMapData> GetByUid_CityId(long uid, long cityId)
        {
            List<CityMapData> list = new List<CityMapData>();
            foreach (CityMapData data in _datas.Values)
            {
                if (data.uid == uid && data.cityId == cityId)
                    list.Add(data);
            }
            return list;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            // The key comes from the row's own uid, city_id and building_id; a building id of 0
            // rejects the row.
            CityMapKey key = new CityMapKey();
            DatabaseTools.UpdateData(hash, CityMapData.Params.UID, ref key.uid);
            DatabaseTools.UpdateData(hash, CityMapData.Params.CITY_ID, ref key.cityId);
            DatabaseTools.UpdateData(hash, CityMapData.Params.BUILDING_ID, ref key.buildingId);
            if (key.buildingId == 0)
                return false;

            CityMapData data;
            bool known = _datas.TryGetValue(key, out data);
            if (known)
            {
                // A known row that Decode refuses raises no events and makes Update return false.
                if (!data.Decode(hash, updateTime))
                    return false;
            }
            else
            {
                // A new row is stored whatever its Decode returns.
                data = new CityMapData();
                data.Decode(hash, updateTime);
                _datas.Add(key, data);
            }
            if (onDataChanged != null)
                onDataChanged(data);
            // After onDataChanged, so that CityManager's building item already holds the new level.
            if (known && onDataUpdated != null)
                onDataUpdated(data);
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
        /// Removes buildings by id; each entry is a building id, or a row naming the building.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            // Entries that are neither a row nor a value parsing as a long, and ids that come out
            // 0, are skipped.
            ArrayList ids = orgDatas as ArrayList;
            if (ids == null)
                return;
            for (int i = 0; i < ids.Count; i++)
            {
                long buildingId = 0;
                Hashtable row = ids[i] as Hashtable;
                if (row != null)
                    DatabaseTools.UpdateData(row, CityMapData.Params.BUILDING_ID, ref buildingId);
                else if (ids[i] != null)
                    long.TryParse(ids[i].ToString(), out buildingId);
                if (buildingId != 0)
                    Remove(buildingId, updateTime);
            }
        }

        private void Remove(long buildingId, long updateTime)
        {
            // Matches on building id alone, across all owners and cities, and only rows whose
            // CheckUpdateTime accepts the update time. The keys are gathered first because
            // removing from a Dictionary while enumerating it throws.
            List<CityMapKey> keys = new List<CityMapKey>();
            foreach (KeyValuePair<CityMapKey, CityMapData> pair in _datas)
            {
                if (pair.Key.buildingId == buildingId && pair.Value.CheckUpdateTime(updateTime))
                    keys.Add(pair.Key);
            }
            for (int i = 0; i < keys.Count; i++)
            {
                // Listeners receive the data after it has left the table, so Get with its key now
                // returns null.
                CityMapData data = _datas[keys[i]];
                _datas.Remove(keys[i]);
                if (onDataChanged != null)
                    onDataChanged(data);
            }
        }
    }
}
