using System.Collections;

namespace DB
{
    /// <summary>
    /// The tables of the items_shop part: the players (user rows), the consumable items, the
    /// gems, and the equipment of the lord's and the dragon knight's bags. The equipment of both
    /// bags comes under one key; each row's inventory type says its bag.
    /// </summary>
    public partial class DBManager
    {
        public const string USER_KEY = "user";

        public UserDB DB_User { get; private set; }
        public Item DB_Item { get; private set; }
        public GemDB DB_Gems { get; private set; }

        private InventoryDB _heroInventory;
        private InventoryDB _dragonKnightInventory;

        /// <summary>
        /// The equipment of a bag; null for BagType.None.
        /// </summary>
        public InventoryDB GetInventory(BagType bagType)
        {
            switch (bagType)
            {
                case BagType.Hero:
                    return _heroInventory;
                case BagType.DragonKnight:
                    return _dragonKnightInventory;
            }
            return null;
        }

        partial void InitItemsShopTables()
        {
            DB_User = new UserDB();
            RegisterTable(USER_KEY, DB_User.UpdateDatas, DB_User.RemoveDatas);
            DB_Item = new Item();
            RegisterTable(Item.KEY, DB_Item.UpdateDatas, DB_Item.RemoveDatas);
            DB_Gems = new GemDB();
            RegisterTable(GemDB.KEY, DB_Gems.UpdateDatas, DB_Gems.RemoveDatas);
            _heroInventory = new InventoryDB(BagType.Hero);
            _dragonKnightInventory = new InventoryDB(BagType.DragonKnight);
            RegisterTable(InventoryItemData.Params.KEY, UpdateInventoryDatas, RemoveInventoryDatas);
        }

        private void UpdateInventoryDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row;
                if (DatabaseTools.CheckAndParseOrgData(rows[i], out row))
                    GetInventory(InventoryItemData.GetBagType(row)).Update(row, updateTime);
            }
        }

        /// <summary>
        /// Removes equipment by rows holding "item_id" (with "uid" and "inventory_type" when not
        /// the player's or not the lord's), or by the bare item ids of the player's lord bag.
        /// </summary>
        private void RemoveInventoryDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row = rows[i] as Hashtable;
                if (row != null)
                {
                    InventoryItemData.Identifier key = InventoryItemData.GetIdentifier(row);
                    GetInventory(InventoryItemData.GetBagType(row)).Remove(key.uid, key.itemId, updateTime);
                    continue;
                }
                long itemId;
                if (rows[i] != null && long.TryParse(rows[i].ToString(), out itemId))
                    _heroInventory.Remove(PlayerData.inst.uid, itemId, updateTime);
            }
        }
    }
}
