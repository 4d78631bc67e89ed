using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// A player's lord (rows {"uid", "level", "xp", "spirit", "spirit_recover_time",
    /// "skill_points", "equip_switch_index", "equipments", "artifacts", "artifacts_limited"}): its
    /// level and experience, the stamina (spirit) it fights monsters with and when that next
    /// recovers, the skill points it can spend on talents, what it wears, and the kingdom
    /// artifacts and the bought limited artifacts in its artifact slots.
    /// </summary>
    public class HeroData : BaseData
    {
        public long uid;
        public int level;
        public long xp;
        public int spirit;
        public long spirit_recover_time;
        public int skill_points;

        /// <summary>
        /// The equipment set the lord wears now.
        /// </summary>
        public int EquipSwitchIndex;

        public HeroEquipments equipments = new HeroEquipments();

        /// <summary>
        /// Artifact slot to the internal id of the kingdom artifact in it.
        /// </summary>
        public Dictionary<int, int> Artifacts = new Dictionary<int, int>();

        /// <summary>
        /// Artifact slot to the purchase index of the bought limited artifact in it.
        /// </summary>
        public Dictionary<int, int> ArtifactsLimited = new Dictionary<int, int>();

        /// <summary>
        /// The artifact in a slot as its kingdom has it; null for an empty slot.
        /// </summary>
        public ArtifactData GetArtifactBySlotIndex(int slot)
        {
            int artifactId;
            if (!Artifacts.TryGetValue(slot, out artifactId) || artifactId == 0)
                return null;
            return DBManager.inst.DB_Artifact.Get(PlayerData.inst.userData.world_id, artifactId);
        }

        public bool IsArtifactEquiped(int artifactId)
        {
            return artifactId != 0 && Artifacts.ContainsValue(artifactId);
        }

        /// <summary>
        /// Whether the bought artifact is in a slot; -1 asks whether any bought artifact is.
        /// </summary>
        public bool IsArtifactLimitedEquiped(int purchasedIndex)
        {
            if (purchasedIndex == -1)
                return ArtifactsLimited.Count > 0;
            return ArtifactsLimited.ContainsValue(purchasedIndex);
        }

        /// <summary>
        /// The purchase index of the bought artifact in a slot, -1 when none is.
        /// </summary>
        public int GetEquippedArtifactLimitedBuyIndex()
        {
            foreach (int purchasedIndex in ArtifactsLimited.Values)
                return purchasedIndex;
            return -1;
        }

        public bool Decode(Hashtable data, long updateTime)
        {
            if (data == null || !CheckAndResetUpdateTime(updateTime))
                return false;
            bool changed = false;
            changed |= DatabaseTools.UpdateData(data, "uid", ref uid);
            changed |= DatabaseTools.UpdateData(data, "level", ref level);
            changed |= DatabaseTools.UpdateData(data, "xp", ref xp);
            changed |= DatabaseTools.UpdateData(data, "spirit", ref spirit);
            changed |= DatabaseTools.UpdateData(data, "spirit_recover_time", ref spirit_recover_time);
            changed |= DatabaseTools.UpdateData(data, "skill_points", ref skill_points);
            changed |= DatabaseTools.UpdateData(data, "equip_switch_index", ref EquipSwitchIndex);
            Hashtable hash;
            if (DatabaseTools.CheckAndParseOrgData(data["equipments"], out hash))
            {
                equipments.Decode(hash);
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["artifacts"], out hash))
            {
                DecodeSlots(hash, Artifacts);
                changed = true;
            }
            if (DatabaseTools.CheckAndParseOrgData(data["artifacts_limited"], out hash))
            {
                DecodeSlots(hash, ArtifactsLimited);
                changed = true;
            }
            return changed;
        }

        private static void DecodeSlots(Hashtable data, Dictionary<int, int> slots)
        {
            slots.Clear();
            foreach (DictionaryEntry entry in data)
            {
                int slot, value;
                if (entry.Value != null && int.TryParse(entry.Key.ToString(), out slot) && int.TryParse(entry.Value.ToString(), out value))
                    slots[slot] = value;
            }
        }
    }
}
