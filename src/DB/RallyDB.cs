using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The rallies the player can see, by rally id. rallys holds the ids of the rallies led from
    /// the player's side, defenses those aimed at it (RallyData.IsDefense).
    /// </summary>
    public class RallyDB
    {
        public const string KEY = RallyData.Params.KEY;

        private Dictionary<long, RallyData> _datas = new Dictionary<long, RallyData>();

        public List<long> rallys = new List<long>();

        public List<long> defenses = new List<long>();

        public event System.Action<long> onRallyDataChanged;

        public event System.Action<long> onRallyDataCreated;

        public event System.Action<long> onRallyDataRemove;

        /// <summary>
        /// Raised after a rally is gone from the table.
        /// </summary>
        public event System.Action onRallyDataRemoved;

        /// <summary>
        /// Raised when a rally aimed at the player's side (one of defenses) is removed.
        /// </summary>
        public event System.Action<long> onRallyTargetDataRemove;

        public RallyData Get(long rallyId)
        {
            RallyData data;
            _datas.TryGetValue(rallyId, out data);
            return data;
        }

        /// <summary>
        /// The rallies led by the alliance or aimed at it.
        /// </summary>
        public List<RallyData> GetRallyesByAllianceId(long allianceId)
        {
            List<RallyData> list = new List<RallyData>();
            if (allianceId == 0)
                return list;
            foreach (RallyData data in _datas.Values)
            {
                if (data.ownerAllianceId == allianceId || data.targetAllianceId == allianceId)
                    list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// Decodes one rally row into the stored rally, or adds it when its id is new. A rally
        /// that reaches the done state is removed once its listeners have seen the update.
        /// </summary>
        public bool Update(object orgData, long updateTime)
        {
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            long rallyId = 0;
            if (!DatabaseTools.UpdateData(data, RallyData.Params.RALLY_ID, ref rallyId) || rallyId == 0)
                return false;
            RallyData rally = Get(rallyId);
            if (rally == null)
            {
                rally = new RallyData();
                if (!rally.Decode(data, updateTime) || rally.state == RallyData.RallyState.done)
                    return false;
                _datas.Add(rallyId, rally);
                Sort(rally);
                if (onRallyDataCreated != null)
                    onRallyDataCreated(rallyId);
                if (onRallyDataChanged != null)
                    onRallyDataChanged(rallyId);
                return true;
            }
            if (!rally.Decode(data, updateTime))
                return false;
            Sort(rally);
            if (onRallyDataChanged != null)
                onRallyDataChanged(rallyId);
            if (rally.state == RallyData.RallyState.done)
                Remove(rallyId, updateTime);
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
        /// Removes rallies by id; a removal older than the rally's data is ignored.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList ids = orgDatas as ArrayList;
            if (ids == null)
                return;
            for (int i = 0; i < ids.Count; i++)
            {
                long rallyId;
                Hashtable row = ids[i] as Hashtable;
                object id = row != null ? row[RallyData.Params.RALLY_ID] : ids[i];
                if (id != null && long.TryParse(id.ToString(), out rallyId))
                    Remove(rallyId, updateTime);
            }
        }

        private bool Remove(long rallyId, long updateTime)
        {
            RallyData rally = Get(rallyId);
            if (rally == null || !rally.CheckUpdateTime(updateTime))
                return false;
            bool defense = defenses.Contains(rallyId);
            _datas.Remove(rallyId);
            rallys.Remove(rallyId);
            defenses.Remove(rallyId);
            if (onRallyDataRemove != null)
                onRallyDataRemove(rallyId);
            if (defense && onRallyTargetDataRemove != null)
                onRallyTargetDataRemove(rallyId);
            if (onRallyDataRemoved != null)
                onRallyDataRemoved();
            return true;
        }

        /// <summary>
        /// Files the rally under rallys or defenses.
        /// </summary>
        private void Sort(RallyData rally)
        {
            rallys.Remove(rally.rallyId);
            defenses.Remove(rally.rallyId);
            if (rally.IsDefense())
                defenses.Add(rally.rallyId);
            else
                rallys.Add(rally.rallyId);
        }
    }
}
