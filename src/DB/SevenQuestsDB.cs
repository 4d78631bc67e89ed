/*
 * Keeps the current player's seven-day quests, keyed by the id that SevenQuestData.GetQuestId
 * reads from each row. Update creates or refreshes a quest, and RemoveDatas drops one whose update
 * time passes CheckUpdateTime; both report the id on onDataChanged. IsFinish scans all held quests
 * for one day.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's quests of the seven-day event (rows of SevenQuestData.Params.KEY), by quest
    /// config id.
    /// </summary>
    public class SevenQuestsDB
    {
        public const string KEY = SevenQuestData.Params.KEY;

        /// <summary>
        /// Raised with the quest that changed.
        /// </summary>
        public Action<long> onDataChanged;

        private readonly Dictionary<int, SevenQuestData> _datas = new Dictionary<int, SevenQuestData>();

        public SevenQuestData GetSevenQuestData(int questId)
        {
            SevenQuestData data;
            _datas.TryGetValue(questId, out data);
            return data;
        }

        /// <summary>
        /// True when a quest of that day is done and its reward not taken yet.
        /// </summary>
        public bool IsFinish(int day)
        {
            foreach (SevenQuestData data in _datas.Values)
            {
                // All three must hold, so a done quest that has expired does not count for its
                // day.
                if (data.IsFinish && !data.IsExpired && data.Day == day)
                    return true;
            }
            return false;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long uid = 0;
            // A row that carries another player's uid is rejected, but a row with no uid column is
            // accepted.
            if (DatabaseTools.UpdateData(hash, SevenQuestData.Params.UID, ref uid) && uid != PlayerData.inst.uid)
                return false;
            int id = SevenQuestData.GetQuestId(hash);
            // Id 0 is rejected here, so RemoveDatas never finds a quest under 0.
            if (id == 0)
                return false;
            SevenQuestData data;
            if (!_datas.TryGetValue(id, out data))
            {
                data = new SevenQuestData();
                _datas.Add(id, data);
            }
            // No event fires when Decode returns false.
            if (!data.Decode(hash, updateTime))
                return false;
            if (onDataChanged != null)
                onDataChanged(id);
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

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                // Removal uses the same GetQuestId lookup as Update, so a remove row must carry
                // the columns that name the quest.
                int id = SevenQuestData.GetQuestId(rows[i] as Hashtable);
                SevenQuestData data;
                if (!_datas.TryGetValue(id, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(id);
                if (onDataChanged != null)
                    onDataChanged(id);
            }
        }
    }
}
