/*
 * Holds the alliance portals by building id, filled from server row lists through UpdateDatas and
 * RemoveDatas. Lookups can go by id, by map coordinate, or by the player's alliance. Update either
 * decodes into an existing portal or adds a new one. onDataUpdate fires only for portals already
 * held, while onDataChanged fires after every create, update and removal. Every lookup except Get
 * scans all portals in turn.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance portals the client knows, by building id.
    /// </summary>
    public class AlliancePortalDB
    {
        public const string KEY = AlliancePortalData.Params.KEY;

        private Dictionary<long, AlliancePortalData> _datas = new Dictionary<long, AlliancePortalData>();

        /// <summary>
        /// Raised after each create, update and remove.
        /// </summary>
        public event System.Action<AlliancePortalData> onDataChanged;

        /// <summary>
        /// Raised only when a portal already held is decoded again; a newly added portal raises
        /// only onDataChanged.
        /// </summary>
        public event System.Action<AlliancePortalData> onDataUpdate;

        /// <summary>
        /// Raised before onDataChanged for the same removed portal.
        /// </summary>
        public event System.Action<AlliancePortalData> onDataRemove;

        public AlliancePortalData Get(long buildingId)
        {
            AlliancePortalData data;
            _datas.TryGetValue(buildingId, out data);
            return data;
        }

        /// <summary>
        /// Compares world, x and y of each portal and returns the first match, or null when no
        /// portal sits there.
        /// </summary>
        public AlliancePortalData GetDataByCoordinate(Coordinate location)
        {
            foreach (AlliancePortalData data in _datas.Values)
            {
                if (data.Location.K == location.K && data.Location.X == location.X && data.Location.Y == location.Y)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// The player's alliance's portal, or null.
        /// </summary>
        public AlliancePortalData GetAlliancePortalData()
        {
            // Returns the first portal whose AllianceId equals the player's. If the alliance holds
            // several, the dictionary's order decides which one comes back.
            foreach (AlliancePortalData data in _datas.Values)
            {
                if (data.AllianceId == PlayerData.inst.allianceId)
                    return data;
            }
            return null;
        }

        public AlliancePortalData GetAlliancePortalDataByBuildingConfigId(int buildingConfigId)
        {
            foreach (AlliancePortalData data in _datas.Values)
            {
                // Both the player's alliance and the config id must match, so another alliance's
                // portal of the same config is never returned.
                if (data.AllianceId == PlayerData.inst.allianceId && data.ConfigId == buildingConfigId)
                    return data;
            }
            return null;
        }

        private bool Update(object orgData, long updateTime)
        {
            long buildingId = 0;
            // A row without building_id is rejected, so no portal is ever stored under a missing
            // id.
            if (!DatabaseTools.UpdateData(orgData as Hashtable, AlliancePortalData.Params.BUILDING_ID, ref buildingId))
                return false;
            AlliancePortalData data = Get(buildingId);
            if (data != null)
            {
                if (!data.Decode(orgData, updateTime))
                    return false;
                if (onDataUpdate != null)
                    onDataUpdate(data);
            }
            else
            {
                data = new AlliancePortalData();
                // A new portal is stored only after it decodes, so a rejected row leaves nothing
                // behind.
                if (!data.Decode(orgData, updateTime))
                    return false;
                _datas.Add(buildingId, data);
            }
            // Reached after both a fresh add and an update, so listeners hear about every accepted
            // row.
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
        /// Rows {"building_id"} of the portals that are gone; a removal older than the
        /// portal's data is ignored.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                long buildingId = 0;
                // The id stays 0 when the row has none, and the lookup is then made with 0.
                DatabaseTools.UpdateData(rows[i] as Hashtable, AlliancePortalData.Params.BUILDING_ID, ref buildingId);
                AlliancePortalData data = Get(buildingId);
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                // The portal leaves the dictionary before the events fire, so handlers get the
                // data object while Get no longer finds it.
                _datas.Remove(buildingId);
                if (onDataRemove != null)
                    onDataRemove(data);
                if (onDataChanged != null)
                    onDataChanged(data);
            }
        }
    }
}
