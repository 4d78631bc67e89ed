/*
 * Keeps, per alliance, its relations with other alliances, and routes the server's diplomacy rows
 * to them. UpdateDatas and RemoveDatas read alliance_id from each row and look that alliance up in
 * DBManager.inst.DB_Alliance. They then work on that alliance's diplomacy container, so a row for
 * an alliance not held there is dropped. Updates go through the private Update, which the static
 * method can call because it is in the same class.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// An alliance's relations, by the other alliance's id. The static methods route each row of
    /// the diplomacy table to its alliance's container.
    /// </summary>
    public class AllianceDiplomacyContainer
    {
        /// <summary>
        /// Keyed by opp_alliance_id only: each container belongs to one alliance, so the owning id
        /// is not part of the key.
        /// </summary>
        public Dictionary<long, AllianceDiplomacyData> datas = new Dictionary<long, AllianceDiplomacyData>();

        public static void UpdateDatas(object orgData, long updateTime)
        {
            ArrayList rows = orgData as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row = rows[i] as Hashtable;
                long allianceId = 0;
                // A row without alliance_id leaves allianceId at 0, which is then looked up like
                // any other id.
                DatabaseTools.UpdateData(row, AllianceDiplomacyData.Params.ALLIANCE_ID, ref allianceId);
                AllianceData allianceData = DBManager.inst.DB_Alliance.Get(allianceId);
                if (allianceData != null)
                    allianceData.diplomacy.Update(row, updateTime);
            }
        }

        /// <summary>
        /// Rows {"alliance_id", "opp_alliance_id"} of the relations that ended.
        /// </summary>
        public static void RemoveDatas(object orgData, long updateTime)
        {
            ArrayList rows = orgData as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row = rows[i] as Hashtable;
                long allianceId = 0;
                long oppAllianceId = 0;
                DatabaseTools.UpdateData(row, AllianceDiplomacyData.Params.ALLIANCE_ID, ref allianceId);
                DatabaseTools.UpdateData(row, AllianceDiplomacyData.Params.OPP_ALLIANCE_ID, ref oppAllianceId);
                AllianceData allianceData = DBManager.inst.DB_Alliance.Get(allianceId);
                AllianceDiplomacyData data;
                // Removal needs three things: the alliance is known, its container holds the
                // relation, and CheckUpdateTime accepts updateTime. Otherwise the row is skipped
                // without notice.
                if (allianceData != null && allianceData.diplomacy.datas.TryGetValue(oppAllianceId, out data) && data.CheckUpdateTime(updateTime))
                    allianceData.diplomacy.datas.Remove(oppAllianceId);
            }
        }

        public AllianceDiplomacyData Get(long oppAllianceId)
        {
            AllianceDiplomacyData data;
            datas.TryGetValue(oppAllianceId, out data);
            return data;
        }

        private bool Update(Hashtable row, long updateTime)
        {
            long oppAllianceId = 0;
            // A row with no readable opp_alliance_id cannot be keyed, so it is dropped.
            if (!DatabaseTools.UpdateData(row, AllianceDiplomacyData.Params.OPP_ALLIANCE_ID, ref oppAllianceId))
                return false;
            AllianceDiplomacyData data = Get(oppAllianceId);
            if (data != null)
                return data.Decode(row, updateTime);
            // A new relation is stored only when Decode accepts it, so a rejected row never leaves
            // an empty entry.
            data = new AllianceDiplomacyData();
            if (!data.Decode(row, updateTime))
                return false;
            datas.Add(oppAllianceId, data);
            return true;
        }
    }
}
