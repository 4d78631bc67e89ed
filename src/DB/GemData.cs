using System.Collections;

namespace DB
{
    /// <summary>
    /// One gem (gemstone or runestone) of a player (rows {"id", "uid", "config_id", "exp",
    /// "inventory_type", "inventory_id", "slot_id"}): which gem of the gem table, its experience
    /// towards the next level, and, while it is inlaid, the equipment it sits in (inventory type 1
    /// the lord's bag, 2 the dragon knight's; the equipment's item id; the slot from 0), as the
    /// inlay request names them.
    /// </summary>
    public class GemData : BaseData
    {
        public static class Params
        {
            public const string KEY = "user_gem";
            public const string ID = "id";
            public const string UID = "uid";
            public const string CONFIG_ID = "config_id";
            public const string EXP = "exp";
            public const string INVENTORY_TYPE = "inventory_type";
            public const string INVENTORY_ID = "inventory_id";
            public const string SLOT_ID = "slot_id";
        }

        public const int INVENTORY_TYPE_HERO = 1;
        public const int INVENTORY_TYPE_DRAGON_KNIGHT = 2;

        public long ID;
        public long uid;
        public int ConfigId;
        public long Exp;
        public int inventoryType;
        public long inventoryId;
        public int slotId;

        public static long GetId(Hashtable data)
        {
            long id = 0;
            if (data == null || !DatabaseTools.UpdateData(data, Params.ID, ref id))
                return 0;
            return id;
        }

        /// <summary>
        /// True while the gem sits in a piece of equipment.
        /// </summary>
        public bool Inlaid
        {
            get { return inventoryId > 0; }
        }

        public int Level
        {
            get
            {
                ConfigEquipmentGemInfo config = ConfigManager.inst.DB_EquipmentGem.GetData(ConfigId);
                return config == null ? 0 : config.level;
            }
        }

        public GemConstant.GemType GemType
        {
            get
            {
                ConfigEquipmentGemInfo config = ConfigManager.inst.DB_EquipmentGem.GetData(ConfigId);
                return config == null ? default(GemConstant.GemType) : config.gemType;
            }
        }

        public GemConstant.SlotType SlotType
        {
            get
            {
                ConfigEquipmentGemInfo config = ConfigManager.inst.DB_EquipmentGem.GetData(ConfigId);
                return config == null ? default(GemConstant.SlotType) : config.slotType;
            }
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, Params.ID, ref ID);
            changed |= DatabaseTools.UpdateData(data, Params.UID, ref uid);
            changed |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
            changed |= DatabaseTools.UpdateData(data, Params.EXP, ref Exp);
            changed |= DatabaseTools.UpdateData(data, Params.INVENTORY_TYPE, ref inventoryType);
            changed |= DatabaseTools.UpdateData(data, Params.INVENTORY_ID, ref inventoryId);
            changed |= DatabaseTools.UpdateData(data, Params.SLOT_ID, ref slotId);
            return changed;
        }
    }
}
