/*
 * Turns dragon records into asset paths, view data and skill icon lists, reading config tables and
 * the player database. A tendency becomes a skill ID through config, and that ID becomes an index
 * into a fixed five-entry array. Model paths come from the level's age and a per-character
 * postfix, with a fixed fallback path. GetSkillIconData walks a dragon's skill bar and builds one
 * icon per filled slot.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Object = UnityEngine.Object;
using UnityEngine;

public static class DragonUtils
{
    /// <summary>
    /// Ordered from darkest to lightest; the middle entry is the fallback index used by
    /// GetDragonTendencySkillIDIndex.
    /// </summary>
    public static readonly string[] DRAGON_TENDENCY_SKILL_IDS = new[]
    {
        "dark_2",
        "dark_1",
        "normal",
        "light_1",
        "light_2",
    };

    public static string GetDragonTendencySkillID(DB.DragonData dragonData)
    {
        int index = GetDragonTendencySkillIDIndex(dragonData);
        return DRAGON_TENDENCY_SKILL_IDS[index];
    }

    public static int GetDragonTendencySkillCount()
    {
        return DRAGON_TENDENCY_SKILL_IDS.Length;
    }

    public static int GetDragonTendencySkillIDIndex(DB.DragonData dragonData)
    {
        string tendencySkillID = ConfigManager.inst.DB_ConfigDragonTendencyBoost.GetTendencySkillID(dragonData.tendency);
        for (int i = 0; i < DRAGON_TENDENCY_SKILL_IDS.Length; i++)
        {
            if (tendencySkillID == DRAGON_TENDENCY_SKILL_IDS[i])
            {
                return i;
            }
        }
        // Any skill ID missing from the array, null included, maps to index 2, the "normal" entry.
        return 2;
    }

    /// <summary>
    /// 正式资源
    /// </summary>
    public static string GetDragonModelPath(int character, int level, int lodLevel = 0)
    {
        string postfix = null;
        // Example: age 2 and postfix "abc" give Prefab/Dragon/dragon/lv2/dragon_lv2_abc, with
        // "_high" appended when lodLevel is above zero.
        DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(level);
        if (info != null)
        {
            int age = info.age;
            if (DragonConstants.DragonPostfixDict.TryGetValue(character, out postfix))
            {
                string path = string.Format("Prefab/Dragon/dragon/lv{0}/dragon_lv{0}_{1}", age, postfix);
                if(lodLevel > 0)
                    path += "_high";
                return path;
            }
        }
        // Reached when the level has no config entry or the character has no postfix; no lodLevel
        // suffix is added.
        return "Prefab/Dragon/dragon/dragon_lv3_green";
    }

    public static Color GetDragonColor(int character, int level)
    {
        return Color.black;
    }

    public static string GetDragonImagePath(int character, int level)
    {
        return "missing";
    }

    public static string GetDragonIconPath(int character, int level)
    {
        DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(level);
        // The portrait depends only on the age of the level's config entry; the character argument
        // is not used.
        return "Texture/Dragon/icon_dragon_portrait_" + info.age;
    }

    public static DragonViewData GetDragonViewData(int character, int level, int lodLevel = 0)
    {
        return new DragonViewData()
        {
            mainAsset = GetDragonModelPath(character, level, lodLevel),
            color = GetDragonColor(character, level),
        };
    }

    public static DragonViewData GetDragonViewData(DB.DragonData data, int lodLevel = 0)
    {
        if(data == null)
            return null;
        // The tendency value goes in as the character argument, so the model postfix is looked up
        // by tendency.
        return GetDragonViewData((int)data.tendency, data.Level, lodLevel);
    }

    /// <summary>
    /// 获取技能icons
    /// </summary>
    /// <returns>The skill icon.</returns>
    /// <param name="skillType">Skill type.</param>
    /// <param name="dragonId">Dragon id.</param>
    /// <param name="useArtifact">Use artifact.</param>
    public static List<IconData> GetSkillIconData(string skillType, long dragonId, bool useArtifact = true)
    {
        List<IconData> icons = new List<IconData>();
        DB.DragonData dragonData = DB.DBManager.inst.DB_Dragon.Get(dragonId);
        if (dragonData == null)
        {
            return icons;
        }
        // The bar lists skill IDs for the given skillType; a 0 marks an empty slot, which gets no
        // icon.
        List<int> skillBar = dragonData.Skills.GetSkillBar(skillType);
        if (skillBar == null)
        {
            return icons;
        }
        for (int i = 0; i < skillBar.Count; i++)
        {
            if (skillBar[i] == 0)
            {
                continue;
            }

            ConfigDragonSkillMainInfo _skillDetails = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(skillBar[i]);
            ConfigDragonSkillGroupInfo _skillGroup = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupBySkillId(skillBar[i]);

            string strExtarLevel = string.Empty;
            if (useArtifact)
            {
                var extarLevel =
                    DB.DBManager.inst.DB_Artifact.GetExtarLevel(dragonData.Uid, _skillGroup.internalId);
                // A positive artifact bonus shows as "+N"; zero or less leaves the label empty.
                strExtarLevel = extarLevel > 0 ? "+" + extarLevel : string.Empty;
            }
            string iconPath = _skillGroup.IconPath;
            
            int star = dragonData.GetSkillGroupStarLevel(_skillGroup.internalId);
            
            // The one flag says whether the group has any star level; the texts are skill level,
            // artifact label and star count. Example: level 3, bonus 2, star 0 gives "3", "+2",
            // "0" and flag false.
            IconData skillIcon = new IconData(iconPath, new[] {star > 0  }, new [] { _skillDetails.level.ToString(), strExtarLevel,star.ToString()});
            icons.Add(skillIcon);
        }

        return icons;
    }
}
