using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The dragon knights' dungeon runs (DragonKnightDungeonData rows), by owner uid. Removal
    /// takes uids (a run that ended).
    /// </summary>
    public class DragonKnightDungeonDB
    {
        public const string KEY = "user_dragon_knight_dungeon";

        private readonly Dictionary<long, DragonKnightDungeonData> _datas = new Dictionary<long, DragonKnightDungeonData>();

        /// <summary>
        /// Raised for every run that came or changed.
        /// </summary>
        public event System.Action<DragonKnightDungeonData> onDataChanged;

        /// <summary>
        /// Raised for a run already known whose row changed.
        /// </summary>
        public event System.Action<DragonKnightDungeonData> onDataUpdate;

        /// <summary>
        /// Raised for a run that ended.
        /// </summary>
        public event System.Action<DragonKnightDungeonData> onDataRemove;

        public DragonKnightDungeonData Get(long uid)
        {
            DragonKnightDungeonData data;
            return _datas.TryGetValue(uid, out data) ? data : null;
        }

        /// <summary>
        /// The run of a player; uid 0 stands for the player's own.
        /// </summary>
        public DragonKnightDungeonData GetDragonKnightDungeonData(long uid = 0)
        {
            return Get(uid == 0 ? PlayerData.inst.uid : uid);
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid) || uid == 0)
                return false;
            DragonKnightDungeonData data;
            bool known = _datas.TryGetValue(uid, out data);
            if (!known)
            {
                data = new DragonKnightDungeonData();
                _datas.Add(uid, data);
            }
            if (!data.Decode(hash, updateTime))
                return false;
            if (known && onDataUpdate != null)
                onDataUpdate(data);
            if (onDataChanged != null)
                onDataChanged(data);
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
            ArrayList uids = orgDatas as ArrayList;
            if (uids == null)
                return;
            for (int i = 0; i < uids.Count; i++)
            {
                long uid;
                DragonKnightDungeonData data;
                if (uids[i] == null || !long.TryParse(uids[i].ToString(), out uid) || !_datas.TryGetValue(uid, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(uid);
                if (onDataRemove != null)
                    onDataRemove(data);
            }
        }
    }
}
