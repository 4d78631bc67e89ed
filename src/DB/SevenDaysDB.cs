using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The days of the player's seven-day event (rows of SevenDaysData.Params.KEY), by day number
    /// from 1.
    /// </summary>
    public class SevenDaysDB
    {
        public const string KEY = SevenDaysData.Params.KEY;

        /// <summary>
        /// Raised with the day that changed.
        /// </summary>
        public Action<long> onDataChanged;

        private readonly Dictionary<int, SevenDaysData> _datas = new Dictionary<int, SevenDaysData>();

        public int TotalDays
        {
            get { return _datas.Count; }
        }

        public SevenDaysData GetSevenDaysData(int day)
        {
            SevenDaysData data;
            _datas.TryGetValue(day, out data);
            return data;
        }

        /// <summary>
        /// The day running now; before the first day 1, after the last the last day.
        /// </summary>
        public int GetCurrentDay()
        {
            int current = 1;
            foreach (SevenDaysData data in _datas.Values)
            {
                if (data.IsStart && data.Day > current)
                    current = data.Day;
            }
            return current;
        }

        /// <summary>
        /// True when the day's reward is earned, not taken and the day still runs.
        /// </summary>
        public bool IsFinih(int day)
        {
            SevenDaysData data = GetSevenDaysData(day);
            return data != null && data.IsFinish && !data.IsExpired;
        }

        /// <summary>
        /// How many of the item can still be bought on that day, out of maxCount.
        /// </summary>
        public int GetSaleItemDataRemain(int day, int itemId, int maxCount)
        {
            SevenDaysData data = GetSevenDaysData(day);
            int remain = maxCount - (data != null ? data.GetBoughtCount(itemId) : 0);
            return remain > 0 ? remain : 0;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long uid = 0;
            if (DatabaseTools.UpdateData(hash, SevenDaysData.Params.UID, ref uid) && uid != PlayerData.inst.uid)
                return false;
            int day = SevenDaysData.GetDay(hash);
            if (day <= 0)
                return false;
            SevenDaysData data;
            if (!_datas.TryGetValue(day, out data))
            {
                data = new SevenDaysData();
                _datas.Add(day, data);
            }
            if (!data.Decode(hash, updateTime))
                return false;
            if (onDataChanged != null)
                onDataChanged(day);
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
                int day = SevenDaysData.GetDay(rows[i] as Hashtable);
                SevenDaysData data;
                if (!_datas.TryGetValue(day, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(day);
                if (onDataChanged != null)
                    onDataChanged(day);
            }
        }
    }
}
