/*
 * Caches applications and invitations keyed first by the player's uid and then by alliance id,
 * with events for creation, change and removal. UpdateDatas decodes each row into an existing
 * entry or a new one. RemoveDatas raises onDataRemove, deletes the entry and drops the player's
 * table once it is empty, then raises onDataChanged and onDataRemoved. Queries by uid are direct,
 * while those by alliance scan every player.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// Applications and invitations, one per player and alliance. The events pass (uid,
    /// allianceId); onDataRemove is raised while the entry can still be read.
    /// </summary>
    public class AllianceInviteApplyDB
    {
        public const string KEY = AllianceInvitedApplyData.Params.KEY;

        /// <summary>
        /// The outer key is the uid and the inner key the alliance id. A per-player table is
        /// removed as soon as it empties, so none is ever empty.
        /// </summary>
        private Dictionary<long, Dictionary<long, AllianceInvitedApplyData>> _datas = new Dictionary<long, Dictionary<long, AllianceInvitedApplyData>>();

        public event System.Action<long, long> onDataChanged;

        public event System.Action<long, long> onDataCreate;

        public event System.Action<long, long> onDataRemove;

        /// <summary>
        /// Takes no arguments and is raised once per removed row.
        /// </summary>
        public event System.Action onDataRemoved;

        /// <summary>
        /// Takes the alliance id first, although the table and the events are keyed uid first.
        /// </summary>
        public AllianceInvitedApplyData Get(long allianceId, long uid)
        {
            Dictionary<long, AllianceInvitedApplyData> byAlliance;
            AllianceInvitedApplyData data = null;
            if (_datas.TryGetValue(uid, out byAlliance))
                byAlliance.TryGetValue(allianceId, out data);
            return data;
        }

        public List<AllianceInvitedApplyData> GetDataByUid(long uid)
        {
            Dictionary<long, AllianceInvitedApplyData> byAlliance;
            if (_datas.TryGetValue(uid, out byAlliance))
                return new List<AllianceInvitedApplyData>(byAlliance.Values);
            return new List<AllianceInvitedApplyData>();
        }

        public List<AllianceInvitedApplyData> GetDataByAllianceId(long allianceId)
        {
            List<AllianceInvitedApplyData> list = new List<AllianceInvitedApplyData>();
            foreach (Dictionary<long, AllianceInvitedApplyData> byAlliance in _datas.Values)
            {
                AllianceInvitedApplyData data;
                if (byAlliance.TryGetValue(allianceId, out data))
                    list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// True when an application to the alliance is waiting for an answer.
        /// </summary>
        public bool IsApplied(long allianceId)
        {
            foreach (Dictionary<long, AllianceInvitedApplyData> byAlliance in _datas.Values)
            {
                AllianceInvitedApplyData data;
                // Only entries whose status is asking count; other statuses for the same alliance
                // are ignored.
                if (byAlliance.TryGetValue(allianceId, out data) && data.status == AllianceInvitedApplyData.Status.asking)
                    return true;
            }
            return false;
        }

        private bool Update(object orgData, long updateTime)
        {
            Hashtable row = orgData as Hashtable;
            long uid = 0;
            long allianceId = 0;
            // Both uid and alliance_id must be read, otherwise the row is dropped without events.
            if (!DatabaseTools.UpdateData(row, AllianceInvitedApplyData.Params.UID, ref uid) || !DatabaseTools.UpdateData(row, AllianceInvitedApplyData.Params.ALLIANCE_ID, ref allianceId))
                return false;
            AllianceInvitedApplyData data = Get(allianceId, uid);
            if (data != null)
            {
                if (!data.Decode(row, updateTime))
                    return false;
            }
            else
            {
                data = new AllianceInvitedApplyData();
                // A rejected new row is never stored and raises nothing.
                if (!data.Decode(row, updateTime))
                    return false;
                Dictionary<long, AllianceInvitedApplyData> byAlliance;
                if (!_datas.TryGetValue(uid, out byAlliance))
                {
                    byAlliance = new Dictionary<long, AllianceInvitedApplyData>();
                    _datas.Add(uid, byAlliance);
                }
                byAlliance.Add(allianceId, data);
                // Raised after the entry is stored, so Get finds it inside handlers; onDataChanged
                // follows for both new and existing entries.
                if (onDataCreate != null)
                    onDataCreate(uid, allianceId);
            }
            if (onDataChanged != null)
                onDataChanged(uid, allianceId);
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
        /// Rows {"uid", "alliance_id"} of the applications and invitations that ended.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row = rows[i] as Hashtable;
                long uid = 0;
                long allianceId = 0;
                DatabaseTools.UpdateData(row, AllianceInvitedApplyData.Params.UID, ref uid);
                DatabaseTools.UpdateData(row, AllianceInvitedApplyData.Params.ALLIANCE_ID, ref allianceId);
                AllianceInvitedApplyData data = Get(allianceId, uid);
                // Rows whose entry is unknown, or whose removal CheckUpdateTime rejects, are
                // skipped without events.
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                if (onDataRemove != null)
                    onDataRemove(uid, allianceId);
                // Get found the entry, so _datas[uid] exists and the indexer cannot throw here.
                _datas[uid].Remove(allianceId);
                // Dropping the empty table keeps the invariant that no per-player table is empty,
                // and GetDataByUid then returns an empty list for that uid.
                if (_datas[uid].Count == 0)
                    _datas.Remove(uid);
                if (onDataChanged != null)
                    onDataChanged(uid, allianceId);
                if (onDataRemoved != null)
                    onDataRemoved();
            }
        }
    }
}
