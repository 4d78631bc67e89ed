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

        /// <summary>
        /// The number of troops of every kind, counted when decoded (a copy takes its source's).
        /// </summary>
        public int totalCount;

        public bool Decode(object orgData)
        {
            Hashtable data;
            if (!BaseData.CheckAndParseOrgData(orgData, out data))
                return false;
            troops = new Dictionary<string, Unit>();
            totalCount = 0;
            foreach (DictionaryEntry entry in data)
            {
                int count = 0;
                if (entry.Value == null || !int.TryParse(entry.Value.ToString(), out count) || count <= 0)
                    continue;
                troops[entry.Key.ToString()] = new Unit(entry.Key.ToString(), count);
                totalCount += count;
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
