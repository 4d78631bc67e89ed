/*
 * Keeps the player's counters by name. Update creates or refreshes a StatsData from a row.
 * RemoveDatas drops counters whose stored update time passes CheckUpdateTime. Both report the name
 * through onDataChanged, so a listener calls Get and finds null after a removal.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The player's counters (rows {"uid", "name", "value", "mtime"}), by name.
    /// </summary>
    public class StatsDB
    {
        public const string KEY = "user_stats";

        private readonly Dictionary<string, StatsData> _datas = new Dictionary<string, StatsData>();

        /// <summary>
        /// Raised with the name of the counter that changed.
        /// </summary>
        public event System.Action<string> onDataChanged;

        public StatsData Get(string name)
        {
            StatsData data;
            // The null check comes first because Dictionary.TryGetValue throws on a null key.
            return name != null && _datas.TryGetValue(name, out data) ? data : null;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            // A row without a name column is rejected before any entry is created.
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || hash["name"] == null)
                return false;
            // The key is the string form of the name column, so a numeric name 5 is stored under
            // "5".
            string name = hash["name"].ToString();
            StatsData data;
            if (!_datas.TryGetValue(name, out data))
            {
                data = new StatsData();
                _datas.Add(name, data);
            }
            if (!data.Decode(hash, updateTime))
                return false;
            if (onDataChanged != null)
                onDataChanged(name);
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
        /// Removes counters by name.
        /// </summary>
        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList names = orgDatas as ArrayList;
            if (names == null)
                return;
            for (int i = 0; i < names.Count; i++)
            {
                // Entries that are not strings become null through as string and are skipped, as
                // are unknown and stale names.
                string name = names[i] as string;
                StatsData data;
                if (name == null || !_datas.TryGetValue(name, out data) || !data.CheckUpdateTime(updateTime))
                    continue;
                _datas.Remove(name);
                if (onDataChanged != null)
                    onDataChanged(name);
            }
        }
    }
}
