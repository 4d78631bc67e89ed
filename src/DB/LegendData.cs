using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A legend a player has recruited in the hero altar (rows {"uid", "legend_id", "level", "xp",
    /// "power", "status", "skills"}), one of each legend: its level and experience, its power,
    /// what it is doing (LEGEND_STATUS) and the skills it has learned.
    /// </summary>
    public class LegendData : BaseData
    {
        public long uid;

        /// <summary>
        /// Internal id of the legend's config (LegendInfo).
        /// </summary>
        public int LegendID;

        public int Level;
        public long Xp;
        public long Power;

        /// <summary>
        /// A LEGEND_STATUS value.
        /// </summary>
        public int Status;

        /// <summary>
        /// Internal ids of the learned skills (LegendSkillInfo).
        /// </summary>
        public int[] Skills;

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            changed |= DatabaseTools.UpdateData(data, "legend_id", ref LegendID);
            changed |= DatabaseTools.UpdateData(data, "level", ref Level);
            changed |= DatabaseTools.UpdateData(data, "xp", ref Xp);
            changed |= DatabaseTools.UpdateData(data, "power", ref Power);
            changed |= DatabaseTools.UpdateData(data, "status", ref Status);
            List<int> skills = null;
            if (DatabaseTools.UpdateData(data, "skills", ref skills))
            {
                Skills = skills.ToArray();
                changed = true;
            }
            return changed;
        }
    }
}
