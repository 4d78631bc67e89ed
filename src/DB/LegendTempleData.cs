using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DB
{
    /// <summary>
    /// A player's hero summoning at the temple (rows {"uid", "special_summon_count", "free_cd"}):
    /// how many rare summons were made, and for each kind of summon until when its free summon
    /// cools down (server seconds).
    /// </summary>
    public class LegendTempleData : BaseData
    {
        public long uid;
        public int SpecialSummonCount;

        /// <summary>
        /// Kind of summon to the end of its free summon's cooldown.
        /// </summary>
        public Dictionary<string, long> FreeCD = new Dictionary<string, long>();

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            changed |= DatabaseTools.UpdateData(data, "special_summon_count", ref SpecialSummonCount);
            Hashtable hash;
            if (DatabaseTools.CheckAndParseOrgData(data["free_cd"], out hash))
            {
                FreeCD.Clear();
                foreach (DictionaryEntry entry in hash)
                {
                    double time;
                    if (entry.Value != null && double.TryParse(entry.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out time))
                        FreeCD[entry.Key.ToString()] = (long)time;
                }
                changed = true;
            }
            return changed;
        }
    }
}
