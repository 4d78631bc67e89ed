using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The cities the client knows (rows of "city"), by city id, and by the uid of their owner.
    /// </summary>
    public class CityDB
    {
        public const string KEY = CityData.Params.KEY;

        private readonly Dictionary<long, CityData> _datas = new Dictionary<long, CityData>();
        private readonly Dictionary<long, long> _cityIdByUid = new Dictionary<long, long>();

        /// <summary>
        /// Raised with the city id after a city is created, updated or removed.
        /// </summary>
        public event System.Action<long> onDataChanged;
        /// <summary>
        /// Raised with the city id after a known city is updated.
        /// </summary>
        public event System.Action<long> onDataUpdate;
        public event System.Action onDataRemoved;

        /// <summary>
        /// Raised with the city id when a row brought troops, the wounded or traps.
        /// </summary>
        public event System.Action<long> onCityTroopChanged;

        public CityData Get(long cityId)
        {
            CityData data;
            return _datas.TryGetValue(cityId, out data) ? data : null;
        }

        public CityData GetByUid(long uid)
        {
            long cityId;
            return _cityIdByUid.TryGetValue(uid, out cityId) ? Get(cityId) : null;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long cityId = 0;
            DatabaseTools.UpdateData(hash, CityData.Params.CITY_ID, ref cityId);
            if (cityId == 0)
                return false;

            CityData data;
            bool created = !_datas.TryGetValue(cityId, out data);
            if (created)
                data = new CityData();
            if (!data.Decode(hash, updateTime) && !created)
                return false;
            if (created)
                _datas.Add(cityId, data);
            if (data.uid != 0)
                _cityIdByUid[data.uid] = cityId;

            if (!created && onDataUpdate != null)
                onDataUpdate(cityId);
            if (onDataChanged != null)
                onDataChanged(cityId);
            if (data.troopsChanged && onCityTroopChanged != null)
                onCityTroopChanged(cityId);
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

        private bool Remove(long cityId, long updateTime)
        {
            CityData data;
            if (!_datas.TryGetValue(cityId, out data) || !data.CheckUpdateTime(updateTime))
                return false;
            _datas.Remove(cityId);
            long mapped;
            if (_cityIdByUid.TryGetValue(data.uid, out mapped) && mapped == cityId)
                _cityIdByUid.Remove(data.uid);
            if (onDataChanged != null)
                onDataChanged(cityId);
            if (onDataRemoved != null)
                onDataRemoved();
            return true;
        }

        /// <summary>
        /// Removes cities by id.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList ids = orgDatas as ArrayList;
            if (ids == null)
                return;
            for (int i = 0; i < ids.Count; i++)
            {
                long cityId;
                if (ids[i] != null && long.TryParse(ids[i].ToString(), out cityId))
                    Remove(cityId, updateTime);
            }
        }
    }
}
