/*
 * Shows a dragon icon and its skill icons for a war report. Init hides the object when data or
 * level is missing. Otherwise it builds the dragon icon from tendency and level, and one IconData
 * for each skill entry that is not 0. Each skill icon shows the main-info level, a "+1" class
 * bonus when the artifact matches the skill's type, and a star count taken from the parallel
 * skill_star list. The finished list is fed to skillList.
 */
using System.Collections.Generic;
using UI;

public class DragonSkillForWarReportComponent : ComponentRenderBase {
    public Icon dragon;
    public IconListComponent skillList;

    public override void Init()
    {
        base.Init();
        DragonSkillForWarReportComponentData d = this.data as DragonSkillForWarReportComponentData;
        if (d == null || d.level == null)
        {
            base.gameObject.SetActive(false);
            return;
        }

        dragon.FeedData(new IconData(DragonUtils.GetDragonIconPath(int.Parse(d.tendency), int.Parse(d.level)), new bool[] {d.level != null }, d.level));

        List<IconData> iconList = new List<IconData>();
        if (d.skill != null)
        {
            for (int i = 0; i < d.skill.Count; ++i)
            {
                string skillGroupStr = d.skill[i].ToString();
                int star = 0;
                // skill_star is matched to skill by index; a missing or unparsable entry leaves
                // star at 0.
                if (d.skill_star != null && i < d.skill_star.Count)
                {
                    int.TryParse(d.skill_star[i], out star);
                }

                // A skill value of 0 marks a locked slot and gets no icon.
                if (int.Parse(skillGroupStr) == 0)
                {//slot lock
                    continue;
                }
                else
                {
                    ConfigDragonSkillMainInfo mainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(int.Parse(skillGroupStr));
                    ConfigDragonSkillGroupInfo info = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(mainInfo.group_id);

                    //artifact
                    ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(d.artifact);
                    string addClass = string.Empty;
                    // Only skills with learn_method 0 can get a bonus. A light_wand artifact
                    // raises LIGHT skills and any other artifact raises DARK skills, so light_wand
                    // with a LIGHT skill gives "+1".
                    if (artifactInfo != null && info.learn_method == 0)
                    {
                        int extraClass = 0;
                        if (artifactInfo.activeEffect == "light_wand")
                        {
                            extraClass = (info.type == ConfigDragonSkillGroupInfo.LIGHT ? 1 : 0);
                        }
                        else
                        {
                            extraClass = info.type == ConfigDragonSkillGroupInfo.DARK ? 1 : 0;
                        }
                        if (extraClass > 0)
                            addClass = "+" + extraClass;
                    }

                    // The star marker shows only when star is above 0; the texts are the level (or
                    // "0"), the bonus and the star count.
                    bool[] show = new bool[] { star > 0 };
                    string[] texts = new string[] { mainInfo.level > 0 ? mainInfo.level.ToString() : "0", addClass, star.ToString() };
                    IconData iconData = new IconData(info.IconPath, show, texts);
                    iconList.Add(iconData);
                }
            }
        }

        IconListComponentData listData = new IconListComponentData(iconList);
        skillList.FeedData(listData);
    }
}

/// <summary>
/// War-report dragon data; skill and skill_star are parallel lists of numeric strings.
/// </summary>
public class DragonSkillForWarReportComponentData : IComponentData
{
    public string level;
    public string tendency;
    public int artifact;
    public List<string> skill;
    public List<string> skill_star;
}
