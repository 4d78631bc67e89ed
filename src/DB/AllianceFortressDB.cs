/*
 * Caches alliance fortresses and turrets by fortress id and raises events as the server's rows
 * change them. UpdateDatas sends each row to Update, which decodes it into an existing entry or
 * creates a new one. RemoveDatas and DelMyFortressData both end in Remove, which drops the entry
 * and then notifies listeners. The lookups by coordinate, config id or alliance scan every entry,
 * and the "My" ones compare against PlayerData.inst.allianceId.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance fortresses and turrets the client knows, by fortress id.
    /// </summary>
    public class AllianceFortressDB
    {
        public const string KEY = AllianceFortressData.Params.KEY;

        /// <summary>
        /// Keyed by fortress_id as read from each row, but Remove deletes by data.fortressId, so
        /// the decoded id must match the row's key for a removal to find it.
        /// </summary>
        private Dictionary<long, AllianceFortressData> _datas = new Dictionary<long, AllianceFortressData>();

        /// <summary>
        /// Raised after each create, update and remove, after the specific event.
        /// </summary>
        public event System.Action<AllianceFortressData> onDataChanged;

        /// <summary>
        /// Raised only when an existing entry was decoded again, never on creation.
        /// </summary>
        public event System.Action<AllianceFortressData> onDataUpdate;

        /// <summary>
        /// Raised before onDataChanged for the same removal.
        /// </summary>
        public event System.Action<AllianceFortressData> onDataRemoved;

        public AllianceFortressData Get(long fortressId)
        {
            AllianceFortressData data;
            _datas.TryGetValue(fortressId, out data);
            return data;
        }

        /// <summary>
        /// Matches X and Y only, ignoring K.
        /// </summary>
        public AllianceFortressData Get(int x, int y)
        {
            // When buildings on different K share X and Y, whichever one the dictionary enumerates
            // first is returned.
            foreach (AllianceFortressData data in _datas.Values)
            {
                if (data.Location.X == x && data.Location.Y == y)
                    return data;
            }
            return null;
        }

        public AllianceFortressData GetDataByCoordinate(Coordinate location)
        {
            foreach (AllianceFortressData data in _datas.Values)
            {
                if (data.Location.K == location.K && data.Location.X == location.X && data.Location.Y == location.Y)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// The player's alliance's building of that config row, or null.
        /// </summary>
        public AllianceFortressData GetMyFortressDataByBuildingConfigId(int buildingConfigId)
        {
            foreach (AllianceFortressData data in _datas.Values)
            {
                if (data.allianceId == PlayerData.inst.allianceId && data.ConfigId == buildingConfigId)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// The player's alliance's fortress (not a turret), or null.
        /// </summary>
        public AllianceFortressData GetMyMainFortress()
        {
            foreach (AllianceFortressData data in _datas.Values)
            {
                if (data.allianceId != PlayerData.inst.allianceId)
                    continue;
                // Buildings whose config row is missing are skipped rather than treated as
                // fortresses.
                AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(data.ConfigId);
                if (info != null && info.type == AllianceBuildType.FORTRESS)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// Forgets a building the server says is gone (a push), as a removal does.
        /// </summary>
        public void DelMyFortressData(long fortressId)
        {
            AllianceFortressData data = Get(fortressId);
            // Unlike RemoveDatas, this makes no update-time check, so the entry goes whatever its
            // data's time.
            if (data != null)
                Remove(data);
        }

        private bool Update(object orgData, long updateTime)
        {
            long fortressId = 0;
            if (!DatabaseTools.UpdateData(orgData as Hashtable, AllianceFortressData.Params.FORTRESS_ID, ref fortressId))
                return false;
            AllianceFortressData data = Get(fortressId);
            if (data != null)
            {
                // A rejected decode returns before any event, so listeners hear only of accepted
                // rows.
                if (!data.Decode(orgData, updateTime))
                    return false;
                if (onDataUpdate != null)
                    onDataUpdate(data);
            }
            else
            {
                data = new AllianceFortressData();
                if (!data.Decode(orgData, updateTime))
                    return false;
                // The entry is added only after a successful decode, and a creation raises
                // onDataChanged alone.
                _datas.Add(fortressId, data);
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
        /// Rows {"fortress_id"} of the buildings that are gone; a removal older than the
        /// building's data is ignored.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                long fortressId = 0;
                // A missing fortress_id leaves 0, which is looked up like any other id.
                DatabaseTools.UpdateData(rows[i] as Hashtable, AllianceFortressData.Params.FORTRESS_ID, ref fortressId);
                AllianceFortressData data = Get(fortressId);
                if (data != null && data.CheckUpdateTime(updateTime))
                    Remove(data);
            }
        }

        private void Remove(AllianceFortressData data)
        {
            // The entry is removed before the events, so inside the handlers Get returns null
            // while the data object is still passed to them.
            _datas.Remove(data.fortressId);
            if (onDataRemoved != null)
                onDataRemoved(data);
            if (onDataChanged != null)
                onDataChanged(data);
        }
    }
}
