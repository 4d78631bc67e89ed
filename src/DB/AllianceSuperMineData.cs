using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// An alliance resource building (farm, sawmill, mine, silver works) on the map: its state,
    /// the resources left at Mtime and the rate they are gathered at, the marches stationed in it
    /// and the march gathering now.
    /// </summary>
    public class AllianceSuperMineData : BaseData
    {
        /// <summary>
        /// The building states, numbered as those of the other alliance buildings.
        /// </summary>
        public enum State
        {
            UNCOMPLETE = 0,
            BUILDING = 1,
            COMPLETE = 2,
            FREEZE = 3,
        }

        public static class Params
        {
            public const string KEY = "alliance_super_mine";
            public const string BUILDING_ID = "building_id";
            public const string ALLIANCE_ID = "alliance_id";
            public const string CONFIG_ID = "config_id";
            public const string NAME = "name";
            public const string TROOPS_COUNT = "troops_count";
            public const string STATE = "state";
            public const string LOCATION = "location";
            public const string DURABILITY = "durability";
            public const string TIMER_END = "timer_end";
            public const string UTIME = "utime";
            public const string AMOUNT = "amount";
            public const string GATHER_RATE = "gather_rate";
            public const string MTIME = "mtime";
            public const string CURRENT_TROOP_ID = "current_troop_id";
        }

        public long SuperMineId;

        public long AllianceId;

        public int ConfigId;

        public string Name = string.Empty;

        public State CurrentState;

        public Coordinate Location;

        public long Durability;

        public int TimerEnd;

        public long Utime;

        public Dictionary<long, long> Troops = new Dictionary<long, long>();

        public List<long> TroopsSort = new List<long>();

        public long MaxTroopsCount;

        /// <summary>
        /// The troops stationed here.
        /// </summary>
        public long CurrentTroopsCount;


        /// <summary>
        /// The resources left at Mtime.
        /// </summary>
        public long Amount;

        /// <summary>
        /// Resources gathered per second since Mtime.
        /// </summary>
        public double GatherRate;

        public long Mtime;

        /// <summary>
        /// The march gathering now.
        /// </summary>
        public long CurrentTroopId;

        /// <summary>
        /// The type of the building's config row (MapHUDAlliance.SubType: farm, sawmill, mine or
        /// silver works).
        /// </summary>
        public int BuildingType
        {
            get
            {
                AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(ConfigId);
                return info == null ? 0 : info.type;
            }
        }

        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.BUILDING_ID, ref SuperMineId);
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref AllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
            ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
            ret |= DatabaseTools.UpdateData(data, Params.STATE, ref CurrentState);
            ret |= Location.Decode(data[Params.LOCATION]);
            ret |= DatabaseTools.UpdateData(data, Params.DURABILITY, ref Durability);
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_END, ref TimerEnd);
            ret |= DatabaseTools.UpdateData(data, Params.UTIME, ref Utime);
            ret |= AllianceFortressData.DecodeTroops(data, Troops, TroopsSort);
            ret |= DatabaseTools.UpdateData(data, Params.TROOPS_COUNT, ref CurrentTroopsCount);
            ret |= DatabaseTools.UpdateData(data, Params.AMOUNT, ref Amount);
            ret |= DatabaseTools.UpdateData(data, Params.GATHER_RATE, ref GatherRate);
            ret |= DatabaseTools.UpdateData(data, Params.MTIME, ref Mtime);
            ret |= DatabaseTools.UpdateData(data, Params.CURRENT_TROOP_ID, ref CurrentTroopId);
            return ret;
        }
    }
}
