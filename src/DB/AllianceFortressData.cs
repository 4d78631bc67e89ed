using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// An alliance fortress or turret on the map: its state ("unComplete", "building",
    /// "unDefend", "defending", "broken", "demolishing"), durability, the marches stationed in it
    /// and the benefits it gives to the cities in its zone.
    /// </summary>
    public class AllianceFortressData : BaseData
    {
        public const string STATE_UNCOMPLETE = "unComplete";
        public const string STATE_BUILDING = "building";

        public static class Params
        {
            public const string KEY = "alliance_fortress";
            public const string FORTRESS_ID = "fortress_id";
            public const string ALLIANCE_ID = "alliance_id";
            public const string OWNER_ALLIANCE_ID = "owner_alliance_id";
            public const string CONFIG_ID = "config_id";
            public const string NAME = "name";
            public const string STATE = "state";
            public const string LOCATION = "location";
            public const string DURABILITY = "durability";
            public const string FINISH_TIME = "finish_time";
            public const string UPDATE_DURATION_TIME = "update_duration_time";
            /// <summary>
            /// {uid: march id} of the marches stationed in the building.
            /// </summary>
            public const string TROOPS = "troops";
            /// <summary>
            /// The uids of Troops in the order the marches arrived.
            /// </summary>
            public const string TROOPS_SORT = "troops_sort";
            /// <summary>
            /// {property internal id: value}.
            /// </summary>
            public const string BENEFITS = "benefits";
        }

        public long fortressId;

        public long allianceId;

        public long OwnerAllianceID;

        public int ConfigId;

        public string Name = string.Empty;

        public string State = string.Empty;

        public Coordinate Location;

        public long Durability;

        public int FinishTime;

        public int UpdateDurationTime;

        public Dictionary<long, long> Troops = new Dictionary<long, long>();

        public List<long> TroopsSort = new List<long>();

        public Dictionary<int, float> Benefits = new Dictionary<int, float>();

        /// <summary>
        /// The most troops the building holds, as the server last told (Alliance:getFortressCapacity).
        /// </summary>
        public long MaxTroopsCount;

        /// <summary>
        /// Built: neither waiting for its first builders nor under construction.
        /// </summary>
        public bool IsComplete
        {
            get { return State != STATE_UNCOMPLETE && State != STATE_BUILDING; }
        }

        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.FORTRESS_ID, ref fortressId);
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.OWNER_ALLIANCE_ID, ref OwnerAllianceID);
            ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
            ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
            ret |= DatabaseTools.UpdateData(data, Params.STATE, ref State);
            ret |= Location.Decode(data[Params.LOCATION]);
            ret |= DatabaseTools.UpdateData(data, Params.DURABILITY, ref Durability);
            ret |= DatabaseTools.UpdateData(data, Params.FINISH_TIME, ref FinishTime);
            ret |= DatabaseTools.UpdateData(data, Params.UPDATE_DURATION_TIME, ref UpdateDurationTime);
            ret |= DecodeTroops(data, Troops, TroopsSort);
            Hashtable benefits = data[Params.BENEFITS] as Hashtable;
            if (benefits != null)
            {
                Benefits.Clear();
                foreach (DictionaryEntry entry in benefits)
                {
                    int id;
                    float value;
                    if (int.TryParse(entry.Key.ToString(), out id) && entry.Value != null && float.TryParse(entry.Value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                        Benefits[id] = value;
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Reads the stationed marches ("troops", "troops_sort") that every alliance building's
        /// row carries; true when the row has them.
        /// </summary>
        internal static bool DecodeTroops(Hashtable data, Dictionary<long, long> troops, List<long> troopsSort)
        {
            bool ret = false;
            Hashtable rows = data[Params.TROOPS] as Hashtable;
            if (rows != null)
            {
                troops.Clear();
                foreach (DictionaryEntry entry in rows)
                {
                    long uid;
                    long marchId;
                    if (long.TryParse(entry.Key.ToString(), out uid) && entry.Value != null && long.TryParse(entry.Value.ToString(), out marchId))
                        troops[uid] = marchId;
                }
                ret = true;
            }
            ArrayList sort = data[Params.TROOPS_SORT] as ArrayList;
            if (sort != null)
            {
                troopsSort.Clear();
                for (int i = 0; i < sort.Count; i++)
                {
                    long uid;
                    if (sort[i] != null && long.TryParse(sort[i].ToString(), out uid))
                        troopsSort.Add(uid);
                }
                ret = true;
            }
            return ret;
        }
    }
}
