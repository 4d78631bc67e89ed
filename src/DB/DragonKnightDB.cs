using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The players' dragon knights (DragonKnightData rows), by owner uid. Removal takes uids.
    /// </summary>
    public class DragonKnightDB
    {
        public const string KEY = "user_dragon_knight";

        private readonly Dictionary<long, DragonKnightData> _datas = new Dictionary<long, DragonKnightData>();

        /// <summary>
        /// Raised for every knight that came, changed or went.
        /// </summary>
        public event System.Action<DragonKnightData> onDataChanged;

        /// <summary>
        /// Raised for a knight already known whose row changed.
        /// </summary>
        public event System.Action<DragonKnightData> onDataUpdate;

        public DragonKnightData Get(long uid)
        {
            DragonKnightData data;
            return _datas.TryGetValue(uid, out data) ? data : null;
        }

        /// <summary>
        /// The knight of a player; uid 0 stands for the player's own.
        /// </summary>
        public DragonKnightData GetDragonKnightData(long uid = 0)
        {
            return Get(uid == 0 ? PlayerData.inst.uid : uid);
        }

        /// <summary>
        /// Spends dungeon stamina of a knight ahead of the server's answer; false, spending
        /// nothing, when the knight has less than spirit.
        /// </summary>
        public bool CostSpirit(long uid, int spirit)
        {
            DragonKnightData data = Get(uid);
            if (data == null || data.Spirit < spirit)
                return false;
            data.Spirit -= spirit;
            Publish_OnDataChanged(data);
            return true;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid) || uid == 0)
                return false;
            DragonKnightData data;
            bool known = _datas.TryGetValue(uid, out data);
            if (!known)
            {
                data = new DragonKnightData();
                _datas.Add(uid, data);
            }
            if (!data.Decode(hash, updateTime))
                return false;
            if (known && onDataUpdate != null)
                onDataUpdate(data);
            Publish_OnDataChanged(data);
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
                DragonKnightData data;
                if (uids[i] == null || !long.TryParse(uids[i].ToString(), out uid) || !_datas.TryGetValue(uid, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(uid);
                Publish_OnDataChanged(data);
            }
        }

        private void Publish_OnDataChanged(DragonKnightData data)
        {
            if (onDataChanged != null)
                onDataChanged(data);
        }
    }
}
