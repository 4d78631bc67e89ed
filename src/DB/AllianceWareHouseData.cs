/*
 * Keeps one alliance warehouse as decoded from a server row. That covers its building fields, the
 * marches stationed there (read by AllianceFortressData.DecodeTroops), and each member's stored
 * resources keyed by uid. Decode checks the update time first and then reads every field present.
 * When the row carries a resource map, it replaces the whole Resource dictionary; when the row has
 * none, the earlier map is kept. The totals and getResourceDataByUserId are worked out from
 * Resource on each call.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance warehouse on the map: its building state, the marches stationed in it and
    /// the resources each member keeps there.
    /// </summary>
    public class AllianceWareHouseData : BaseData
    {
        /// <summary>
        /// The building states, numbered as those of the other alliance buildings.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Decode reads the state field into this enum, so these numbers must match the values
            /// in the row.
            /// </summary>
            UnComplete = 0,
            Building = 1,
            Complete = 2,
            Freeze = 3,
        }

        /// <summary>
        /// Only None is named here, and ClearAway is kept as a plain int.
        /// </summary>
        public enum ClearAwayState
        {
            None = 0,
        }

        /// <summary>
        /// A member's stored resources.
        /// </summary>
        public class ResourceData : AllianceWareHouseResourceData
        {
        }

        public static class Params
        {
            public const string KEY = "alliance_warehouse";
            public const string BUILDING_ID = "building_id";
            public const string ALLIANCE_ID = "alliance_id";
            public const string CONFIG_ID = "config_id";
            public const string NAME = "name";
            public const string TROOPS_COUNT = "troops_count";
            public const string STATE = "state";
            public const string LOCATION = "location";
            public const string CLEAR_AWAY = "clear_away";
            public const string DURABILITY = "durability";
            public const string TIMER_END = "timer_end";
            public const string UTIME = "utime";
            /// <summary>
            /// {uid: {"food", "wood", "ore", "silver"}}.
            /// </summary>
            public const string RESOURCE = "resource";
        }

        /// <summary>
        /// Filled from building_id.
        /// </summary>
        public long WarehouseId;

        public long AllianceId;

        public int ConfigId;

        public string Name = string.Empty;

        public State CurrentState;

        public Coordinate Location;

        /// <summary>
        /// Not 0 once the building has been closed (ClearAwayState).
        /// </summary>
        public int ClearAway;

        public long Durability;

        public int TimerEnd;

        /// <summary>
        /// Filled from utime.
        /// </summary>
        public long Utime;

        /// <summary>
        /// Keyed by uid with march ids as values, as MyTroopId reads it.
        /// </summary>
        public Dictionary<long, long> Troops = new Dictionary<long, long>();

        public List<long> TroopsSort = new List<long>();

        /// <summary>
        /// Decode never sets this.
        /// </summary>
        public long MaxTroopsCount;

        /// <summary>
        /// The troops stationed here.
        /// </summary>
        public long CurrentTroopsCount;

        /// <summary>
        /// The player's own march here, or 0.
        /// </summary>
        public long MyTroopId
        {
            get
            {
                long marchId;
                Troops.TryGetValue(PlayerData.inst.uid, out marchId);
                // marchId stays 0 when the player has no entry.
                return marchId;
            }
        }

        /// <summary>
        /// Keyed by member uid and rebuilt by Decode whenever a row brings a resource map.
        /// </summary>
        public Dictionary<long, ResourceData> Resource = new Dictionary<long, ResourceData>();

        /// <summary>
        /// WorldId, MapX and MapY are the K, X and Y of Location.
        /// </summary>
        public int WorldId
        {
            get { return Location.K; }
        }

        public int MapX
        {
            get { return Location.X; }
        }

        public int MapY
        {
            get { return Location.Y; }
        }

        /// <summary>
        /// The member's stored resources; empty ones when the member keeps nothing here.
        /// </summary>
        public ResourceData getResourceDataByUserId(long uid)
        {
            ResourceData data;
            if (Resource.TryGetValue(uid, out data))
                return data;
            // A fresh object on every call that is never stored, so changes made to it do not
            // reach Resource.
            return new ResourceData();
        }

        public long TotalResourceWeightStored
        {
            get
            {
                // Adds every member's TotalWeight. For example, members holding 300 and 0 give 300
                // here and 1 in TotalPeopleStored.
                long total = 0;
                foreach (ResourceData data in Resource.Values)
                    total += data.TotalWeight;
                return total;
            }
        }

        /// <summary>
        /// The members who keep resources here.
        /// </summary>
        public int TotalPeopleStored
        {
            get
            {
                int count = 0;
                foreach (ResourceData data in Resource.Values)
                {
                    // Members whose TotalWeight is 0 stay in Resource but are not counted.
                    if (data.TotalWeight > 0)
                        count++;
                }
                return count;
            }
        }

        public bool Decode(object orgData, long updateTime)
        {
            // A row that fails the update-time check changes nothing and returns false.
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            // The non-short-circuit |= makes every field reader run even after an earlier one
            // reported an update.
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.BUILDING_ID, ref WarehouseId);
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref AllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
            ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
            // The state value is read straight into the State enum.
            ret |= DatabaseTools.UpdateData(data, Params.STATE, ref CurrentState);
            ret |= Location.Decode(data[Params.LOCATION]);
            ret |= DatabaseTools.UpdateData(data, Params.CLEAR_AWAY, ref ClearAway);
            ret |= DatabaseTools.UpdateData(data, Params.DURABILITY, ref Durability);
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_END, ref TimerEnd);
            ret |= DatabaseTools.UpdateData(data, Params.UTIME, ref Utime);
            ret |= AllianceFortressData.DecodeTroops(data, Troops, TroopsSort);
            ret |= DatabaseTools.UpdateData(data, Params.TROOPS_COUNT, ref CurrentTroopsCount);
            // When the row has no resource map, or one that is not a Hashtable, the earlier
            // Resource is kept.
            Hashtable resource = data[Params.RESOURCE] as Hashtable;
            if (resource != null)
            {
                // Cleared first so that members missing from the new map drop out instead of
                // keeping old amounts.
                Resource.Clear();
                foreach (DictionaryEntry entry in resource)
                {
                    long uid;
                    // Keys are parsed from their text, so both numeric keys and numeric strings
                    // work, and any other key is skipped.
                    if (!long.TryParse(entry.Key.ToString(), out uid))
                        continue;
                    ResourceData stored = new ResourceData();
                    // A value that is not a Hashtable is passed as null, and the result of Decode
                    // is ignored, so the member is stored either way.
                    stored.Decode(entry.Value as Hashtable);
                    Resource[uid] = stored;
                }
                // Any resource map present marks the row as changed, even if the amounts are the
                // same as before.
                ret = true;
            }
            return ret;
        }
    }
}
