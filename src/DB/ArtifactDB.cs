/*
 * Holds artifact rows by kingdom and artifact, packing both ids into one long key. Update finds or
 * adds the entry before decoding, so a row whose decode fails still leaves an entry behind. No
 * events are raised. RemoveDatas deletes an entry only when the removal is not older than its
 * data. GetExtarLevel reads a hero's worn artifacts and the dragon skill config, and none of the
 * stored rows.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
    /// <summary>
    /// The kingdoms' artifacts as their holders have them (ArtifactData rows), by kingdom and
    /// artifact. Removal takes rows {"world_id", "artifact_id"}.
    /// </summary>
    public class ArtifactDB
    {
        public const string KEY = ArtifactData.Params.KEY;

        private readonly Dictionary<long, ArtifactData> _datas = new Dictionary<long, ArtifactData>();

        /// <summary>
        /// Puts worldId in the high 32 bits and artifactId's bits in the low 32; worldId 3 with
        /// artifactId 7 gives 3 &lt;&lt; 32 | 7 = 12884901895. The uint cast keeps a negative
        /// artifactId from sign-extending over the world bits.
        /// </summary>
        private static long Key(int worldId, int artifactId)
        {
            return ((long)worldId << 32) | (uint)artifactId;
        }

        public ArtifactData Get(int worldId, int artifactId)
        {
            ArtifactData data;
            return _datas.TryGetValue(Key(worldId, artifactId), out data) ? data : null;
        }

        /// <summary>
        /// Gives the same result as Get.
        /// </summary>
        public ArtifactData GetArtifactData(int worldId, int artifactId)
        {
            return Get(worldId, artifactId);
        }

        /// <summary>
        /// The levels the artifacts a lord wears add to a dragon skill group: a light wand adds one
        /// to light groups and a dark wand one to dark groups, for groups learned by level
        /// (learn_method 0).
        /// </summary>
        public int GetExtarLevel(long uid, int skillGroupId)
        {
            HeroData hero = DBManager.inst.DB_hero.Get(uid);
            ConfigDragonSkillGroupInfo group = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(skillGroupId);
            // Returns 0 for an unknown hero, an unknown group, or a group not learned by level.
            if (hero == null || group == null || group.learn_method != 0)
                return 0;
            int extra = 0;
            // Each value in hero.Artifacts is taken as an artifact config id, and ids missing from
            // the config are skipped.
            foreach (int artifactId in hero.Artifacts.Values)
            {
                ArtifactInfo info = ConfigManager.inst.DB_Artifact.Get(artifactId);
                if (info == null)
                    continue;
                // Each matching wand adds one, so two light wands and a light group give 2, while
                // a light wand and a dark group give 0.
                if (info.activeEffect == ArtifactInfo.LIGHT_WAND_EFFECT && group.type == ConfigDragonSkillGroupInfo.LIGHT)
                    extra++;
                else if (info.activeEffect == ArtifactInfo.DARK_WAND_EFFECT && group.type == ConfigDragonSkillGroupInfo.DARK)
                    extra++;
            }
            return extra;
        }

        public bool Update(object orgData, long updateTime)
        {
            Hashtable hash;
            int worldId = 0, artifactId = 0;
            // A row missing either id is rejected, and the || stops at the first failure.
            if (!DatabaseTools.CheckAndParseOrgData(orgData, out hash) || !DatabaseTools.UpdateData(hash, ArtifactData.Params.WORLD_ID, ref worldId)
                || !DatabaseTools.UpdateData(hash, ArtifactData.Params.ARTIFACT_ID, ref artifactId))
                return false;
            long key = Key(worldId, artifactId);
            ArtifactData data;
            if (!_datas.TryGetValue(key, out data))
            {
                // The entry is added before Decode runs, so it stays even when Decode returns
                // false.
                data = new ArtifactData();
                _datas.Add(key, data);
            }
            return data.Decode(hash, updateTime);
        }

        public void UpdateDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
                Update(rows[i], updateTime);
        }

        public void RemoveDatas(object orgDatas, long updateTime)
        {
            ArrayList rows = orgDatas as ArrayList;
            if (rows == null)
                return;
            for (int i = 0; i < rows.Count; i++)
            {
                Hashtable row;
                int worldId = 0, artifactId = 0;
                ArtifactData data;
                if (!DatabaseTools.CheckAndParseOrgData(rows[i], out row) || !DatabaseTools.UpdateData(row, ArtifactData.Params.WORLD_ID, ref worldId)
                    || !DatabaseTools.UpdateData(row, ArtifactData.Params.ARTIFACT_ID, ref artifactId))
                    continue;
                long key = Key(worldId, artifactId);
                // Only an entry whose data is not newer than the removal is deleted, and unknown
                // keys are skipped.
                if (_datas.TryGetValue(key, out data) && data.CheckUpdateTime(updateTime))
                    _datas.Remove(key);
            }
        }
    }
}
