/*
 * Holds one daily streak record (a streak count, a chest status and a start time), which Decode
 * reads from a server Hashtable. Decode calls Clear first, so null or non-Hashtable input leaves
 * streak and startTime at zero and status at unavailable.
 */
using System.Collections;
namespace DB
{
    public struct DailyStreak
    {
        public int streak;
        public ChestStatus status;
        public int startTime;

        /// <summary>
        /// unavailable is what Clear sets; opened and unopened are the states kept in the database.
        /// </summary>
        public enum ChestStatus
        {
            opened,
            unopened,
            /// <summary>
            /// Do not store this value to database
            /// </summary>
            unavailable
        }
          
        public void Decode(object orgData)
        {
            Clear();
            if (orgData == null)
                return;

            var hash = orgData as Hashtable;
            if (hash == null)
                return;

            // CHEST_STATUS is read by its number or name; status stays unavailable if it is missing.
            DatabaseTools.UpdateData(hash, Params.CHEST_STATUS, ref status);
            DatabaseTools.UpdateData(hash, Params.STREAK, ref streak);
            DatabaseTools.UpdateData(hash, Params.START_TIME, ref startTime);
        }

        public void Clear()
        {
            streak = 0;
            status = ChestStatus.unavailable;
            startTime = 0;
        }

        public struct Params {
            public const string STREAK = "streak";
            public const string CHEST_STATUS = "chest_status";
            /// <summary>
            /// The start time comes from the "timestamp" key.
            /// </summary>
            public const string START_TIME = "timestamp";
        }
    }
}
