/*
 * Keeps one alliance temple's fields as decoded from a server row. Decode first passes the update
 * time through BaseData's CheckAndResetUpdateTime, then reads every field present. It returns true
 * when any field reader reported an update. The stationed marches are read by the shared
 * AllianceFortressData.DecodeTroops into Troops and TroopsSort, and MyTroopId and HasMarch are
 * answered from those. IsComplete compares State with the fortress state strings.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// An alliance temple (the dragon altar) on the map, with the same states as a fortress and
    /// the marches stationed in it.
    /// </summary>
    public class AllianceTempleData : BaseData
    {
        /// <summary>
        /// The keys under which a temple row carries each field.
        /// </summary>
        public static class Params
        {
            public const string KEY = "alliance_temple";
            public const string BUILDING_ID = "building_id";
            public const string ALLIANCE_ID = "alliance_id";
            public const string OWNER_ALLIANCE_ID = "owner_alliance_id";
            public const string CONFIG_ID = "config_id";
            public const string NAME = "name";
            public const string TROOPS_COUNT = "troops_count";
            public const string STATE = "state";
            public const string LOCATION = "location";
            public const string DURABILITY = "durability";
            public const string FINISH_TIME = "finish_time";
            public const string UPDATE_DURATION_TIME = "update_duration_time";
        }

        /// <summary>
        /// Filled from building_id.
        /// </summary>
        public long templeId;

        public long allianceId;

        /// <summary>
        /// Filled from owner_alliance_id, apart from allianceId, which comes from alliance_id.
        /// </summary>
        public long OwnerAllianceID;

        public int ConfigId;

        public string Name = string.Empty;

        public string State = string.Empty;

        public Coordinate Location;

        public long Durability;

        public int FinishTime;

        public int UpdateDurationTime;

        /// <summary>
        /// Keyed by uid with march ids as values, as MyTroopId and HasMarch read it.
        /// </summary>
        public Dictionary<long, long> Troops = new Dictionary<long, long>();

        public List<long> TroopsSort = new List<long>();

        /// <summary>
        /// Decode never sets this, so it keeps whatever other code assigns.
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
                // TryGetValue leaves marchId at 0 when the player has no entry.
                Troops.TryGetValue(PlayerData.inst.uid, out marchId);
                return marchId;
            }
        }

        /// <summary>
        /// Built: neither waiting for its first builders nor under construction.
        /// </summary>
        public bool IsComplete
        {
            get { return State != AllianceFortressData.STATE_UNCOMPLETE && State != AllianceFortressData.STATE_BUILDING; }
        }

        public bool HasMarch(long marchId)
        {
            // Searches the values, so the cost grows with the number of stationed marches.
            return Troops.ContainsValue(marchId);
        }

        public bool Decode(object orgData, long updateTime)
        {
            // A row that fails the update-time check changes nothing and returns false.
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            // Each result is combined with a non-short-circuit |=, so every field is read even
            // after an earlier one reported an update.
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.BUILDING_ID, ref templeId);
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref allianceId);
            ret |= DatabaseTools.UpdateData(data, Params.OWNER_ALLIANCE_ID, ref OwnerAllianceID);
            ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
            ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
            ret |= DatabaseTools.UpdateData(data, Params.STATE, ref State);
            // Location decodes the raw value under location itself.
            ret |= Location.Decode(data[Params.LOCATION]);
            ret |= DatabaseTools.UpdateData(data, Params.DURABILITY, ref Durability);
            ret |= DatabaseTools.UpdateData(data, Params.FINISH_TIME, ref FinishTime);
            ret |= DatabaseTools.UpdateData(data, Params.UPDATE_DURATION_TIME, ref UpdateDurationTime);
            // DecodeTroops fills both the uid-to-march map and the ordered list from the same row.
            ret |= AllianceFortressData.DecodeTroops(data, Troops, TroopsSort);
            // The stationed count comes from troops_count and is not counted from Troops.
            ret |= DatabaseTools.UpdateData(data, Params.TROOPS_COUNT, ref CurrentTroopsCount);
            return ret;
        }
    }
}
