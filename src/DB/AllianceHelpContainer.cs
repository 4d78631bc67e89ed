using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The help requests of one alliance; the static methods route each row to its alliance's
    /// container, as AllianceTradeContainer does for trades.
    /// </summary>
    public class AllianceHelpContainer
    {
        private static AllianceJobID m_Identifier;

        public Dictionary<AllianceJobID, AllianceHelpData> datas = new Dictionary<AllianceJobID, AllianceHelpData>();

        /// <summary>
        /// True once the server has sent this alliance's help list, so that a missing request
        /// means there is none.
        /// </summary>
        public bool accessible;

        public static void UpdateDatas(object orgData, long updateTime)
        {
            ArrayList rows = orgData as ArrayList;
            if (rows == null)
                return;
            // The list is the alliance's whole help list even when it holds no row.
            AllianceData mine = PlayerData.inst.allianceData;
            if (mine != null)
                mine.helps.accessible = true;
            for (int i = 0; i < rows.Count; i++)
            {
                m_Identifier.Decode(rows[i]);
                AllianceData allianceData = DBManager.inst.DB_Alliance.Get(m_Identifier.allianceId);
                if (allianceData != null)
                {
                    allianceData.helps.accessible = true;
                    allianceData.helps.Update(rows[i], updateTime);
                }
            }
        }

        public static void RemoveDatas(object orgData, long updateTime)
        {
            ArrayList rows = orgData as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                m_Identifier.Decode(rows[i]);
                AllianceData allianceData = DBManager.inst.DB_Alliance.Get(m_Identifier.allianceId);
                if (allianceData != null)
                    allianceData.helps.Remove(m_Identifier, updateTime);
            }
        }

        public AllianceHelpData Get(long allianceId, long uid, long jobId)
        {
            m_Identifier.Set(allianceId, uid, jobId);
            AllianceHelpData data;
            datas.TryGetValue(m_Identifier, out data);
            return data;
        }

        /// <summary>
        /// The requests of other members that the player has not helped yet and that can still
        /// take help.
        /// </summary>
        public int GetValidHelpCount()
        {
            int count = 0;
            long uid = PlayerData.inst.uid;
            foreach (AllianceHelpData data in datas.Values)
            {
                if (data.identifier.uid != uid && !data.FindMyLog(uid) && data.helpAvailable > 0)
                    count++;
            }
            return count;
        }

        private bool Update(object orgData, long updateTime)
        {
            AllianceJobID key = m_Identifier;
            AllianceHelpData data;
            if (datas.TryGetValue(key, out data))
                return data.Decode(orgData, updateTime);
            data = new AllianceHelpData();
            if (!data.Decode(orgData, updateTime))
                return false;
            datas.Add(key, data);
            return true;
        }

        private bool Remove(AllianceJobID key, long updateTime)
        {
            AllianceHelpData data;
            if (!datas.TryGetValue(key, out data) || !data.CheckUpdateTime(updateTime))
                return false;
            datas.Remove(key);
            return true;
        }
    }
}
