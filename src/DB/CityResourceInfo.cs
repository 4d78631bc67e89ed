using System.Collections;

namespace DB
{
    /// <summary>
    /// The resources a city holds ({"food", "wood", "ore", "silver", "upkeep"}), as the server
    /// counted them at the row's update. The troops' upkeep eats food by the second, so the food
    /// held now is the amount counted then less the upkeep since, never below zero.
    /// </summary>
    public class CityResourceInfo
    {
        /// <summary>
        /// The order is the one the dialogs index their slots by: food, wood, ore, silver.
        /// </summary>
        public enum ResourceType
        {
            FOOD,
            WOOD,
            ORE,
            SILVER,
        }

        public struct Params
        {
            public const string FOOD = "food";
            public const string WOOD = "wood";
            public const string ORE = "ore";
            public const string SILVER = "silver";
            public const string UPKEEP = "upkeep";
        }

        private double _food;
        private double _wood;
        private double _ore;
        private double _silver;
        private long _countTime;

        /// <summary>
        /// The food the troops of the city eat each second.
        /// </summary>
        public long totalUpkeepsInSecond;

        /// <summary>
        /// updateTime is the server time of the row in milliseconds.
        /// </summary>
        public bool Decode(object orgData, long updateTime)
        {
            Hashtable data;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, Params.FOOD, ref _food);
            changed |= DatabaseTools.UpdateData(data, Params.WOOD, ref _wood);
            changed |= DatabaseTools.UpdateData(data, Params.ORE, ref _ore);
            changed |= DatabaseTools.UpdateData(data, Params.SILVER, ref _silver);
            changed |= DatabaseTools.UpdateData(data, Params.UPKEEP, ref totalUpkeepsInSecond);
            if (data.ContainsKey(Params.FOOD))
                _countTime = updateTime / 1000;
            return changed;
        }

        public long GetCurrentResource(ResourceType type)
        {
            switch (type)
            {
                case ResourceType.FOOD:
                    long elapsed = NetServerTime.inst.ServerTimestamp - _countTime;
                    if (totalUpkeepsInSecond <= 0 || _countTime <= 0 || elapsed <= 0)
                        return (long)_food;
                    double food = _food - totalUpkeepsInSecond * elapsed;
                    return food > 0 ? (long)food : 0;
                case ResourceType.WOOD:
                    return (long)_wood;
                case ResourceType.ORE:
                    return (long)_ore;
                case ResourceType.SILVER:
                    return (long)_silver;
            }
            return 0;
        }
    }
}
