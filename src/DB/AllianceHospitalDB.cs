/*
 * Caches alliance hospitals by building id, in the same pattern as the fortress cache. UpdateDatas
 * decodes each row into an existing or new entry, RemoveDatas drops the listed entries, and events
 * tell listeners of each change. The "My" lookups scan all entries for PlayerData.inst.allianceId.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance hospitals the client knows, by building id.
    /// </summary>
    public class AllianceHospitalDB
    {
        public const string KEY = AllianceHospitalData.Params.KEY;

        private Dictionary<long, AllianceHospitalData> _datas = new Dictionary<long, AllianceHospitalData>();

        /// <summary>
        /// Raised after each create, update and remove.
        /// </summary>
        public event System.Action<AllianceHospitalData> onDataChanged;

        /// <summary>
        /// Raised only when an existing hospital was decoded again, and before onDataChanged.
        /// </summary>
        public event System.Action<AllianceHospitalData> onDataUpdate;

        /// <summary>
        /// Raised after the hospital has left the dictionary, with onDataChanged following.
        /// </summary>
        public event System.Action<AllianceHospitalData> onDataRemove;

        public AllianceHospitalData Get(long buildingId)
        {
            AllianceHospitalData data;
            _datas.TryGetValue(buildingId, out data);
            return data;
        }

        public AllianceHospitalData GetDataByCoordinate(Coordinate location)
        {
            foreach (AllianceHospitalData data in _datas.Values)
            {
                if (data.Location.K == location.K && data.Location.X == location.X && data.Location.Y == location.Y)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// The player's alliance's hospital, or null.
        /// </summary>
        public AllianceHospitalData GetMyHospitalData()
        {
            foreach (AllianceHospitalData data in _datas.Values)
            {
                // If the alliance has more than one hospital, the first match in enumeration order
                // is returned.
                if (data.AllianceID == PlayerData.inst.allianceId)
                    return data;
            }
            return null;
        }

        public AllianceHospitalData GetMyHospitalDataByBuildingConfigId(int buildingConfigId)
        {
            foreach (AllianceHospitalData data in _datas.Values)
            {
                // Both the alliance and the config row must match, so other alliances' hospitals
                // with the same config are skipped.
                if (data.AllianceID == PlayerData.inst.allianceId && data.ConfigId == buildingConfigId)
                    return data;
            }
            return null;
        }

        private bool Update(object orgData, long updateTime)
        {
            long buildingId = 0;
            // A row without a readable building_id cannot be keyed and is dropped without events.
            if (!DatabaseTools.UpdateData(orgData as Hashtable, AllianceHospitalData.Params.BUILDING_ID, ref buildingId))
                return false;
            AllianceHospitalData data = Get(buildingId);
            if (data != null)
            {
                // A rejected decode raises no event.
                if (!data.Decode(orgData, updateTime))
                    return false;
                if (onDataUpdate != null)
                    onDataUpdate(data);
            }
            else
            {
                data = new AllianceHospitalData();
                if (!data.Decode(orgData, updateTime))
                    return false;
                // New entries are stored only after a successful decode, and they raise
                // onDataChanged but not onDataUpdate.
                _datas.Add(buildingId, data);
            }
            if (onDataChanged != null)
                onDataChanged(data);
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
        /// Rows {"building_id"} of the hospitals that are gone; a removal older than the
        /// hospital's data is ignored.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                long buildingId = 0;
                // A missing building_id leaves 0, which is looked up like any other id.
                DatabaseTools.UpdateData(rows[i] as Hashtable, AllianceHospitalData.Params.BUILDING_ID, ref buildingId);
                AllianceHospitalData data = Get(buildingId);
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                // The entry is removed before the events, so handlers get the data object but Get
                // no longer finds it.
                _datas.Remove(buildingId);
                if (onDataRemove != null)
                    onDataRemove(data);
                if (onDataChanged != null)
                    onDataChanged(data);
            }
        }
    }
}
