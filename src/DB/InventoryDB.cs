using System;
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The equipment of one bag (the lord's or the dragon knight's; DBManager.GetInventory), by
    /// owner and item id: the player's own pieces, and those of another player whose equipment was
    /// looked at (a profile or an arena opponent) until ClearThirdPartyInventory. The "My" lookups
    /// are of the player's pieces. The events give the owner's uid and the item id; every create,
    /// update and remove also raises onDataChanged.
    /// </summary>
    public class InventoryDB
    {
        public Action<long, long> onDataChanged;
        public Action<long, long> onDataCreated;
        public Action<long, long> onDataUpdated;
        public Action<long, long> onDataRemoved;

        private readonly BagType _bagType;
        private Dictionary<long, Dictionary<long, InventoryItemData>> _datas = new Dictionary<long, Dictionary<long, InventoryItemData>>();

        public InventoryDB(BagType bagType)
        {
            _bagType = bagType;
        }

        public InventoryItemData GetByItemID(long uid, long itemId)
        {
            Dictionary<long, InventoryItemData> items;
            InventoryItemData data = null;
            if (_datas.TryGetValue(uid, out items))
                items.TryGetValue(itemId, out data);
            return data;
        }

        public InventoryItemData GetMyItemByItemID(long itemId)
        {
            return GetByItemID(PlayerData.inst.uid, itemId);
        }

        /// <summary>
        /// The player's first piece of that equipment (equipment table internal id), or null.
        /// </summary>
        public InventoryItemData GetMyItemByInternalID(int internalId)
        {
            List<InventoryItemData> items = GetMyItemList();
            return items.Find(item => item.internalId == internalId);
        }

        public bool HasMyEquipment(int internalId)
        {
            return GetMyItemByInternalID(internalId) != null;
        }

        public List<InventoryItemData> GetMyItemList()
        {
            return GetItemList(PlayerData.inst.uid);
        }

        /// <summary>
        /// The player's pieces of one equipment type (the slot they are worn in).
        /// </summary>
        public List<InventoryItemData> GetMyItemListByType(int type)
        {
            List<InventoryItemData> items = GetMyItemList();
            items.RemoveAll(item => item.equipment == null || item.equipment.type != type);
            return items;
        }

        public bool HasMyEquipmentByType(int type)
        {
            return GetMyItemListByType(type).Count > 0;
        }

        /// <summary>
        /// The piece a player wears in the slot of that equipment type, or null.
        /// </summary>
        public InventoryItemData GetEquippedItemByType(long uid, int type)
        {
            return GetEquippedItemsByID(uid).Find(item => item.equipment != null && item.equipment.type == type);
        }

        /// <summary>
        /// The pieces a player wears.
        /// </summary>
        public List<InventoryItemData> GetEquippedItemsByID(long uid)
        {
            List<InventoryItemData> items = GetItemList(uid);
            items.RemoveAll(item => !item.isEquipped);
            return items;
        }

        /// <summary>
        /// Forgets the pieces of other players.
        /// </summary>
        public void ClearThirdPartyInventory()
        {
            List<long> others = new List<long>();
            foreach (long uid in _datas.Keys)
            {
                if (uid != PlayerData.inst.uid)
                    others.Add(uid);
            }
            for (int i = 0; i < others.Count; i++)
                _datas.Remove(others[i]);
        }

        private List<InventoryItemData> GetItemList(long uid)
        {
            Dictionary<long, InventoryItemData> items;
            if (!_datas.TryGetValue(uid, out items))
                return new List<InventoryItemData>();
            return new List<InventoryItemData>(items.Values);
        }

        private void Publish(Action<long, long> handler, long uid, long itemId)
        {
            if (handler != null)
                handler(uid, itemId);
            if (onDataChanged != null)
                onDataChanged(uid, itemId);
        }

        /// <summary>
        /// Takes a row of this bag (DBManager hands each bag the rows of its inventory type).
        /// </summary>
        public bool Update(Hashtable data, long updateTime)
        {
            InventoryItemData.Identifier key = InventoryItemData.GetIdentifier(data);
            if (key.itemId == 0)
                return false;
            InventoryItemData item = GetByItemID(key.uid, key.itemId);
            if (item == null)
            {
                item = new InventoryItemData();
                if (!item.Decode(data, updateTime))
                    return false;
                Dictionary<long, InventoryItemData> items;
                if (!_datas.TryGetValue(key.uid, out items))
                {
                    items = new Dictionary<long, InventoryItemData>();
                    _datas.Add(key.uid, items);
                }
                items.Add(key.itemId, item);
                Publish(onDataCreated, key.uid, key.itemId);
                return true;
            }
            if (!item.Decode(data, updateTime))
                return false;
            Publish(onDataUpdated, key.uid, key.itemId);
            return true;
        }

        public bool Remove(long uid, long itemId, long updateTime)
        {
            InventoryItemData item = GetByItemID(uid, itemId);
            if (item == null || !item.CheckUpdateTime(updateTime))
                return false;
            _datas[uid].Remove(itemId);
            Publish(onDataRemoved, uid, itemId);
            return true;
        }
    }
}
