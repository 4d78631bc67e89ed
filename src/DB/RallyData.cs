/*
 * Decodes one rally row from the server into public fields that callers read directly. Decode
 * first passes the update time to CheckAndResetUpdateTime, then reads each column and rebuilds
 * waitTimeDuration from the start and end times. It rebuilds the two slot maps only when their
 * keys are present. isJoined and IsDefense compare the decoded data with PlayerData.inst, so their
 * answers depend on the current player's uid and alliance id.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A rally: a leader (owner) gathers members' marches for a while (waitTimeDuration), then
    /// the joined marches attack the target together. Rows of the server's "rally" table.
    /// </summary>
    public class RallyData : BaseData
    {
        /// <summary>
        /// The explicit values start at 1, so 0 names none of them; a new instance holds 0 until a
        /// type is decoded.
        /// </summary>
        public enum RallyType
        {
            TYPE_RALLY = 1,
            TYPE_RALLY_GVE = 2,
            TYPE_RALLY_RAB = 3,
        }

        /// <summary>
        /// Without explicit values these are 0 to 3 in the order listed, so waitRallying is also
        /// the value of a new instance.
        /// </summary>
        public enum RallyState
        {
            waitRallying,
            waitAttacking,
            attacking,
            done,
        }

        public static class Params
        {
            public const string KEY = "rally";
            public const string RALLY_ID = "rally_id";
            public const string TYPE = "type";
            public const string STATE = "state";
            public const string OWNER_UID = "owner_uid";
            public const string OWNER_ALLIANCE_ID = "owner_alliance_id";
            public const string OWNER_CITY_ID = "owner_city_id";
            public const string TARGET_UID = "target_uid";
            public const string TARGET_ALLIANCE_ID = "target_alliance_id";
            public const string TARGET_CITY_ID = "target_city_id";
            public const string FORTRESS_ID = "fortress_id";
            public const string BOSS_ID = "boss_id";
            public const string LOCATION = "location";
            public const string RALLY_MARCH_ID = "rally_march_id";
            public const string WAIT_START_TIME = "wait_start_time";
            public const string WAIT_END_TIME = "wait_end_time";
            public const string UNLOCK_SLOT_NUMBER = "unlock_slot_number";
            public const string LOCK_SLOT_NUMBER = "lock_slot_number";
            public const string TOTAL_TROOPS_COUNT = "total_troops_count";
            /// <summary>
            /// The slots taken by members: {uid: {"uid", "march_id"}}.
            /// </summary>
            public const string SLOTS_JOINED = "slots_joined";
            /// <summary>
            /// The slots unlocked for one player who has not joined yet: {uid: {"uid"}}.
            /// </summary>
            public const string SLOTS_UNLOCK_FOR_USER = "slots_unlock_for_user";
        }

        public long rallyId;

        public RallyType type;

        public RallyState state;

        public long ownerUid;

        public long ownerAllianceId;

        public long ownerCityId;

        public long targetUid;

        public long targetAllianceId;

        public long targetCityId;

        public long fortressId;

        public int bossId;

        public Coordinate location;

        public long rallyMarchId;

        /// <summary>
        /// Created once with the instance and set again on every Decode, so callers can keep a
        /// reference to it.
        /// </summary>
        public TimeDuration waitTimeDuration = new TimeDuration();

        public int unlockSlotNumber;

        public int lockSlotNumber;

        public long totalTroopsCount;

        /// <summary>
        /// Keyed by member uid; isJoined looks up the current player's uid here.
        /// </summary>
        public Dictionary<long, RallySlotInfo> slotsInfo_joined = new Dictionary<long, RallySlotInfo>();

        public Dictionary<long, RallySlotInfo> slotsInfo_unlockForUser = new Dictionary<long, RallySlotInfo>();

        /// <summary>
        /// Held between decodes and passed together with _waitEndTime to waitTimeDuration.Set after
        /// both columns are read.
        /// </summary>
        private int _waitStartTime;

        private int _waitEndTime;

        /// <summary>
        /// The player has a march in the rally.
        /// </summary>
        public bool isJoined
        {
            get { return slotsInfo_joined.ContainsKey(PlayerData.inst.uid); }
        }

        /// <summary>
        /// A rally led by another alliance than the player's: one the player's side defends.
        /// </summary>
        public bool IsDefense()
        {
            // E.g. owner alliance 12 and player alliance 12 give false; any other player alliance
            // id gives true.
            return ownerAllianceId != PlayerData.inst.allianceId;
        }

        public bool Decode(object orgData, long updateTime)
        {
            if (!CheckAndResetUpdateTime(updateTime))
                return false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            // Every step uses |= so all columns are read even after one has reported a change; the
            // result is true if any step returned true.
            bool ret = false;
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_ID, ref rallyId);
            ret |= DatabaseTools.UpdateData(data, Params.TYPE, ref type);
            ret |= DatabaseTools.UpdateData(data, Params.STATE, ref state);
            ret |= DatabaseTools.UpdateData(data, Params.OWNER_UID, ref ownerUid);
            ret |= DatabaseTools.UpdateData(data, Params.OWNER_ALLIANCE_ID, ref ownerAllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.OWNER_CITY_ID, ref ownerCityId);
            ret |= DatabaseTools.UpdateData(data, Params.TARGET_UID, ref targetUid);
            ret |= DatabaseTools.UpdateData(data, Params.TARGET_ALLIANCE_ID, ref targetAllianceId);
            ret |= DatabaseTools.UpdateData(data, Params.TARGET_CITY_ID, ref targetCityId);
            ret |= DatabaseTools.UpdateData(data, Params.FORTRESS_ID, ref fortressId);
            ret |= DatabaseTools.UpdateData(data, Params.BOSS_ID, ref bossId);
            ret |= location.Decode(data[Params.LOCATION]);
            ret |= DatabaseTools.UpdateData(data, Params.RALLY_MARCH_ID, ref rallyMarchId);
            ret |= DatabaseTools.UpdateData(data, Params.WAIT_START_TIME, ref _waitStartTime);
            ret |= DatabaseTools.UpdateData(data, Params.WAIT_END_TIME, ref _waitEndTime);
            // Set runs on every Decode, after both time columns are read, whether or not either
            // column was in the row.
            waitTimeDuration.Set(_waitStartTime, _waitEndTime);
            ret |= DatabaseTools.UpdateData(data, Params.UNLOCK_SLOT_NUMBER, ref unlockSlotNumber);
            ret |= DatabaseTools.UpdateData(data, Params.LOCK_SLOT_NUMBER, ref lockSlotNumber);
            ret |= DatabaseTools.UpdateData(data, Params.TOTAL_TROOPS_COUNT, ref totalTroopsCount);
            // A row without slots_joined leaves the joined map as it was. A row with the key
            // replaces the map, and a value that is not a table empties it.
            if (data.ContainsKey(Params.SLOTS_JOINED))
                ret |= DecodeSlots(data[Params.SLOTS_JOINED] as Hashtable, slotsInfo_joined, RallySlotInfo.RallyState.joined);
            if (data.ContainsKey(Params.SLOTS_UNLOCK_FOR_USER))
                ret |= DecodeSlots(data[Params.SLOTS_UNLOCK_FOR_USER] as Hashtable, slotsInfo_unlockForUser, RallySlotInfo.RallyState.unlockedForUser);
            return ret;
        }

        /// <summary>
        /// Replaces the slots with those of the row, keyed by uid.
        /// </summary>
        private static bool DecodeSlots(Hashtable rows, Dictionary<long, RallySlotInfo> slots, RallySlotInfo.RallyState state)
        {
            // Clearing first drops members missing from the new table; e.g. joined {1, 2} followed
            // by a row with only 2 leaves just 2.
            slots.Clear();
            if (rows == null)
                return true;
            foreach (DictionaryEntry entry in rows)
            {
                RallySlotInfo slot = new RallySlotInfo(state);
                // A key that does not parse leaves uid 0, because TryParse sets its output to 0 on
                // failure. Such slots share key 0, and the later one overwrites the earlier.
                long.TryParse(entry.Key.ToString(), out slot.uid);
                slot.Decode(entry.Value as Hashtable);
                slots[slot.uid] = slot;
            }
            // Always true, so a present slot key alone makes Decode return true.
            return true;
        }
    }
}
