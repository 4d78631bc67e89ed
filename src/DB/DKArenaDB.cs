using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The players' records in the dragon knight arena (UserDKArenaData rows), by uid: the
    /// player's own and those of the opponents met.
    /// </summary>
    public class DKArenaDB
    {
        public const string KEY = "user_dk_arena";

        private readonly Dictionary<long, UserDKArenaData> _datas = new Dictionary<long, UserDKArenaData>();

        /// <summary>
        /// Raised with the uid whose record changed.
        /// </summary>
        public event System.Action<long> onDataChanged;

        /// <summary>
        /// The player's record; an empty one before the server sent it.
        /// </summary>
        public UserDKArenaData GetCurrentData()
        {
            UserDKArenaData data = GetDataById(PlayerData.inst.uid);
            if (data == null)
            {
                data = new UserDKArenaData { uid = PlayerData.inst.uid };
                _datas[data.uid] = data;
            }
            return data;
        }

        public UserDKArenaData GetDataById(long uid)
        {
            UserDKArenaData data;
            return _datas.TryGetValue(uid, out data) ? data : null;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid) || uid == 0)
                return false;
            UserDKArenaData data;
            if (!_datas.TryGetValue(uid, out data))
            {
                data = new UserDKArenaData();
                _datas.Add(uid, data);
            }
            if (!data.Decode(hash, updateTime))
                return false;
            if (onDataChanged != null)
                onDataChanged(uid);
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
    }
}
