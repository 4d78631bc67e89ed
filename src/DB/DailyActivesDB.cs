/*
 * Holds the player's progress in each daily activity and a separate record of today's points and
 * opened chests. UpdateDatas and RemoveDatas change the activity rows and raise onDataSetChanged
 * once per batch. UpdatePointDatas changes the points record and raises onPointChanged.
 * HadReadyOpenChest compares the points against the configured chest list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's daily activities: today's progress in each activity (rows of
    /// DailyActivyData.Params.KEY, by activity id) and, under POINT_KEY, the points earned today and
    /// the point chests opened ({"uid", "point", "open_chests": [chest id, ...]}).
    /// </summary>
    public class DailyActivesDB
    {
        public const string KEY = DailyActivyData.Params.KEY;
        public const string POINT_KEY = "user_daily_point";
        public const string POINT = "point";
        public const string OPEN_CHESTS = "open_chests";

        /// <summary>
        /// Raised once after a batch of activity rows changed.
        /// </summary>
        public Action onDataSetChanged;
        /// <summary>
        /// Raised when the points or the opened chests changed.
        /// </summary>
        public Action onPointChanged;

        private readonly Dictionary<int, DailyActivyData> _datas = new Dictionary<int, DailyActivyData>();
        private readonly List<int> _openChests = new List<int>();
        /// <summary>
        /// Only changes when UpdatePointDatas accepts a row. It starts at 0.
        /// </summary>
        private int _currentPoint;
        /// <summary>
        /// Holds the time of the newest points row accepted so far. Rows stamped earlier are
        /// ignored, and rows with the same time are still applied.
        /// </summary>
        private long _pointUpdateTime;

        public int CurrentPoint
        {
            get { return _currentPoint; }
        }

        public DailyActivyData Get(int activityId)
        {
            DailyActivyData data;
            _datas.TryGetValue(activityId, out data);
            return data;
        }

        public bool IsHadOpen(int chestId)
        {
            return _openChests.Contains(chestId);
        }

        /// <summary>
        /// True when a chest's points are reached and it is not opened yet.
        /// </summary>
        public bool HadReadyOpenChest()
        {
            // The chest thresholds come from configuration. For example, with 60 points, one chest
            // at 40 that is opened and one at 60 that is not, this returns true when it reaches
            // the 60 chest.
            List<DailyActiveRewardInfo> chests = ConfigManager.inst.DB_DailyActivies.GetTotalRewardList();
            for (int i = 0; i < chests.Count; i++)
            {
                if (chests[i].RequrieScore <= _currentPoint && !IsHadOpen(chests[i].internalId))
                    return true;
            }
            return false;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            // A uid that is missing, or equal to 0, leaves UpdateData false, so the ownership
            // check only rejects rows that carry some other player's non-zero uid.
            long uid = 0;
            if (DatabaseTools.UpdateData(hash, DailyActivyData.Params.UID, ref uid) && uid != PlayerData.inst.uid)
                return false;
            int id = DailyActivyData.GetActivityId(hash);
            // Rows with no activity id, or an id of 0, are rejected.
            if (id == 0)
                return false;
            DailyActivyData data;
            if (!_datas.TryGetValue(id, out data))
            {
                data = new DailyActivyData();
                // The entry is stored before Decode runs, so it stays even when Decode returns
                // false.
                _datas.Add(id, data);
            }
            return data.Decode(hash, updateTime);
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            bool changed = false;
            for (int i = 0; i < rows.Count; i++)
                changed |= Update(rows[i], updateTime);
            if (changed && onDataSetChanged != null)
                onDataSetChanged();
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            bool changed = false;
            for (int i = 0; i < rows.Count; i++)
            {
                int id = DailyActivyData.GetActivityId(rows[i] as Hashtable);
                DailyActivyData data;
                // A row is removed only when it is known and its own CheckUpdateTime accepts this
                // batch's time.
                if (id != 0 && _datas.TryGetValue(id, out data) && data.CheckUpdateTime(updateTime))
                {
                    _datas.Remove(id);
                    changed = true;
                }
            }
            if (changed && onDataSetChanged != null)
                onDataSetChanged();
        }

        /// <summary>
        /// The points row, alone or as the only row of a list.
        /// </summary>
        public void UpdatePointDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            // A list uses only its first row. An empty list falls back to casting orgDatas itself,
            // which fails, so nothing is read.
            Hashtable hash = rows != null && rows.Count > 0 ? rows[0] as Hashtable : orgDatas as Hashtable;
            if (hash == null || updateTime < _pointUpdateTime)
                return;
            long uid = 0;
            if (DatabaseTools.UpdateData(hash, DailyActivyData.Params.UID, ref uid) && uid != PlayerData.inst.uid)
                return;
            // The timestamp is advanced before any field is read, even if the row turns out to
            // change nothing.
            _pointUpdateTime = updateTime;
            bool changed = DatabaseTools.UpdateData(hash, POINT, ref _currentPoint);
            if (hash.ContainsKey(OPEN_CHESTS))
            {
                List<int> opened = new List<int>();
                // If the value does not convert, opened stays the new empty list. A JSON null
                // turns it into null, which the next check replaces with an empty list. Either way
                // the stored chests are cleared.
                DatabaseTools.UpdateData(hash, OPEN_CHESTS, ref opened);
                if (opened == null)
                    opened = new List<int>();
                // The same count plus every incoming id already being stored counts as unchanged.
                // For example, [2,1] against a stored [1,2] raises no event.
                if (opened.Count != _openChests.Count || !opened.TrueForAll(_openChests.Contains))
                {
                    _openChests.Clear();
                    _openChests.AddRange(opened);
                    changed = true;
                }
            }
            if (changed && onPointChanged != null)
                onPointChanged();
        }
    }
}
