/*
 * Keeps the player's achievements in memory, keyed by achievement id, and raises callbacks as
 * server rows create, change or remove them. Update decodes one row and refuses rows for another
 * player's uid. A known id is decoded again in place, while a new id is decoded first and added
 * only if that succeeds. UpdateDatas runs Update over a list of rows, and RemoveDatas drops each
 * listed id whose stored entry accepts the removal's update time. Readers can get one achievement,
 * all of them sorted by id, or the count of those in the complete state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's achievements (rows {"uid", "achievement_id", "state"}), by achievement id:
    /// one a group, the group's current one. Removed achievements come as {"achievement_id"} rows.
    /// </summary>
    public class AchievementDB
    {
        public const string KEY = AchievementData.Params.KEY;

        /// <summary>
        /// Each callback receives the achievement id widened to long. They are null-checked before
        /// every call, so leaving one unset is allowed.
        /// </summary>
        public Action<long> onDataCreated;
        public Action<long> onDataChanged;
        public Action<long> onDataRemove;

        private readonly Dictionary<int, AchievementData> _datas = new Dictionary<int, AchievementData>();

        public AchievementData Get(int achievementId)
        {
            AchievementData data;
            _datas.TryGetValue(achievementId, out data);
            return data;
        }

        /// <summary>
        /// Builds a new list on each call, sorted by ascending achievement id; changing the list
        /// doesn't change the store.
        /// </summary>
        public List<AchievementData> GetTotalDatas()
        {
            List<AchievementData> list = new List<AchievementData>(_datas.Values);
            list.Sort((a, b) => a.AchievementId.CompareTo(b.AchievementId));
            return list;
        }

        /// <summary>
        /// How many achievements are complete and wait for their reward to be claimed.
        /// </summary>
        public int GetCompleteCount()
        {
            int count = 0;
            foreach (AchievementData data in _datas.Values)
            {
                if (data.State == AchievementData.STATE_COMPLETE)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Returns true only when an entry was created or decoded again; it returns false for
        /// unparsable data, a foreign uid, a zero id or a failed Decode.
        /// </summary>
        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long uid = 0;
            // A row carrying a uid that differs from PlayerData.inst.uid is rejected before the
            // achievement is looked at.
            if (DatabaseTools.UpdateData(hash, AchievementData.Params.UID, ref uid) && uid != PlayerData.inst.uid)
                return false;
            int id = AchievementData.GetAchievementId(hash);
            // An id of 0 is treated as missing, and the row is ignored.
            if (id == 0)
                return false;
            AchievementData data;
            if (_datas.TryGetValue(id, out data))
            {
                // A failed Decode keeps the entry in the store and raises no callback.
                if (!data.Decode(hash, updateTime))
                    return false;
                if (onDataChanged != null)
                    onDataChanged(id);
                return true;
            }
            // A new entry is decoded before it is added, so a row that fails to decode never
            // appears in the store.
            data = new AchievementData();
            if (!data.Decode(hash, updateTime))
                return false;
            _datas.Add(id, data);
            if (onDataCreated != null)
                onDataCreated(id);
            return true;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            // Each row's result is ignored, so a bad row is skipped and the remaining rows still
            // apply.
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        /// <summary>
        /// onDataRemove is raised while the achievement can still be read.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable hash = rows[i] as Hashtable;
                int id = AchievementData.GetAchievementId(hash);
                AchievementData data;
                // Rows without an id, ids not held here, and entries whose CheckUpdateTime turns
                // down this update time are all left alone.
                if (id == 0 || !_datas.TryGetValue(id, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                if (onDataRemove != null)
                    onDataRemove(id);
                _datas.Remove(id);
            }
        }
    }
}
