/*
 * Keeps each alliance's members by uid and applies the server's member rows to them. The static
 * UpdateDatas and RemoveDatas read each row's alliance id and look that alliance up in
 * DB_Alliance. They pass the row to that alliance's members container, and drop rows whose
 * alliance the client does not hold. The private Update either decodes into an existing member or
 * adds a new one, then raises onDataUpdate or onDataCreate. Remove drops a member only when the
 * removal is not older than its data, then raises onDataRemoved.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The members of one alliance, by uid. The static methods route each row of the member
    /// table to its alliance's container.
    /// </summary>
    public class AllianceMembersContainer
    {
        public Dictionary<long, AllianceMemberData> datas = new Dictionary<long, AllianceMemberData>();

        public event System.Action<AllianceMemberData> onDataCreate;

        public event System.Action<AllianceMemberData> onDataUpdate;

        public event System.Action<AllianceMemberData> onDataRemoved;

        public static void UpdateDatas(object orgData, long updateTime)
        {
            ArrayList rows = orgData as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                // A row whose alliance is not in DB_Alliance is skipped, so a member is never
                // stored without its alliance.
                AllianceData allianceData = DBManager.inst.DB_Alliance.Get(ReadAllianceId(rows[i]));
                if (allianceData != null)
                    allianceData.members.Update(rows[i], updateTime);
            }
        }

        /// <summary>
        /// Rows {"alliance_id", "uid"} of the members that left.
        /// </summary>
        public static void RemoveDatas(object orgData, long updateTime)
        {
            ArrayList rows = orgData as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                AllianceData allianceData = DBManager.inst.DB_Alliance.Get(ReadAllianceId(rows[i]));
                // The uid stays 0 if the row has none, and Remove then finds nothing unless a
                // member is stored under 0.
                long uid = 0;
                DatabaseTools.UpdateData(rows[i] as Hashtable, AllianceMemberData.Params.UID, ref uid);
                if (allianceData != null)
                    allianceData.members.Remove(uid, updateTime);
            }
        }

        private static long ReadAllianceId(object row)
        {
            // When the row carries no alliance id this stays 0, and the lookup in DB_Alliance is
            // done with 0.
            long allianceId = 0;
            DatabaseTools.UpdateData(row as Hashtable, AllianceMemberData.Params.ALLIANCE_ID, ref allianceId);
            return allianceId;
        }

        public AllianceMemberData Get(long uid)
        {
            AllianceMemberData data;
            datas.TryGetValue(uid, out data);
            return data;
        }

        private bool Update(object orgData, long updateTime)
        {
            long uid = 0;
            // A row without a uid is rejected before any lookup, so it can neither create nor
            // change a member.
            if (!DatabaseTools.UpdateData(orgData as Hashtable, AllianceMemberData.Params.UID, ref uid))
                return false;
            AllianceMemberData data = Get(uid);
            if (data != null)
            {
                // If Decode reports failure, the member keeps its earlier fields and no event is
                // raised.
                if (!data.Decode(orgData, updateTime))
                    return false;
                if (onDataUpdate != null)
                    onDataUpdate(data);
                return true;
            }
            // The new member is stored only after it decodes, so a rejected row leaves no empty
            // entry behind.
            data = new AllianceMemberData();
            if (!data.Decode(orgData, updateTime))
                return false;
            datas.Add(uid, data);
            if (onDataCreate != null)
                onDataCreate(data);
            return true;
        }

        private bool Remove(long uid, long updateTime)
        {
            AllianceMemberData data = Get(uid);
            // CheckUpdateTime keeps a removal that is older than the member's latest data from
            // deleting it.
            if (data == null || !data.CheckUpdateTime(updateTime))
                return false;
            datas.Remove(uid);
            if (onDataRemoved != null)
                onDataRemoved(data);
            return true;
        }
    }
}
