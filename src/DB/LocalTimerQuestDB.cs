/*
 * Keeps alliance quests by quest id from server rows. UpdateDatas accepts either a plain list of
 * rows or a reply table that holds the list under KEY, and passes each row to Update. Update
 * decodes the row into the known quest or into a new one. RemoveDatas drops quests whose update
 * time passes CheckUpdateTime. Creation and update each announce the quest id on their own event,
 * but removal raises onDataRemoved without an id, so listeners must rescan with GetTotalQuests.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's alliance quests (TimerQuestData), by quest id, as "Quest:loadAllianceQuest"
    /// gives them and later replies change them. The events pass the quest id.
    /// </summary>
    public class LocalTimerQuestDB
    {
        public const string KEY = TimerQuestData.Params.KEY;

        private Dictionary<long, TimerQuestData> _datas = new Dictionary<long, TimerQuestData>();

        public event System.Action<long> onDataCreated;

        public event System.Action<long> onDataUpdated;

        public event System.Action onDataRemoved;

        public TimerQuestData Get(long questId)
        {
            TimerQuestData data;
            _datas.TryGetValue(questId, out data);
            return data;
        }

        /// <summary>
        /// Returns a copy of the ids, so the caller may keep the list while quests are added or
        /// removed.
        /// </summary>
        public List<long> GetTotalQuests()
        {
            return new List<long>(_datas.Keys);
        }

        /// <summary>
        /// The quests done and not claimed yet.
        /// </summary>
        public int GetCompleteCount()
        {
            int count = 0;
            foreach (TimerQuestData data in _datas.Values)
            {
                if (data.status == TimerQuestData.QuestStatus.STATUS_COMPLETED)
                    count++;
            }
            return count;
        }

        private bool Update(Hashtable row, long updateTime)
        {
            long questId = 0;
            if (!DatabaseTools.UpdateData(row, TimerQuestData.Params.QUEST_ID, ref questId))
                return false;
            TimerQuestData data = Get(questId);
            if (data != null)
            {
                // A known quest whose Decode returns false keeps its entry and no event fires.
                if (!data.Decode(row, updateTime))
                    return false;
                if (onDataUpdated != null)
                    onDataUpdated(questId);
                return true;
            }
            // A new quest is added only after its Decode returns true, so a rejected row leaves no
            // entry behind.
            data = new TimerQuestData();
            if (!data.Decode(row, updateTime))
                return false;
            _datas.Add(questId, data);
            if (onDataCreated != null)
                onDataCreated(questId);
            return true;
        }

        /// <summary>
        /// Takes the quest rows, or a reply that carries them under the table's key.
        /// </summary>
        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            Hashtable reply = orgDatas as Hashtable;
            // The reply's list is used only when orgDatas is not a list itself; e.g. a table {KEY:
            // [row, row]} yields its two rows.
            if (rows == null && reply != null)
                rows = reply[KEY] as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i] as Hashtable, updateTime);
        }

        /// <summary>
        /// Rows {"quest_id"} of the quests that are gone.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                long questId = 0;
                DatabaseTools.UpdateData(rows[i] as Hashtable, TimerQuestData.Params.QUEST_ID, ref questId);
                TimerQuestData data = Get(questId);
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(questId);
                // onDataRemoved fires once per removed quest, so removing three quests raises it
                // three times.
                if (onDataRemoved != null)
                    onDataRemoved();
            }
        }
    }
}
