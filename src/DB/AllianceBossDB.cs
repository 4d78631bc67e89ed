using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance bosses the client knows, by alliance id.
    /// </summary>
    public class AllianceBossDB
    {
        public const string KEY = AllianceBossData.Params.KEY;

        private Dictionary<long, AllianceBossData> _datas = new Dictionary<long, AllianceBossData>();

        public event System.Action<AllianceBossData> onDataChanged;

        /// <summary>
        /// The boss of the player's alliance, or null.
        /// </summary>
        public AllianceBossData GetAllianceBossData()
        {
            AllianceBossData data;
            _datas.TryGetValue(PlayerData.inst.allianceId, out data);
            return data;
        }

        private bool Update(Hashtable row, long updateTime)
        {
            long allianceId = PlayerData.inst.allianceId;
            DatabaseTools.UpdateData(row, AllianceBossData.Params.ALLIANCE_ID, ref allianceId);
            AllianceBossData data;
            if (!_datas.TryGetValue(allianceId, out data))
            {
                data = new AllianceBossData();
                data.AllianceId = allianceId;
                if (!data.Decode(row, updateTime))
                    return false;
                _datas.Add(allianceId, data);
            }
            else if (!data.Decode(row, updateTime))
            {
                return false;
            }
            if (onDataChanged != null)
                onDataChanged(data);
            return true;
        }

        /// <summary>
        /// Takes the table's rows, or the reply of "alliance:loadBoss": the rows under the table's
        /// key, or the boss row itself (a row without "alliance_id" is the player's alliance's).
        /// </summary>
        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            Hashtable reply = orgDatas as Hashtable;
            if (rows == null && reply != null)
            {
                rows = reply[KEY] as ArrayList;
                if (rows == null)
                {
                    if (reply.ContainsKey(AllianceBossData.Params.BOSS_ID))
                        Update(reply, updateTime);
                    return;
                }
            }
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i] as Hashtable, updateTime);
        }

        /// <summary>
        /// Rows {"alliance_id"} of the bosses that are gone.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                long allianceId = 0;
                DatabaseTools.UpdateData(rows[i] as Hashtable, AllianceBossData.Params.ALLIANCE_ID, ref allianceId);
                AllianceBossData data;
                if (_datas.TryGetValue(allianceId, out data) && data.CheckUpdateTime(updateTime))
                    _datas.Remove(allianceId);
            }
        }
    }
}
