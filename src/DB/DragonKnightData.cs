using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace DB
{
    /// <summary>
    /// A player's dragon knight (rows {"uid", "name", "gender", "level", "xp", "talent_point",
    /// "spirit", "bag_amount", "capacity", "forge_job_id", "in_dungeon", "max_dungeon_level",
    /// "dungeon_start_time", "dungeon_end_time", "attributes", "benefits", "equipments",
    /// "active_talents", "uncollected_equipments"}), kept by its owner's uid: its level and
    /// experience, unspent talent points, the stamina (spirit) it explores the dungeon with, its
    /// dungeon bag, its base attributes, its benefits, what it wears and its played talents.
    /// </summary>
    public class DragonKnightData : BaseData
    {
        public long UserId;
        public string Name;
        public DragonKnightGender Gender = DragonKnightGender.Unknown;
        public int Level;
        public long XP;
        public long TalentPoint;

        /// <summary>
        /// Dungeon stamina left; each unsearched room costs some.
        /// </summary>
        public int Spirit;

        /// <summary>
        /// Slots of the dungeon bag and the load it can carry.
        /// </summary>
        public int BagAmount;
        public long Capacity;

        /// <summary>
        /// The job of the equipment being forged; 0 when none.
        /// </summary>
        public long ForgeJobId;

        public bool IsInDungeon;

        /// <summary>
        /// The deepest dungeon level reached; 0 before the first run.
        /// </summary>
        public int MaxDungeonLevel;

        /// <summary>
        /// When the current dungeon run opened and until when the dungeon stays closed after it
        /// (server seconds).
        /// </summary>
        public int LastOpenDungeonTime;
        public int CurrentDungeonEndTime;

        /// <summary>
        /// Benefits by property id (e.g. "prop_dragon_knight_dungeon_stamina_base_value").
        /// </summary>
        public Dictionary<string, float> Benefits = new Dictionary<string, float>();

        public HeroEquipments equipments = new HeroEquipments();
        public DragonKnightActiveTalent activeTalents = new DragonKnightActiveTalent();

        /// <summary>
        /// Item ids of forged equipment not collected yet.
        /// </summary>
        public List<long> UncollectedEquipments = new List<long>();

        /// <summary>
        /// Set when an update raises the level; whoever shows the level-up clears it.
        /// </summary>
        public bool IsLevelUp;

        /// <summary>
        /// Base attributes by short name (DragonKnightAttibute.Type2String, e.g. "str", "hp").
        /// </summary>
        private readonly Dictionary<string, int> _attributes = new Dictionary<string, int>();

        public int GetAttibute(DragonKnightAttibute.Type type)
        {
            int value;
            return _attributes.TryGetValue(DragonKnightAttibute.Type2String(type), out value) ? value : 0;
        }

        public float GetBenefitValue(string propertyId)
        {
            float value;
            return propertyId != null && Benefits.TryGetValue(propertyId, out value) ? value : 0f;
        }

        /// <summary>
        /// A value of the knight: the base value plus the knight's benefit of baseProperty, run
        /// through the benefit calc calcId with the knight's benefits.
        /// </summary>
        public int GetFinalData(string baseProperty, int baseValue, string calcId)
        {
            float value = baseValue + GetBenefitValue(baseProperty);
            return (int)AttributeCalcHelper.Instance.GetFinalData(value, calcId, Benefits);
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            int oldLevel = Level;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref UserId);
            changed |= DatabaseTools.UpdateData(data, "name", ref Name);
            changed |= DatabaseTools.UpdateData(data, "gender", ref Gender);
            changed |= DatabaseTools.UpdateData(data, "level", ref Level);
            changed |= DatabaseTools.UpdateData(data, "xp", ref XP);
            changed |= DatabaseTools.UpdateData(data, "talent_point", ref TalentPoint);
            changed |= DatabaseTools.UpdateData(data, "spirit", ref Spirit);
            changed |= DatabaseTools.UpdateData(data, "bag_amount", ref BagAmount);
            changed |= DatabaseTools.UpdateData(data, "capacity", ref Capacity);
            changed |= DatabaseTools.UpdateData(data, "forge_job_id", ref ForgeJobId);
            changed |= DatabaseTools.UpdateData(data, "in_dungeon", ref IsInDungeon);
            changed |= DatabaseTools.UpdateData(data, "max_dungeon_level", ref MaxDungeonLevel);
            changed |= DatabaseTools.UpdateData(data, "dungeon_start_time", ref LastOpenDungeonTime);
            changed |= DatabaseTools.UpdateData(data, "dungeon_end_time", ref CurrentDungeonEndTime);
            changed |= DatabaseTools.UpdateData(data, "uncollected_equipments", ref UncollectedEquipments);
            Hashtable hash;
            if (DatabaseTools.CheckAndParseOrgData(data["attributes"], out hash))
            {
                _attributes.Clear();
                foreach (DictionaryEntry entry in hash)
                {
                    double value;
                    if (entry.Value != null && double.TryParse(entry.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        _attributes[entry.Key.ToString()] = (int)value;
                }
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["benefits"], out hash))
            {
                Benefits.Clear();
                foreach (DictionaryEntry entry in hash)
                {
                    float value;
                    if (entry.Value != null && float.TryParse(entry.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        Benefits[entry.Key.ToString()] = value;
                }
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["equipments"], out hash))
            {
                equipments.Decode(hash);
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["active_talents"], out hash))
            {
                activeTalents.Decode(hash);
                changed = true;
            }
            if (oldLevel > 0 && Level > oldLevel)
                IsLevelUp = true;
            return changed;
        }
    }
}
