using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DB
{
    /// <summary>
    /// A city's troops as the server sends them: {"&lt;unit id&gt;": count, ...}, traps included.
    /// The totals are worked out from the unit table on each decode: troops and traps counted
    /// apart, the food upkeep per hour and the load of the troops.
    /// </summary>
    public class CityTroopsInfo
    {
        public Dictionary<string, int> troops = new Dictionary<string, int>();
        public long totalTroopsCount;
        public long totalTrapsCount;
        public float totalUpkeep;
        public long totalLoad;

        public bool Decode(object orgData)
        {
            Hashtable data;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
                return false;
            troops.Clear();
            foreach (DictionaryEntry entry in data)
            {
                double count;
                if (entry.Value != null && double.TryParse(System.Convert.ToString(entry.Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out count) && count > 0)
                    troops[entry.Key.ToString()] = (int)count;
            }
            CountTotals();
            return true;
        }

        public int GetTroopsCount(string unitId)
        {
            int count;
            if (unitId != null && troops.TryGetValue(unitId, out count))
                return count;
            return 0;
        }

        private void CountTotals()
        {
            totalTroopsCount = 0;
            totalTrapsCount = 0;
            totalUpkeep = 0f;
            totalLoad = 0;
            foreach (KeyValuePair<string, int> pair in troops)
            {
                Unit_StatisticsInfo unit = ConfigManager.inst.DB_Unit_Statistics.GetData(pair.Key);
                if (unit == null)
                    continue;
                if (unit.GetUnitType() == TroopType.class_trap)
                {
                    totalTrapsCount += pair.Value;
                    continue;
                }
                totalTroopsCount += pair.Value;
                totalUpkeep += unit.Upkeep * pair.Value;
                totalLoad += Unit.GatherCapacity(unit, pair.Value, 0);
            }
        }
    }
}
