/*
 * Stores the player's consumable item stacks, keyed by item internal id. Update decides between
 * creating a stack and updating one. RemoveDatas accepts either bare ids or rows and sends each
 * one through Remove. Every change goes through Publish, so listeners get the specific event first
 * and onDataChanged after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's consumable items (DBManager.DB_Item), by item internal id. Every create,
    /// update and remove also raises onDataChanged after its own event; onDataRemove comes while
    /// the stack can still be read, onDataRemoved after it is gone.
    /// </summary>
    public class Item
    {
        public const string KEY = ConsumableItemData.Params.KEY;

        public Action<int> onDataChanged;
        public Action<int> onDataCreated;
        public Action<int> onDataUpdated;
        public Action<int> onDataRemove;
        public Action<int> onDataRemoved;

        /// <summary>
        /// The keys are long, but every event and removal path uses int ids.
        /// </summary>
        private Dictionary<long, ConsumableItemData> _datas = new Dictionary<long, ConsumableItemData>();

        public Dictionary<long, ConsumableItemData> Datas
        {
            get { return _datas; }
        }

        public ConsumableItemData Get(long internalId)
        {
            ConsumableItemData data;
            _datas.TryGetValue(internalId, out data);
            return data;
        }

        /// <summary>
        /// How many of the item the player holds; 0 for none.
        /// </summary>
        public int GetQuantity(long internalId)
        {
            ConsumableItemData data = Get(internalId);
            return data == null ? 0 : data.quantity;
        }

        private void Publish(Action<int> handler, int internalId, bool alsoChanged)
        {
            // The specific handler always runs before onDataChanged.
            if (handler != null)
                handler(internalId);
            if (alsoChanged && onDataChanged != null)
                onDataChanged(internalId);
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            int internalId = ConsumableItemData.GetInternalId(hash);
            // Rows with no usable internal id, or an id of 0 or below, are rejected.
            if (internalId <= 0)
                return false;
            ConsumableItemData data = Get(internalId);
            if (data == null)
            {
                data = new ConsumableItemData();
                // A new stack is only stored once it decodes successfully, so a failed row leaves
                // no entry behind.
                if (!data.Decode(hash, updateTime))
                    return false;
                _datas.Add(internalId, data);
                Publish(onDataCreated, internalId, true);
                return true;
            }
            if (!data.Decode(hash, updateTime))
                return false;
            Publish(onDataUpdated, internalId, true);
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
        /// Removes stacks by item internal id (the ids, or rows holding "item_id").
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable hash = rows[i] as Hashtable;
                int internalId = 0;
                if (hash != null)
                    internalId = ConsumableItemData.GetInternalId(hash);
                else if (rows[i] == null || !int.TryParse(rows[i].ToString(), out internalId))
                    continue;
                // Unknown ids make Remove return false, and nothing is removed for them.
                Remove(internalId, updateTime);
            }
        }

        public bool Remove(int internalId, long updateTime)
        {
            ConsumableItemData data = Get(internalId);
            // A stack is removed only when its CheckUpdateTime accepts this time.
            if (data == null || !data.CheckUpdateTime(updateTime))
                return false;
            // onDataRemove and onDataChanged both run while Get still returns the stack.
            Publish(onDataRemove, internalId, true);
            _datas.Remove(internalId);
            // onDataChanged is not raised a second time here, so each removal raises it once.
            Publish(onDataRemoved, internalId, false);
            return true;
        }
    }
}
