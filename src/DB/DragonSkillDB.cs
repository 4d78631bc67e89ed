using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The dragon skills the players have learned (rows {"uid", "skill_id"}, one a learned skill
    /// level), by owner uid. Removal takes the same rows (a reset of the skills).
    /// </summary>
    public class DragonSkillDB
    {
        public const string KEY = "user_dragon_skill";

        private readonly Dictionary<long, List<long>> _skills = new Dictionary<long, List<long>>();
        private readonly Dictionary<long, long> _updateTimes = new Dictionary<long, long>();

        /// <summary>
        /// Raised with the uid whose learned skills changed.
        /// </summary>
        public event System.Action<long> onDataChanged;

        /// <summary>
        /// The skills of the group the player has learned, or null when none.
        /// </summary>
        public List<long> GetSkillDataByGroupId(int groupId)
        {
            List<long> learned;
            if (!_skills.TryGetValue(PlayerData.inst.uid, out learned))
                return null;
            List<long> result = null;
            for (int i = 0; i < learned.Count; i++)
            {
                ConfigDragonSkillMainInfo info = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo((int)learned[i]);
                if (info == null || info.group_id != groupId)
                    continue;
                if (result == null)
                    result = new List<long>();
                result.Add(learned[i]);
            }
            return result;
        }

        /// <summary>
        /// The skill groups of a type (light or dark) the player has learned a skill of and can
        /// set on the bar of a kind of march, in the groups' order.
        /// </summary>
        public List<ConfigDragonSkillGroupInfo> GetLearnedDragonSkillGroupsByTypeAndUsability(string type, string usability)
        {
            List<ConfigDragonSkillGroupInfo> groups = type == ConfigDragonSkillGroupInfo.DARK
                ? ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDarkDragonSkillGroupInfo()
                : ConfigManager.inst.DB_ConfigDragonSkillGroup.GetLightDragonSkillGroupInfo();
            List<ConfigDragonSkillGroupInfo> result = new List<ConfigDragonSkillGroupInfo>();
            for (int i = 0; i < groups.Count; i++)
            {
                List<long> learned = GetSkillDataByGroupId(groups[i].internalId);
                if (learned != null && learned.Count > 0 && groups[i].CanBeUsedAs(usability))
                    result.Add(groups[i]);
            }
            return result;
        }

        /// <summary>
        /// A reset gives the points back only when the player has learned a skill.
        /// </summary>
        public bool CanResetAllSKill()
        {
            List<long> learned;
            return _skills.TryGetValue(PlayerData.inst.uid, out learned) && learned.Count > 0;
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            Apply(orgDatas, updateTime, true);
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            Apply(orgDatas, updateTime, false);
        }

        private void Apply(object orgDatas, long updateTime, bool add)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            HashSet<long> changed = new HashSet<long>();
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row;
                long uid = 0, skillId = 0;
                if (!DatabaseTools.CheckAndParseOrgData(rows[i], out row) || !DatabaseTools.UpdateData(row, "uid", ref uid)
                    || !DatabaseTools.UpdateData(row, "skill_id", ref skillId))
                    continue;
                long lastTime;
                if (_updateTimes.TryGetValue(uid, out lastTime) && updateTime < lastTime)
                    continue;
                _updateTimes[uid] = updateTime;
                List<long> learned;
                if (!_skills.TryGetValue(uid, out learned))
                {
                    learned = new List<long>();
                    _skills.Add(uid, learned);
                }
                if (add ? !learned.Contains(skillId) : learned.Contains(skillId))
                {
                    if (add)
                        learned.Add(skillId);
                    else
                        learned.Remove(skillId);
                    changed.Add(uid);
                }
            }
            if (onDataChanged == null)
                return;
            foreach (long uid in changed)
                onDataChanged(uid);
        }
    }
}
