/*
 * Keeps the local player's learned dragon knight talents, keyed by talent id. Update accepts only
 * rows whose uid equals the player's and raises onDataChanged for each talent that changed.
 * RemoveDatas takes talent ids and raises onDataRemoved once for the batch.
 * GetTalentTreeTalentCount joins the owned ids with two configuration tables to count the talents
 * in one tree.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The talent levels the player's dragon knight has learned (DragonKnightTalentData rows of
    /// the player), by talent internal id. Removal takes talent ids (a reset of the talents).
    /// </summary>
    public class DragonKnightTalentDB
    {
        public const string KEY = "user_dragon_knight_talent";

        private readonly Dictionary<int, DragonKnightTalentData> _datas = new Dictionary<int, DragonKnightTalentData>();

        /// <summary>
        /// Raised with the talent id learned.
        /// </summary>
        public event System.Action<int> onDataChanged;

        /// <summary>
        /// Raised once after talents were removed.
        /// </summary>
        public event System.Action onDataRemoved;

        public Dictionary<int, DragonKnightTalentData> Datas
        {
            get { return _datas; }
        }

        public DragonKnightTalentData Get(int talentId)
        {
            DragonKnightTalentData data;
            return _datas.TryGetValue(talentId, out data) ? data : null;
        }

        /// <summary>
        /// An entry exists as soon as a row is accepted, even if its Decode returned false.
        /// </summary>
        public bool IsTalentOwned(int talentId)
        {
            return _datas.ContainsKey(talentId);
        }

        /// <summary>
        /// The talent levels learned in a tree (1 to 3, the tree of DragonKnightTalentTreeInfo),
        /// one a point spent in it.
        /// </summary>
        public int GetTalentTreeTalentCount(int treeIndex)
        {
            int count = 0;
            foreach (int talentId in _datas.Keys)
            {
                // Talents that have no configuration entry, or whose tree node is missing, are not
                // counted.
                DragonKnightTalentInfo info = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(talentId);
                if (info == null)
                    continue;
                DragonKnightTalentTreeInfo node = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(info.talentTreeInternalId);
                // For example, if talents 101 and 102 belong to tree 1 and talent 201 to tree 2,
                // passing 1 returns 2.
                if (node != null && node.tree == treeIndex)
                    count++;
            }
            return count;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            long uid = 0;
            int talentId = 0;
            // A uid of 0 or a talent_id of 0 leaves UpdateData false, so those rows are rejected.
            // So is any row whose uid belongs to another player.
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, "uid", ref uid)
                || uid != PlayerData.inst.uid || !DatabaseTools.UpdateData(hash, "talent_id", ref talentId))
                return false;
            DragonKnightTalentData data;
            if (!_datas.TryGetValue(talentId, out data))
            {
                data = new DragonKnightTalentData();
                // The entry is stored before Decode runs.
                _datas.Add(talentId, data);
            }
            if (!data.Decode(hash, updateTime))
                return false;
            if (onDataChanged != null)
                onDataChanged(talentId);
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
            bool removed = false;
            for (int i = 0; i < ids.Count; i++)
            {
                int talentId;
                DragonKnightTalentData data;
                if (ids[i] == null || !int.TryParse(ids[i].ToString(), out talentId) || !_datas.TryGetValue(talentId, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(talentId);
                removed = true;
            }
            // Only one event is raised per batch, and it carries no ids, so a handler has to
            // re-read Datas.
            if (removed && onDataRemoved != null)
                onDataRemoved();
        }
    }
}
