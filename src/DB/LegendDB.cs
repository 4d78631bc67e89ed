using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The legends the player has recruited (LegendData rows of the player, key "user_legend"), by
    /// legend id, and the legend slots the player has opened (rows {"uid", "slot_num"}, key
    /// "user_legend_slot"). Removal takes legend ids (a dismissed legend).
    /// </summary>
    public class LegendDB
    {
        public const string KEY = "user_legend";
        public const string SLOT_KEY = "user_legend_slot";

        private readonly Dictionary<long, LegendData> _datas = new Dictionary<long, LegendData>();
        private int _slotNum;

        /// <summary>
        /// Raised with the legend id that came, changed or went.
        /// </summary>
        public event System.Action<long> onDataChanged;

        public Dictionary<long, LegendData> Datas
        {
            get { return _datas; }
        }

        public LegendData GetLegend(long legendId)
        {
            LegendData data;
            return _datas.TryGetValue(legendId, out data) ? data : null;
        }

        public LegendData GetLegendDataByLegendID(int legendConfigId)
        {
            return GetLegend(legendConfigId);
        }

        /// <summary>
        /// Every recruited legend.
        /// </summary>
        public List<LegendData> GetTotalUnderRecruitLegends()
        {
            return new List<LegendData>(_datas.Values);
        }

        /// <summary>
        /// The recruited legends with a status (LEGEND_STATUS).
        /// </summary>
        public List<LegendData> GetCurrentLegend(int status)
        {
            List<LegendData> result = new List<LegendData>();
            foreach (LegendData data in _datas.Values)
            {
                if (data.Status == status)
                    result.Add(data);
            }
            return result;
        }

        public bool CheckLegendIsUnderRecruit(long legendId)
        {
            return _datas.ContainsKey(legendId);
        }

        public bool CheckLegendIsMarching(long legendId)
        {
            LegendData data = GetLegend(legendId);
            return data != null && data.Status == (int)LEGEND_STATUS.March;
        }

        /// <summary>
        /// Whether the legend is home and free, so it can be dismissed or sent.
        /// </summary>
        public bool CheckLegendIsAviable(long legendId)
        {
            LegendData data = GetLegend(legendId);
            return data != null && data.Status == (int)LEGEND_STATUS.Idle;
        }

        /// <summary>
        /// The legend slots opened.
        /// </summary>
        public int GetSlotNum()
        {
            return _slotNum;
        }

        /// <summary>
        /// Whether every opened slot holds a legend.
        /// </summary>
        public bool IsMaxLegendCount()
        {
            return _datas.Count >= _slotNum;
        }

        /// <summary>
        /// Whether every slot the config offers is opened.
        /// </summary>
        public bool IsMaxSlot()
        {
            return _slotNum >= ConfigManager.inst.DB_LegendSlots.GetTotalNum();
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            int legendId = 0;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid)
                || uid != PlayerData.inst.uid || !DatabaseTools.UpdateData(hash, "legend_id", ref legendId))
                return false;
            LegendData data;
            if (!_datas.TryGetValue(legendId, out data))
            {
                data = new LegendData();
                _datas.Add(legendId, data);
            }
            if (!data.Decode(hash, updateTime))
                return false;
            Publish_OnDataChanged(legendId);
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
            ArrayList ids = orgDatas as ArrayList;
            if (ids == null)
                return;
            for (int i = 0; i < ids.Count; i++)
            {
                long legendId;
                LegendData data;
                if (ids[i] == null || !long.TryParse(ids[i].ToString(), out legendId) || !_datas.TryGetValue(legendId, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(legendId);
                Publish_OnDataChanged(legendId);
            }
        }

        /// <summary>
        /// The player's slot count from rows {"uid", "slot_num"}.
        /// </summary>
        public void UpdateSlotDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row;
                long uid = 0;
                if (DatabaseTools.CheckAndParseOrgData(rows[i], out row) && DatabaseTools.UpdateData(row, "uid", ref uid) && uid == PlayerData.inst.uid)
                    DatabaseTools.UpdateData(row, "slot_num", ref _slotNum);
            }
        }

        private void Publish_OnDataChanged(long legendId)
        {
            if (onDataChanged != null)
                onDataChanged(legendId);
        }
    }
}
