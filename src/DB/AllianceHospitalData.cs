/*
 * Holds one alliance hospital as decoded from a server row: its building fields, the marches
 * stationed there, each member's wounded units and each member's healing job. Decode refreshes the
 * fields from the row. The injury and job tables are replaced whole when the row carries them and
 * are kept otherwise. The count methods sum over InjuredTroops, reading total for wounded troops
 * and healing for troops being healed. The "My" members look up PlayerData.inst.uid.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The alliance hospital on the map: its building state, the marches stationed in it, the
    /// members' wounded troops by unit and the members' healing jobs.
    /// </summary>
    public class AllianceHospitalData : BaseData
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

        public enum ClearAwayState
        {
            None = 0,
        }

        public static class Params
        {
            public const string KEY = "alliance_hospital";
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
            /// {uid: {unit id: {"total", "healing"}}}.
            /// </summary>
            public const string INJURED_TROOPS = "injured_troops";
            /// <summary>
            /// {uid: job id} of the members' healing jobs.
            /// </summary>
            public const string HEALING_JOBS = "healing_jobs";
        }

        public long BuildingID;

        public long AllianceID;

        public int ConfigId;

        public string Name = string.Empty;

        public State CurrentState;

        public Coordinate Location;

        public int ClearAway;

        public long Durability;

        public int TimerEnd;

        public long Utime;

        /// <summary>
        /// Filled, together with TroopsSort, by AllianceFortressData.DecodeTroops, which fortress
        /// rows also use. MyTroopId reads it by uid.
        /// </summary>
        public Dictionary<long, long> Troops = new Dictionary<long, long>();

        public List<long> TroopsSort = new List<long>();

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
                return marchId;
            }
        }

        /// <summary>
        /// The outer key is the member's uid and the inner key is the unit id as a string, as given
        /// in the row.
        /// </summary>
        public Dictionary<long, Dictionary<string, AllianceHospitalHealingData>> InjuredTroops = new Dictionary<long, Dictionary<string, AllianceHospitalHealingData>>();

        /// <summary>
        /// Maps a member's uid to a job id, and is rebuilt only when a row carries healing_jobs.
        /// </summary>
        private Dictionary<long, long> _healingJobs = new Dictionary<long, long>();

        /// <summary>
        /// The player's healing job here, 0 when none.
        /// </summary>
        public long MyJobId
        {
            get
            {
                long jobId;
                _healingJobs.TryGetValue(PlayerData.inst.uid, out jobId);
                return jobId;
            }
        }

        /// <summary>
        /// The member's wounded troops by unit id, null when the member has none here.
        /// </summary>
        public Dictionary<string, AllianceHospitalHealingData> GetHealingData(long uid)
        {
            Dictionary<string, AllianceHospitalHealingData> data;
            InjuredTroops.TryGetValue(uid, out data);
            return data;
        }

        public Dictionary<string, AllianceHospitalHealingData> GetMyHealingData()
        {
            return GetHealingData(PlayerData.inst.uid);
        }

        public long GetInjuredTroopCount()
        {
            long count = 0;
            foreach (long uid in InjuredTroops.Keys)
                count += GetInjuredTroopCount(uid);
            return count;
        }

        public long GetMyInjuredTroopCount()
        {
            return GetInjuredTroopCount(PlayerData.inst.uid);
        }

        /// <summary>
        /// The members with wounded troops here.
        /// </summary>
        public int GetInjuredMemberCount()
        {
            int count = 0;
            foreach (long uid in InjuredTroops.Keys)
            {
                // Members whose entry is empty or whose totals add up to 0 are not counted.
                if (GetInjuredTroopCount(uid) > 0)
                    count++;
            }
            return count;
        }

        public long GetMyHealingTroopCount()
        {
            long count = 0;
            Dictionary<string, AllianceHospitalHealingData> data = GetMyHealingData();
            if (data != null)
            {
                foreach (AllianceHospitalHealingData unit in data.Values)
                    count += unit.healing;
            }
            return count;
        }

        private long GetInjuredTroopCount(long uid)
        {
            long count = 0;
            Dictionary<string, AllianceHospitalHealingData> data = GetHealingData(uid);
            if (data != null)
            {
                foreach (AllianceHospitalHealingData unit in data.Values)
                    count += unit.total;
            }
            return count;
        }

        public bool Decode(object orgData, long updateTime)
        {
            // A failed update-time check returns false before any field changes.
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            // The |= operator does not short-circuit, so every field is read, and the result is
            // true when any read reported true.
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.BUILDING_ID, ref BuildingID);
            ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref AllianceID);
            ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
            ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
            ret |= DatabaseTools.UpdateData(data, Params.STATE, ref CurrentState);
            ret |= Location.Decode(data[Params.LOCATION]);
            ret |= DatabaseTools.UpdateData(data, Params.CLEAR_AWAY, ref ClearAway);
            ret |= DatabaseTools.UpdateData(data, Params.DURABILITY, ref Durability);
            ret |= DatabaseTools.UpdateData(data, Params.TIMER_END, ref TimerEnd);
            ret |= DatabaseTools.UpdateData(data, Params.UTIME, ref Utime);
            ret |= AllianceFortressData.DecodeTroops(data, Troops, TroopsSort);
            ret |= DatabaseTools.UpdateData(data, Params.TROOPS_COUNT, ref CurrentTroopsCount);
            // Example: {"1001": {"7": {"total": 5, "healing": 2}}} becomes
            // InjuredTroops[1001]["7"] with total 5 and healing 2, and GetInjuredTroopCount then
            // adds 5 for that member.
            Hashtable injured = data[Params.INJURED_TROOPS] as Hashtable;
            if (injured != null)
            {
                // Clearing happens only when the table is present, so a row without injured_troops
                // keeps the old data, while an empty table removes all of it.
                InjuredTroops.Clear();
                foreach (DictionaryEntry member in injured)
                {
                    long uid;
                    Hashtable units = member.Value as Hashtable;
                    // Entries whose key is not a number or whose value is not a table are skipped.
                    if (!long.TryParse(member.Key.ToString(), out uid) || units == null)
                        continue;
                    Dictionary<string, AllianceHospitalHealingData> byUnit = new Dictionary<string, AllianceHospitalHealingData>();
                    foreach (DictionaryEntry unit in units)
                    {
                        // Each unit gets a fresh object, so no state carries over from the
                        // previous decode.
                        AllianceHospitalHealingData healing = new AllianceHospitalHealingData();
                        healing.Decode(unit.Value as Hashtable);
                        byUnit[unit.Key.ToString()] = healing;
                    }
                    InjuredTroops[uid] = byUnit;
                }
                // Any present table counts as a change, even an empty one.
                ret = true;
            }
            Hashtable jobs = data[Params.HEALING_JOBS] as Hashtable;
            if (jobs != null)
            {
                _healingJobs.Clear();
                foreach (DictionaryEntry entry in jobs)
                {
                    long uid;
                    long jobId;
                    // A job is kept only when both the uid and the job id parse as numbers; a null
                    // value is skipped before ToString is called.
                    if (long.TryParse(entry.Key.ToString(), out uid) && entry.Value != null && long.TryParse(entry.Value.ToString(), out jobId))
                        _healingJobs[uid] = jobId;
                }
                // As with injured_troops, a present table sets ret even when nothing in it parsed.
                ret = true;
            }
            return ret;
        }
    }
}
