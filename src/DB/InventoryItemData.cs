using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

namespace DB
{
    /// <summary>
    /// One piece of equipment in a bag (rows {"uid", "item_id", "inventory_type", "equip_id",
    /// "enhanced", "equipped", "freeze_time", "in_sale"}): whose it is and its own item id, which
    /// bag (inventory type 1 the lord's, 2 the dragon knight's), which equipment of the bag's
    /// equipment table, its enhance level, whether it is worn, until when it stays frozen after a
    /// trading hall purchase, and whether it is put up for sale. The public fields are the ones an
    /// arena record saves.
    /// </summary>
    public class InventoryItemData : BaseData
    {
        public static class Params
        {
            public const string KEY = "inventory_item";
            public const string UID = "uid";
            public const string ITEM_ID = "item_id";
            public const string INVENTORY_TYPE = "inventory_type";
            public const string EQUIP_ID = "equip_id";
            public const string ENHANCED = "enhanced";
            public const string EQUIPPED = "equipped";
            public const string FREEZE_TIME = "freeze_time";
            public const string IN_SALE = "in_sale";
        }

        /// <summary>
        /// Who holds the piece and its item id: the key of the piece in its bag.
        /// </summary>
        public struct Identifier
        {
            public long uid;
            public long itemId;

            public Identifier(long uid, long itemId)
            {
                this.uid = uid;
                this.itemId = itemId;
            }
        }

        public Identifier identifier;
        public BagType bagType;
        public int internalId;
        public int enhanced;
        public int equipped;
        public long freezeEndTime;
        public bool InSale;
        public InlaidGems inlaidGems;

        /// <summary>
        /// Raised when an update changed the piece.
        /// </summary>
        public event Action OnChanged;

        public InventoryItemData()
        {
            inlaidGems = new InlaidGems(this);
        }

        public long uid
        {
            get { return identifier.uid; }
        }

        public long itemId
        {
            get { return identifier.itemId; }
        }

        public bool isEquipped
        {
            get { return equipped != 0; }
        }

        /// <summary>
        /// The piece's row in its bag's equipment table.
        /// </summary>
        public ConfigEquipmentMainInfo equipment
        {
            get
            {
                ConfigEquipmentMain table = ConfigManager.inst.GetEquipmentMain(bagType);
                return table == null ? null : table.GetData(internalId);
            }
        }

        public bool IsFreeze
        {
            get { return FreezeLeftTime > 0; }
        }

        /// <summary>
        /// The time left frozen, as the time labels show it.
        /// </summary>
        public string FreezeTime
        {
            get { return Utils.FormatTime(FreezeLeftTime); }
        }

        /// <summary>
        /// The frozen-time text of the trading hall, with the days left (rounded up) as "0".
        /// </summary>
        public string FreezeHint
        {
            get
            {
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("0", ((FreezeLeftTime + 86399) / 86400).ToString());
                return ScriptLocalization.GetWithPara("exchange_hall_item_frozen_time_description", para, true);
            }
        }

        private int FreezeLeftTime
        {
            get
            {
                long left = freezeEndTime - NetServerTime.inst.ServerTimestamp;
                return left > 0 ? (int)left : 0;
            }
        }

        /// <summary>
        /// The bag of a row's inventory type (1 the lord's, 2 the dragon knight's; the lord's when
        /// missing).
        /// </summary>
        public static BagType GetBagType(Hashtable data)
        {
            int inventoryType = GemData.INVENTORY_TYPE_HERO;
            if (data != null)
                DatabaseTools.UpdateData(data, Params.INVENTORY_TYPE, ref inventoryType);
            return inventoryType == GemData.INVENTORY_TYPE_DRAGON_KNIGHT ? BagType.DragonKnight : BagType.Hero;
        }

        /// <summary>
        /// The key of a row: its uid (the player's when missing) and item id (0 when missing).
        /// </summary>
        public static Identifier GetIdentifier(Hashtable data)
        {
            long uid = PlayerData.inst.uid;
            long itemId = 0;
            if (data != null)
            {
                DatabaseTools.UpdateData(data, Params.UID, ref uid);
                DatabaseTools.UpdateData(data, Params.ITEM_ID, ref itemId);
            }
            return new Identifier(uid, itemId);
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            Identifier key = GetIdentifier(data);
            if (key.uid != identifier.uid || key.itemId != identifier.itemId)
            {
                identifier = key;
                changed = true;
            }
            BagType bag = GetBagType(data);
            if (bag != bagType)
            {
                bagType = bag;
                changed = true;
            }
            changed |= DatabaseTools.UpdateData(data, Params.EQUIP_ID, ref internalId);
            changed |= DatabaseTools.UpdateData(data, Params.ENHANCED, ref enhanced);
            changed |= DatabaseTools.UpdateData(data, Params.EQUIPPED, ref equipped);
            changed |= DatabaseTools.UpdateData(data, Params.FREEZE_TIME, ref freezeEndTime);
            changed |= DatabaseTools.UpdateData(data, Params.IN_SALE, ref InSale);
            if (changed && OnChanged != null)
                OnChanged();
            return changed;
        }

        /// <summary>
        /// The gems inlaid in a piece of equipment. For a piece in a bag they are read from the gem
        /// table (DBManager.DB_Gems); LoadAllGems copies them into gems, so a saved piece (an
        /// arena record) keeps them.
        /// </summary>
        public class InlaidGems
        {
            public List<GemData> gems = new List<GemData>();

            private InventoryItemData _owner;

            public InlaidGems()
            {
            }

            public InlaidGems(InventoryItemData owner)
            {
                _owner = owner;
            }

            public void LoadAllGems()
            {
                gems = GetAllGemData();
            }

            /// <summary>
            /// The gems in the piece by slot: those the gem table holds for it, else those saved.
            /// </summary>
            public List<GemData> GetAllGemData()
            {
                if (_owner != null && DBManager.inst != null && DBManager.inst.DB_Gems != null)
                {
                    int inventoryType = _owner.bagType == BagType.DragonKnight ? GemData.INVENTORY_TYPE_DRAGON_KNIGHT : GemData.INVENTORY_TYPE_HERO;
                    List<GemData> inlaid = DBManager.inst.DB_Gems.GetInlaidGems(_owner.uid, inventoryType, _owner.itemId);
                    if (inlaid.Count > 0)
                        return inlaid;
                }
                return new List<GemData>(gems);
            }
        }
    }
}
