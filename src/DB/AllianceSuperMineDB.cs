/*
 * Holds the alliance resource buildings by building id, filled from server rows through
 * UpdateDatas and RemoveDatas. Lookups can go by id, by map coordinate, or by the player's
 * alliance and config id. Update either decodes into an existing entry or adds a new one, but only
 * the update path raises an event. Adding a building raises nothing. RemoveDatas skips a removal
 * older than the building's data and raises onDataRemove after deleting it.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance resource buildings the client knows, by building id.
    /// </summary>
    public class AllianceSuperMineDB
    {
        public const string KEY = AllianceSuperMineData.Params.KEY;

        private Dictionary<long, AllianceSuperMineData> _datas = new Dictionary<long, AllianceSuperMineData>();

        /// <summary>
        /// Raised only when a building already held is decoded again; a newly added building raises
        /// no event.
        /// </summary>
        public event System.Action<AllianceSuperMineData> onDataUpdate;

        public event System.Action<AllianceSuperMineData> onDataRemove;

        public AllianceSuperMineData Get(long buildingId)
        {
            AllianceSuperMineData data;
            _datas.TryGetValue(buildingId, out data);
            return data;
        }

        public AllianceSuperMineData GetDataByCoordinate(Coordinate location)
        {
            foreach (AllianceSuperMineData data in _datas.Values)
            {
                // Compares world, x and y of each building and returns the first match, or null.
                if (data.Location.K == location.K && data.Location.X == location.X && data.Location.Y == location.Y)
                    return data;
            }
            return null;
        }

        public AllianceSuperMineData GetSuperMineDataByBuildingConfigId(int buildingConfigId)
        {
            foreach (AllianceSuperMineData data in _datas.Values)
            {
                // Both the player's alliance and the config id must match. The first such building
                // in dictionary order is returned.
                if (data.AllianceId == PlayerData.inst.allianceId && data.ConfigId == buildingConfigId)
                    return data;
            }
            return null;
        }

        private bool Update(object orgData, long updateTime)
        {
            long buildingId = 0;
            // A row without building_id is rejected, so nothing is stored under a missing id.
            if (!DatabaseTools.UpdateData(orgData as Hashtable, AllianceSuperMineData.Params.BUILDING_ID, ref buildingId))
                return false;
            AllianceSuperMineData data = Get(buildingId);
            if (data != null)
            {
                if (!data.Decode(orgData, updateTime))
                    return false;
                if (onDataUpdate != null)
                    onDataUpdate(data);
            }
            else
            {
                data = new AllianceSuperMineData();
                // The new building is stored only once it decodes, so a rejected row adds nothing.
                if (!data.Decode(orgData, updateTime))
                    return false;
                _datas.Add(buildingId, data);
            }
            return true;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            // Each row is handled on its own, and the result of Update is ignored.
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        /// <summary>
        /// Rows {"building_id"} of the buildings that are gone; a removal older than the
        /// building's data is ignored.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                long buildingId = 0;
                // The id stays 0 if the row lacks building_id, and Get then looks up 0.
                DatabaseTools.UpdateData(rows[i] as Hashtable, AllianceSuperMineData.Params.BUILDING_ID, ref buildingId);
                AllianceSuperMineData data = Get(buildingId);
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                // The building leaves the dictionary before onDataRemove fires, so handlers get
                // its data while Get no longer finds it.
                _datas.Remove(buildingId);
                if (onDataRemove != null)
                    onDataRemove(data);
            }
        }
    }
}
