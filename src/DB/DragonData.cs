using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DB
{
    /// <summary>
    /// A player's dragon (rows {"uid", "name", "level", "xp", "tendency", "light_point",
    /// "dark_point", "march_id", "skills", "skill_star", "skill_cost", "benefits"}), kept by its
    /// owner's uid: its level and experience, its tendency between light and dark, the light and
    /// dark points it can spend on skills, the march it is out with, the skills set on its bar for
    /// each kind of march, the stars of its enhanced skill groups and the benefits it gives.
    /// </summary>
    public class DragonData : BaseData
    {
        /// <summary>
        /// Where the dragon stands between light and dark (the server sends the number): pure and
        /// shine are its light forms, swift and ferocious its dark ones.
        /// </summary>
        public enum Tendency
        {
            normal,
            pure,
            shine,
            swift,
            ferocious,
            outside,
        }

        /// <summary>
        /// The dragon's benefits by kind of march ("attack", "defend", "attack_monster",
        /// "gather"), each benefit internal id to its value.
        /// </summary>
        public class DragonBenfitsInfo
        {
            public Dictionary<string, Dictionary<int, float>> datas = new Dictionary<string, Dictionary<int, float>>();

            /// <summary>
            /// The benefit's value summed over every kind of march.
            /// </summary>
            public float GetBenefit(int benefitId)
            {
                float result = 0;
                foreach (Dictionary<int, float> values in datas.Values)
                {
                    float value;
                    if (values != null && values.TryGetValue(benefitId, out value))
                        result += value;
                }
                return result;
            }

            public void Decode(Hashtable data)
            {
                datas.Clear();
                if (data == null)
                    return;
                foreach (DictionaryEntry entry in data)
                {
                    Dictionary<int, float> values = new Dictionary<int, float>();
                    Hashtable benefits = entry.Value as Hashtable;
                    if (benefits != null)
                    {
                        foreach (DictionaryEntry benefit in benefits)
                        {
                            int id;
                            float value;
                            if (benefit.Value != null && int.TryParse(benefit.Key.ToString(), out id)
                                && float.TryParse(benefit.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                                values[id] = value;
                        }
                    }
                    datas[entry.Key.ToString()] = values;
                }
            }
        }

        /// <summary>
        /// The skills set on the dragon's bars, by kind of march ("attack", "defend",
        /// "attack_monster", "gather"): skill internal ids slot by slot, 0 for an empty slot.
        /// </summary>
        public class DragonSkillInfo
        {
            public Dictionary<string, List<int>> datas = new Dictionary<string, List<int>>();

            /// <summary>
            /// The bar of a kind of march, or null when the dragon has none.
            /// </summary>
            public List<int> GetSkillBar(string usability)
            {
                List<int> bar;
                if (usability != null && datas.TryGetValue(usability, out bar))
                    return bar;
                return null;
            }

            public bool IsSetupSkill(string usability, int skillId)
            {
                List<int> bar = GetSkillBar(usability);
                return skillId != 0 && bar != null && bar.Contains(skillId);
            }

            /// <summary>
            /// Whether the skill is set on any bar.
            /// </summary>
            public bool IsSetupSkill(int skillId)
            {
                if (skillId == 0)
                    return false;
                foreach (List<int> bar in datas.Values)
                {
                    if (bar != null && bar.Contains(skillId))
                        return true;
                }
                return false;
            }

            public void Decode(Hashtable data)
            {
                datas.Clear();
                if (data == null)
                    return;
                foreach (DictionaryEntry entry in data)
                {
                    List<int> bar = new List<int>();
                    ArrayList ids = entry.Value as ArrayList;
                    if (ids != null)
                    {
                        for (int i = 0; i < ids.Count; i++)
                        {
                            int id = 0;
                            if (ids[i] != null)
                                int.TryParse(ids[i].ToString(), out id);
                            bar.Add(id);
                        }
                    }
                    datas[entry.Key.ToString()] = bar;
                }
            }
        }

        /// <summary>
        /// The light and dark points the dragon has spent on skills.
        /// </summary>
        public class DragonSkillCost
        {
            public long Light;
            public long Dark;

            /// <summary>
            /// The dark share of the points spent (0 all light, 1 all dark); even at 0.5 before
            /// anything is spent.
            /// </summary>
            public float Dark_Progress
            {
                get
                {
                    long total = Light + Dark;
                    return total <= 0 ? 0.5f : Dark / (float)total;
                }
            }

            public bool Decode(Hashtable data)
            {
                bool changed = false;
                changed |= DatabaseTools.UpdateData(data, "light", ref Light);
                changed |= DatabaseTools.UpdateData(data, "dark", ref Dark);
                return changed;
            }
        }

        public long Uid;
        public string Name;
        public int Level;
        public long Xp;
        public Tendency tendency = Tendency.normal;
        public int LightPoint;
        public int DarkPoint;

        /// <summary>
        /// The march the dragon is out with; 0 while it is home.
        /// </summary>
        public long MarchId;

        public DragonSkillInfo Skills = new DragonSkillInfo();
        public DragonBenfitsInfo benefits = new DragonBenfitsInfo();
        public DragonSkillCost Skill_cost = new DragonSkillCost();

        /// <summary>
        /// Stars of the enhanced skill groups, by group internal id.
        /// </summary>
        private readonly Dictionary<int, int> _skillStars = new Dictionary<int, int>();

        public int GetSkillGroupStarLevel(int groupId)
        {
            int star;
            return _skillStars.TryGetValue(groupId, out star) ? star : 0;
        }

        /// <summary>
        /// The stars of the group the skill belongs to; 0 for a skill no group holds.
        /// </summary>
        public int GetSkillGroupStarLevelBySkillId(long skillId)
        {
            ConfigDragonSkillGroupInfo group = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupBySkillId((int)skillId);
            return group == null ? 0 : GetSkillGroupStarLevel(group.internalId);
        }

        /// <summary>
        /// Whether any skill group has a star, so an enhancement can be reset.
        /// </summary>
        public bool HaveSkillGroupEnhanced()
        {
            foreach (int star in _skillStars.Values)
            {
                if (star > 0)
                    return true;
            }
            return false;
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref Uid);
            changed |= DatabaseTools.UpdateData(data, "name", ref Name);
            changed |= DatabaseTools.UpdateData(data, "level", ref Level);
            changed |= DatabaseTools.UpdateData(data, "xp", ref Xp);
            changed |= DatabaseTools.UpdateData(data, "tendency", ref tendency);
            changed |= DatabaseTools.UpdateData(data, "light_point", ref LightPoint);
            changed |= DatabaseTools.UpdateData(data, "dark_point", ref DarkPoint);
            changed |= DatabaseTools.UpdateData(data, "march_id", ref MarchId);
            Hashtable hash;
            if (DatabaseTools.CheckAndParseOrgData(data["skills"], out hash))
            {
                Skills.Decode(hash);
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["skill_star"], out hash))
            {
                _skillStars.Clear();
                foreach (DictionaryEntry entry in hash)
                {
                    int groupId, star;
                    if (entry.Value != null && int.TryParse(entry.Key.ToString(), out groupId) && int.TryParse(entry.Value.ToString(), out star))
                        _skillStars[groupId] = star;
                }
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["skill_cost"], out hash))
                changed |= Skill_cost.Decode(hash);
            if (DatabaseTools.CheckAndParseOrgData(data["benefits"], out hash))
            {
                benefits.Decode(hash);
                changed = true;
            }
            return changed;
        }
    }
}
