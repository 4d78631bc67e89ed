/*
 * Keeps the player's research rows by research id. Update creates or refreshes a ResearchData and
 * raises onDataChanged. RemoveDatas drops ids whose stored update time passes CheckUpdateTime and
 * raises onDataRemove, so listeners can tell the two cases apart by event.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's research (rows of "user_research"), by research level id.
    /// </summary>
    public class ResearchDB
    {
        public const string KEY = ResearchData.Params.KEY;

        private readonly Dictionary<long, ResearchData> _datas = new Dictionary<long, ResearchData>();

        /// <summary>
        /// Raised with the research id after a row is created or updated.
        /// </summary>
        public event System.Action<long> onDataChanged;

        /// <summary>
        /// Raised with the research id after a row is removed.
        /// </summary>
        public event System.Action<long> onDataRemove;

        public Dictionary<long, ResearchData> Datas
        {
            // Hands out the live dictionary itself, so a caller that changes it changes the store
            // and raises no events.
            get { return _datas; }
        }

        public ResearchData Get(long researchId)
        {
            ResearchData data;
            return _datas.TryGetValue(researchId, out data) ? data : null;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long researchId = 0;
            DatabaseTools.UpdateData(hash, ResearchData.Params.RESEARCH_ID, ref researchId);
            // A missing or zero research id rejects the row, so key 0 never holds an entry.
            if (researchId == 0)
                return false;
            ResearchData data;
            bool created = !_datas.TryGetValue(researchId, out data);
            if (created)
                data = new ResearchData();
            // A new entry is stored and announced whatever Decode returns; a known entry whose
            // Decode returns false gets no event.
            if (!data.Decode(hash, updateTime) && !created)
                return false;
            if (created)
                _datas.Add(researchId, data);
            if (onDataChanged != null)
                onDataChanged(researchId);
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
        /// Removes research rows by research id.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList ids = orgDatas as ArrayList;
            if (ids == null)
                return;
            for (int i = 0; i < ids.Count; i++)
            {
                long researchId;
                ResearchData data;
                // Entries are read through ToString, so numeric and string ids both work; null,
                // non-numeric, unknown and stale ones are skipped.
                if (ids[i] == null || !long.TryParse(ids[i].ToString(), out researchId) || !_datas.TryGetValue(researchId, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(researchId);
                if (onDataRemove != null)
                    onDataRemove(researchId);
            }
        }
    }
}
