using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The gems known to the client (DBManager.DB_Gems), by gem id: the player's own, and those of
    /// another player whose equipment was looked at (a profile or an arena opponent) until
    /// ClearThirdPartyInventory. The lists are of the player's own gems. The events give the
    /// owner's uid and the gem id.
    /// </summary>
    public class GemDB
    {
        public const string KEY = GemData.Params.KEY;

        public Action<long, long> onDataChanged;
        public Action<long, long> onDataRemoved;

        private Dictionary<long, GemData> _datas = new Dictionary<long, GemData>();

        public GemData GetGemData(long id)
        {
            GemData data;
            _datas.TryGetValue(id, out data);
            return data;
        }

        /// <summary>
        /// The player's gems of that slot type, inlaid or not.
        /// </summary>
        public List<GemData> GetGemDatasBySlotType(GemConstant.SlotType slotType)
        {
            List<GemData> list = new List<GemData>();
            foreach (GemData data in _datas.Values)
            {
                if (data.uid == PlayerData.inst.uid && data.SlotType == slotType)
                    list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// The player's gems of that slot type lying in the bag (exp gems too), less the gem
        /// excludeId (the gem being refined).
        /// </summary>
        public List<GemData> GetNotInlaidGemList(GemConstant.SlotType slotType, long excludeId = 0)
        {
            List<GemData> list = GetGemDatasBySlotType(slotType);
            list.RemoveAll(data => data.Inlaid || data.ID == excludeId);
            return list;
        }

        /// <summary>
        /// The player's exp gems of that slot type lying in the bag.
        /// </summary>
        public List<GemData> GetExpGemList(GemConstant.SlotType slotType)
        {
            List<GemData> list = GetNotInlaidGemList(slotType);
            list.RemoveAll(data => data.GemType != GemConstant.GemType.EXP);
            return list;
        }

        /// <summary>
        /// Up to count of the player's bag gems of that gem config, to be fed to another gem:
        /// those with the least experience of their own first.
        /// </summary>
        public List<GemData> GetExpGemList(int configId, int count)
        {
            List<GemData> list = new List<GemData>();
            foreach (GemData data in _datas.Values)
            {
                if (data.uid == PlayerData.inst.uid && data.ConfigId == configId && !data.Inlaid)
                    list.Add(data);
            }
            list.Sort((x, y) => x.Exp != y.Exp ? x.Exp.CompareTo(y.Exp) : x.ID.CompareTo(y.ID));
            if (count < 0)
                count = 0;
            if (list.Count > count)
                list.RemoveRange(count, list.Count - count);
            return list;
        }

        /// <summary>
        /// The gems inlaid in one piece of equipment of a player, by slot.
        /// </summary>
        public List<GemData> GetInlaidGems(long uid, int inventoryType, long inventoryId)
        {
            List<GemData> list = new List<GemData>();
            foreach (GemData data in _datas.Values)
            {
                if (data.uid == uid && data.inventoryType == inventoryType && data.inventoryId == inventoryId && data.Inlaid)
                    list.Add(data);
            }
            list.Sort((x, y) => x.slotId.CompareTo(y.slotId));
            return list;
        }

        /// <summary>
        /// Forgets the gems of other players.
        /// </summary>
        public void ClearThirdPartyInventory()
        {
            List<long> ids = new List<long>();
            foreach (GemData data in _datas.Values)
            {
                if (data.uid != PlayerData.inst.uid)
                    ids.Add(data.ID);
            }
            for (int i = 0; i < ids.Count; i++)
                _datas.Remove(ids[i]);
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long id = GemData.GetId(hash);
            if (id <= 0)
                return false;
            GemData data = GetGemData(id);
            bool created = data == null;
            if (created)
                data = new GemData();
            if (!data.Decode(hash, updateTime))
                return false;
            if (created)
                _datas.Add(id, data);
            if (onDataChanged != null)
                onDataChanged(data.uid, id);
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
        /// Removes gems by gem id (the ids, or rows holding "id").
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable hash = rows[i] as Hashtable;
                long id = 0;
                if (hash != null)
                    id = GemData.GetId(hash);
                else if (rows[i] == null || !long.TryParse(rows[i].ToString(), out id))
                    continue;
                GemData data = GetGemData(id);
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(id);
                if (onDataRemoved != null)
                    onDataRemoved(data.uid, id);
            }
        }
    }
}
