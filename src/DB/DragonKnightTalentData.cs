using System.Collections;

namespace DB
{
    /// <summary>
    /// A talent level a dragon knight has learned (rows {"uid", "talent_id"}): each learned level
    /// of a talent tree node is a row of its own, so owning a higher level owns the lower ones
    /// too.
    /// </summary>
    public class DragonKnightTalentData : BaseData
    {
        public long uid;

        /// <summary>
        /// Internal id of the talent level (DragonKnightTalentInfo).
        /// </summary>
        public int talentId;

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            changed |= DatabaseTools.UpdateData(data, "talent_id", ref talentId);
            return changed;
        }
    }
}
