/*
 * Keeps one value, chestUpdateTime, taken from the user_timer_chest rows that belong to the
 * current player. Rows of other players are parsed and then dropped.
 */
using System.Collections;

namespace DB
{
    /// <summary>
    /// When the player's timer chest is ready next (rows of "user_timer_chest":
    /// {"uid", "time_chest_update_time"}), in server seconds.
    /// </summary>
    public class LocalTimerChestDB
    {
        public const string KEY = "user_timer_chest";

        /// <summary>
        /// Set only by Update, and only from the current player's row; it keeps its last value
        /// until another such row arrives.
        /// </summary>
        public int chestUpdateTime;

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long uid = 0;
            DatabaseTools.UpdateData(hash, "uid", ref uid);
            // Rows are matched against PlayerData.inst.uid at the moment they arrive, so the
            // player's uid must already be known.
            if (uid != PlayerData.inst.uid)
                return false;
            return DatabaseTools.UpdateData(hash, "time_chest_update_time", ref chestUpdateTime);
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }
    }
}
