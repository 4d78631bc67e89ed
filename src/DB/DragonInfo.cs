using System.Collections;

namespace DB
{
    /// <summary>
    /// The dragon a march, a report or a battle show carries (the "dragon" of their data:
    /// {"level", "tendency"}); level 0 means no dragon goes with it.
    /// </summary>
    public class DragonInfo
    {
        public int level;
        public DragonData.Tendency tendency = DragonData.Tendency.normal;

        public bool isDragonIn
        {
            get { return level > 0; }
        }

        /// <summary>
        /// Reads the dragon from a Hashtable or its JSON text; other data leaves it unchanged.
        /// </summary>
        public bool Decode(object orgData)
        {
            Hashtable data;
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out data))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "level", ref level);
            changed |= DatabaseTools.UpdateData(data, "tendency", ref tendency);
            return changed;
        }
    }
}
