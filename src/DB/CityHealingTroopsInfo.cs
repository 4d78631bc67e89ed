/*
 * Decodes a city's table of troops under healing from raw data into a dictionary keyed by troop
 * id, each entry holding a total and a healing count. CityHealingTroopsInfo.Decode resets its
 * state, decodes every entry through CityHealingTroopInfo.Decode, and keeps running sums of both
 * counts. Lookups by id return zero for unknown ids, and ShowInfo renders the table as indented
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DB
{
    public struct CityHealingTroopsInfo
    {
        public Dictionary<string, CityHealingTroopInfo> healingTroops;

        private long _totalTroopsCount;
        private long _healingTroopsCount;

        public long totalTroopsCount
        {
            get { return _totalTroopsCount; }
        }

        public long healingTroopsCount
        {
            get { return _healingTroopsCount; }
        }

        public void Decode(object orgData)
        {
            if (healingTroops == null)
                healingTroops = new Dictionary<string, CityHealingTroopInfo>();
            // Clearing and zeroing first makes a repeated Decode replace the old table, and a
            // failed parse leaves it empty with zero sums.
            healingTroops.Clear();
            _totalTroopsCount = 0;
            _healingTroopsCount = 0;
            Hashtable data;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return;
            IDictionaryEnumerator enumerator = data.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var info = new CityHealingTroopInfo();
                info.Decode(enumerator.Value);
                healingTroops.Add(enumerator.Key.ToString(), info);
                // Entries {10, 4} and {5, 1} give sums of 15 and 5.
                _totalTroopsCount += info.totalCount;
                _healingTroopsCount += info.healingCount;
            }
        }

        /// <summary>
        /// Needs Decode to have run first so the dictionary exists.
        /// </summary>
        public long GetTotalCount(string troopsId)
        {
            if (healingTroops.ContainsKey(troopsId))
                return healingTroops[troopsId].totalCount;
            return 0;
        }

        public long GetHealingCount(string troopsId)
        {
            if (healingTroops.ContainsKey(troopsId))
                return healingTroops[troopsId].healingCount;
            return 0;
        }

        /// <summary>
        /// With tableCount 2, entry "a" holding 10 and 4 prints "\t\ta : 10:4" and a newline.
        /// </summary>
        public string ShowInfo(int tableCount)
        {
            string indent = string.Empty;
            for (int i =0;i < tableCount;++i)
            {
                indent += "\t";
            }
            string res = string.Empty;
            if (healingTroops != null)
                foreach (string name in healingTroops.Keys)
                {
                    res += indent + name + " : " + healingTroops[name].totalCount + ":" + healingTroops[name].healingCount + "\n";
                }

            return res;
        }
    }

    public struct CityHealingTroopInfo
    {
        public struct Params
        {
            public const string HEALING_TROOP_TOTAL = "total";
            public const string HEALING_TROOP_HEALING = "healing";
        }

        public long totalCount;
        public long healingCount;

        public void Decode(object orgData)
        {
            Hashtable data;
            // If parsing fails the counts keep their prior values, which is zero for a new
            // instance.
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return;
            DatabaseTools.UpdateData(data, Params.HEALING_TROOP_TOTAL, ref totalCount);
            DatabaseTools.UpdateData(data, Params.HEALING_TROOP_HEALING, ref healingCount);
        }
    }
}
