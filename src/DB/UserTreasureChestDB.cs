/*
 * Tracks personal treasure chests in two levels, first by owner uid and then by chest type, so
 * each owner has at most one entry per type. UpdateDatas passes each row to Update, which creates
 * the owner's map and the chest entry as needed. Update then lets UserTreasureChestData.Decode
 * apply the row and raises onDataChanged with the chest when Decode accepts it. RemoveDatas
 * deletes chests named by uid and type and raises the same event with the removed entry, so a
 * listener sees removals and updates through one event and can tell them apart by looking the
 * chest up again.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The personal treasure chests (rows {"uid", "type", "is_send", "expire_time"}), by owner and
    /// chest config.
    /// </summary>
    public class UserTreasureChestDB
    {
        public const string KEY = "user_treasure_chest";

        private readonly Dictionary<long, Dictionary<int, UserTreasureChestData>> _datas = new Dictionary<long, Dictionary<int, UserTreasureChestData>>();

        public event System.Action<UserTreasureChestData> onDataChanged;

        public List<UserTreasureChestData> GetAllUserChest(long uid)
        {
            // Always a new list, empty when the owner has no chests, so callers may change it
            // without touching the stored maps.
            List<UserTreasureChestData> result = new List<UserTreasureChestData>();
            Dictionary<int, UserTreasureChestData> chests;
            if (_datas.TryGetValue(uid, out chests))
                result.AddRange(chests.Values);
            return result;
        }

        /// <summary>
        /// How many of the player's chests can still be sent: not sent and not expired.
        /// </summary>
        public int GetAllCanSendUserChest(long uid)
        {
            int count = 0;
            Dictionary<int, UserTreasureChestData> chests;
            if (_datas.TryGetValue(uid, out chests))
            {
                foreach (var chest in chests.Values)
                {
                    // Counts chests with AlreadySend and Expired both false; the count is 0 when
                    // the owner is unknown.
                    if (!chest.AlreadySend && !chest.Expired)
                        count++;
                }
            }
            return count;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                return false;
            long uid = 0;
            int type = 0;
            DatabaseTools.UpdateData(hash, "uid", ref uid);
            DatabaseTools.UpdateData(hash, "type", ref type);
            // Rows with uid 0 are rejected, but type 0 is accepted as a normal key.
            if (uid == 0)
                return false;

            Dictionary<int, UserTreasureChestData> chests;
            if (!_datas.TryGetValue(uid, out chests))
            {
                chests = new Dictionary<int, UserTreasureChestData>();
                _datas.Add(uid, chests);
            }
            UserTreasureChestData data;
            if (!chests.TryGetValue(type, out data))
            {
                data = new UserTreasureChestData();
                chests.Add(type, data);
            }
            // The chest entry exists before Decode runs; onDataChanged fires only when Decode
            // returns true.
            if (!data.Decode(hash, updateTime))
                return false;
            if (onDataChanged != null)
                onDataChanged(data);
            return true;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        /// <summary>
        /// Removes chests given as {"uid", "type"}.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable hash = rows[i] as Hashtable;
                long uid = 0;
                int type = 0;
                // Rows without a uid are skipped; the type is read separately.
                if (hash == null || !DatabaseTools.UpdateData(hash, "uid", ref uid))
                    continue;
                DatabaseTools.UpdateData(hash, "type", ref type);
                Dictionary<int, UserTreasureChestData> chests;
                UserTreasureChestData data;
                // Skips an unknown owner or type, and chests whose CheckUpdateTime rejects this
                // updateTime.
                if (!_datas.TryGetValue(uid, out chests) || !chests.TryGetValue(type, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                // The owner's inner map stays even when its last chest goes, so GetAllUserChest
                // then returns an empty list.
                chests.Remove(type);
                if (onDataChanged != null)
                    onDataChanged(data);
            }
        }
    }
}
