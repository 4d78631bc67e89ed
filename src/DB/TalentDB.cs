using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The lord's talent levels the player has learned (rows {"uid", "talent_id"} of the player),
    /// by talent internal id (PlayerTalentInfo). Each learned level is a row of its own. Removal
    /// takes talent ids (a reset of the talents).
    /// </summary>
    public class TalentDB
    {
        public const string KEY = "user_talent";

        /// <summary>
        /// Talent id to the time of the update that wrote it.
        /// </summary>
        private readonly Dictionary<int, long> _owned = new Dictionary<int, long>();

        /// <summary>
        /// Raised after rows of the player's talents came or went.
        /// </summary>
        public event System.Action onDataChanged;

        public bool IsTalentOwned(int talentId)
        {
            return _owned.ContainsKey(talentId);
        }

        private void Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            int talentId = 0;
            long time;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid)
                || uid != PlayerData.inst.uid || !DatabaseTools.UpdateData(hash, "talent_id", ref talentId)
                || (_owned.TryGetValue(talentId, out time) && updateTime < time))
                return;
            _owned[talentId] = updateTime;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
            if (onDataChanged != null)
                onDataChanged();
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList ids = orgDatas as ArrayList;
            if (ids == null)
                return;
            for (int i = 0; i < ids.Count; i++)
            {
                int talentId;
                long time;
                if (ids[i] != null && int.TryParse(ids[i].ToString(), out talentId)
                    && _owned.TryGetValue(talentId, out time) && updateTime >= time)
                    _owned.Remove(talentId);
            }
            if (onDataChanged != null)
                onDataChanged();
        }
    }
}
