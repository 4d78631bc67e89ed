using System.Collections;

namespace DB
{
    /// <summary>
    /// The resources one member keeps in the alliance warehouse. Their weight counts each unit by
    /// the resource's load ("food_load", "wood_load", "ore_load", "silver_load" of the game
    /// config), as the warehouse's store limits do.
    /// </summary>
    public class AllianceWareHouseResourceData
    {
        public static class Params
        {
            public const string FOOD = "food";
            public const string WOOD = "wood";
            public const string ORE = "ore";
            public const string SILVER = "silver";
        }

        public long food;

        public long wood;

        public long ore;

        public long sliver;

        public long TotalWeight
        {
            get { return food * Load("food_load") + wood * Load("wood_load") + ore * Load("ore_load") + sliver * Load("silver_load"); }
        }

        private static long Load(string key)
        {
            GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData(key);
            return info == null ? 1 : info.ValueInt;
        }

        public bool Decode(Hashtable data)
        {
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.FOOD, ref food);
            ret |= DatabaseTools.UpdateData(data, Params.WOOD, ref wood);
            ret |= DatabaseTools.UpdateData(data, Params.ORE, ref ore);
            ret |= DatabaseTools.UpdateData(data, Params.SILVER, ref sliver);
            return ret;
        }
    }
}
