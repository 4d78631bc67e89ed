using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace DB
{
    /// <summary>
    /// The troops of a march or a rally: units by troop id (e.g. "infantry_t1"), decoded from the
    /// server's {"troop id": count} object.
    /// </summary>
    public class TroopsInfo
    {
        public Dictionary<string, Unit> troops = new Dictionary<string, Unit>();

        private int _totalCount = -1;

        /// <summary>
        /// The count set (a copy takes its source's), else the sum of the units.
        /// </summary>
        public int totalCount
        {
            set { _totalCount = value; }
            get
            {
                if (_totalCount >= 0)
                    return _totalCount;
                int total = 0;
                if (troops != null)
                {
                    foreach (var unit in troops.Values)
                        total += unit.Count;
                }
                return total;
            }
        }

        public bool Decode(object orgData)
        {
            Hashtable data;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return false;
            troops = new Dictionary<string, Unit>();
            foreach (DictionaryEntry entry in data)
            {
                int count = 0;
                if (entry.Value == null || !int.TryParse(entry.Value.ToString(), out count) || count <= 0)
                    continue;
                troops[entry.Key.ToString()] = new Unit(entry.Key.ToString(), count);
            }
            return true;
        }

        public string ShowInfo()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(totalCount);
            if (troops != null)
            {
                foreach (var kv in troops)
                    builder.AppendFormat(" {0}:{1}", kv.Key, kv.Value.Count);
            }
            return builder.ToString();
        }
    }
}
