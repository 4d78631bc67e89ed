using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance's researches, by research id (the row of the research's current level). A
    /// research whose level goes up comes back under the next level's id and the old id is
    /// dropped. The events pass the research id.
    /// </summary>
    public class AllianceTechDB
    {
        public const string KEY = AllianceTechData.Params.KEY;

        private Dictionary<int, AllianceTechData> _datas = new Dictionary<int, AllianceTechData>();

        public event System.Action<int> onDataChanged;

        public event System.Action<int> onDataRemoved;

        public AllianceTechData Get(int researchId)
        {
            AllianceTechData data;
            _datas.TryGetValue(researchId, out data);
            return data;
        }

        /// <summary>
        /// The research being researched now, 0 when none.
        /// </summary>
        public int researchingId
        {
            get
            {
                AllianceTechData data = GetResearching();
                return data == null ? 0 : data.researchId;
            }
        }

        public long researchingJobId
        {
            get
            {
                AllianceTechData data = GetResearching();
                return data == null ? 0 : data.jobId;
            }
        }

        /// <summary>
        /// A research whose donations are complete and that waits to be researched, 0 when none.
        /// </summary>
        public int readyResearchId
        {
            get
            {
                foreach (AllianceTechData data in _datas.Values)
                {
                    AllianceTechInfo info = data.info;
                    if (data.jobId == 0 && info != null && !ConfigManager.inst.DB_AllianceTech.IsMaxLevel(data.researchId) && data.donation >= info.TotalExp)
                        return data.researchId;
                }
                return 0;
            }
        }

        public AllianceTechData GetCurAllicenTechByType(string researchType)
        {
            foreach (AllianceTechData data in _datas.Values)
            {
                AllianceTechInfo info = data.info;
                if (info != null && info.ResearchType == researchType)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// For each research of the tier, the row the alliance is at: its own research, or the
        /// research's first level when the alliance has not started it. In config order.
        /// </summary>
        public List<int> GetAllianceTechIdListByTier(int tier)
        {
            List<int> ids = new List<int>();
            List<string> types = ConfigManager.inst.DB_AllianceTech.GetResearchTypesByTier(tier);
            for (int i = 0; i < types.Count; i++)
            {
                AllianceTechData data = GetCurAllicenTechByType(types[i]);
                if (data != null)
                {
                    ids.Add(data.researchId);
                    continue;
                }
                AllianceTechInfo first = ConfigManager.inst.DB_AllianceTech.GetMinTechInfoByType(types[i]);
                if (first != null)
                    ids.Add(first.internalId);
            }
            return ids;
        }

        private AllianceTechData GetResearching()
        {
            foreach (AllianceTechData data in _datas.Values)
            {
                if (data.jobId != 0)
                    return data;
            }
            return null;
        }

        private bool Update(Hashtable row, long updateTime)
        {
            int researchId = 0;
            if (!DatabaseTools.UpdateData(row, AllianceTechData.Params.RESEARCH_ID, ref researchId))
                return false;
            AllianceTechData data = Get(researchId);
            if (data == null)
            {
                data = new AllianceTechData();
                if (!data.Decode(row, updateTime))
                    return false;
                _datas.Add(researchId, data);
                DropOtherLevels(data);
            }
            else if (!data.Decode(row, updateTime))
            {
                return false;
            }
            if (onDataChanged != null)
                onDataChanged(researchId);
            return true;
        }

        /// <summary>
        /// Forgets the rows of the research's other levels.
        /// </summary>
        private void DropOtherLevels(AllianceTechData data)
        {
            AllianceTechInfo info = data.info;
            if (info == null)
                return;
            List<int> old = new List<int>();
            foreach (AllianceTechData other in _datas.Values)
            {
                AllianceTechInfo otherInfo = other.info;
                if (other != data && otherInfo != null && otherInfo.ResearchType == info.ResearchType)
                    old.Add(other.researchId);
            }
            for (int i = 0; i < old.Count; i++)
            {
                _datas.Remove(old[i]);
                if (onDataRemoved != null)
                    onDataRemoved(old[i]);
            }
        }

        /// <summary>
        /// Takes the table's rows, or a reply that carries them under the table's key or is one
        /// research row itself (AllianceTech requests).
        /// </summary>
        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            Hashtable reply = orgDatas as Hashtable;
            if (rows == null && reply != null)
            {
                rows = reply[KEY] as ArrayList;
                if (rows == null && reply.ContainsKey(AllianceTechData.Params.RESEARCH_ID))
                {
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
        /// Rows {"research_id"} of the researches that are gone.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                int researchId = 0;
                DatabaseTools.UpdateData(rows[i] as Hashtable, AllianceTechData.Params.RESEARCH_ID, ref researchId);
                AllianceTechData data = Get(researchId);
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(researchId);
                if (onDataRemoved != null)
                    onDataRemoved(researchId);
            }
        }
    }
}
