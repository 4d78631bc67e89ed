using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance portal on the map, where the alliance summons its boss: the building state,
    /// the marches stationed in it, the energy donated towards the next summon, the boss summoned
    /// and the end of the summon's cooldown.
    /// </summary>
    public class AlliancePortalData : BaseData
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

        /// <summary>
        /// Where the portal stands in the boss cycle (AllianceBuildUtils.GetAlliancePortalBossSummonState).
        /// </summary>
        public enum BossSummonState
        {
            INVALID,
            CAN_ACTIVATE,
            ACTIVATED,
            ACTIVATED_TO_RALLY,
            COOLING_DOWN,
            COOLING_DOWN_OVER,
        }

        public static class Params
        {
            public const string KEY = "alliance_portal";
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
            public const string BOSS_ID = "boss_id";
            public const string CD_TIME = "cd_time";
            public const string ENERGY = "energy";
        }

        public long PortalId;

        public long AllianceId;

        public int ConfigId;

        public string Name = string.Empty;

        public State CurrentState;

        public Coordinate Location;

        public long Durability;

        public int TimerEnd;

        public long UTime;

        public Dictionary<long, long> Troops = new Dictionary<long, long>();

        public List<long> TroopsSort = new List<long>();

        public long MaxTroopsCount;

        /// <summary>
        /// The troops stationed here.
        /// </summary>
        public long CurrentTroopsCount;


        /// <summary>
        /// The summoned boss's config id, 0 when none is summoned.
        /// </summary>
        public long BossId;

        /// <summary>
        /// When the last summon's cooldown started.
        /// </summary>
        public long CDTime;

        public int CurrentEnergy;

        public int WorldId
        {
            get { return Location.K; }
        }

        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.BUILDING_ID, ref PortalId);
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref AllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
            ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
            ret |= DatabaseTools.UpdateData(data, Params.STATE, ref CurrentState);
            ret |= Location.Decode(data[Params.LOCATION]);
            ret |= DatabaseTools.UpdateData(data, Params.DURABILITY, ref Durability);
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_END, ref TimerEnd);
            ret |= DatabaseTools.UpdateData(data, Params.UTIME, ref UTime);
            ret |= AllianceFortressData.DecodeTroops(data, Troops, TroopsSort);
            ret |= DatabaseTools.UpdateData(data, Params.TROOPS_COUNT, ref CurrentTroopsCount);
            ret |= DatabaseTools.UpdateData(data, Params.BOSS_ID, ref BossId);
            ret |= DatabaseTools.UpdateData(data, Params.CD_TIME, ref CDTime);
            ret |= DatabaseTools.UpdateData(data, Params.ENERGY, ref CurrentEnergy);
            return ret;
        }
    }
}
