/*
 * Holds the alliance stores' stock, keyed by an AllianceStoreDataKey that is decoded from each
 * row. The events carry only the key, so handlers call Get to read the stock. Update raises
 * onDataCreate for a new entry and onDataChanged for an existing one. Rows no newer than the held
 * stock are not removed, and Clear drops everything without raising any event.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance stores' stock, by alliance and item.
    /// </summary>
    public class AllianceStoreDB
    {
        public const string KEY = AllianceStoreData.Params.KEY;

        /// <summary>
        /// Update and RemoveDatas look entries up with freshly built keys, so whether a row finds
        /// existing stock depends on the key type's equality.
        /// </summary>
        private Dictionary<AllianceStoreDataKey, AllianceStoreData> _datas = new Dictionary<AllianceStoreDataKey, AllianceStoreData>();

        public event System.Action<AllianceStoreDataKey> onDataCreate;

        public event System.Action<AllianceStoreDataKey> onDataChanged;

        public event System.Action<AllianceStoreDataKey> onDataRemove;

        public AllianceStoreData Get(AllianceStoreDataKey key)
        {
            AllianceStoreData data;
            _datas.TryGetValue(key, out data);
            return data;
        }

        /// <summary>
        /// Builds a new list on each call, with the entries whose key names the player's alliance.
        /// </summary>
        public List<AllianceStoreData> GetMyAllianceStoreDataList()
        {
            List<AllianceStoreData> list = new List<AllianceStoreData>();
            foreach (AllianceStoreData data in _datas.Values)
            {
                if (data.dataKey.allianceId == PlayerData.inst.allianceId)
                    list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// Forgets all stock, without events, before the store is loaded again.
        /// </summary>
        public void Clear()
        {
            _datas.Clear();
        }

        private bool Update(Hashtable row, long updateTime)
        {
            AllianceStoreDataKey key = new AllianceStoreDataKey();
            // A row whose key does not decode is dropped before any lookup.
            if (!key.Decode(row))
                return false;
            AllianceStoreData data = Get(key);
            if (data != null)
            {
                if (!data.Decode(row, updateTime))
                    return false;
                if (onDataChanged != null)
                    onDataChanged(key);
                return true;
            }
            data = new AllianceStoreData();
            // A new entry is stored only after it decodes.
            if (!data.Decode(row, updateTime))
                return false;
            _datas.Add(key, data);
            if (onDataCreate != null)
                onDataCreate(key);
            return true;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i] as Hashtable, updateTime);
        }

        /// <summary>
        /// Rows {"alliance_id", "item_id"} of the items sold out.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                AllianceStoreDataKey key = new AllianceStoreDataKey();
                // Unlike Update, this ignores the result of Decode, and whatever key it yields is
                // used for the lookup.
                key.Decode(rows[i] as Hashtable);
                AllianceStoreData data = Get(key);
                // A removal older than the held stock is ignored, and so is one for stock that is
                // not held.
                if (data == null || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(key);
                if (onDataRemove != null)
                    onDataRemove(key);
            }
        }
    }
}
