using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliances the client knows (the player's own, and those of players, rallies and
    /// buildings it shows), by alliance id.
    /// </summary>
    public class AllianceDB
    {
        public const string KEY = AllianceData.Params.KEY;

        private Dictionary<long, AllianceData> _datas = new Dictionary<long, AllianceData>();

        /// <summary>
        /// Raised with the id of an alliance that was added, changed or removed.
        /// </summary>
        public event System.Action<long> onDataChanged;

        /// <summary>
        /// Raised with the id of a known alliance whose data changed.
        /// </summary>
        public event System.Action<long> onDataUpdate;

        public AllianceData Get(long allianceId)
        {
            AllianceData data;
            _datas.TryGetValue(allianceId, out data);
            return data;
        }

        private bool Update(object orgData, long updateTime)
        {
            long allianceId = 0;
            if (!DatabaseTools.UpdateData(orgData as Hashtable, AllianceData.Params.ALLIANCE_ID, ref allianceId) || allianceId == 0)
                return false;
            AllianceData data = Get(allianceId);
            if (data != null)
            {
                if (!data.Decode(orgData, updateTime))
                    return false;
                if (onDataUpdate != null)
                    onDataUpdate(allianceId);
            }
            else
            {
                data = new AllianceData();
                if (!data.Decode(orgData, updateTime))
                    return false;
                _datas.Add(allianceId, data);
            }
            if (onDataChanged != null)
                onDataChanged(allianceId);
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
        /// Removes alliances by id (or by rows {"alliance_id"}); a removal older than the
        /// alliance's data is ignored.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList ids = orgDatas as ArrayList;
            if (ids == null)
                return;
            for (int i = 0; i < ids.Count; i++)
            {
                long allianceId;
                Hashtable row = ids[i] as Hashtable;
                object id = row != null ? row[AllianceData.Params.ALLIANCE_ID] : ids[i];
                AllianceData data;
                if (id == null || !long.TryParse(id.ToString(), out allianceId) || !_datas.TryGetValue(allianceId, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(allianceId);
                if (onDataChanged != null)
                    onDataChanged(allianceId);
            }
        }
    }
}
