/*
 * Shows a dragon and its skills. Init hides the object when there is no data. When no_dragon
 * parses to 1, a notice replaces the dragon icon, but skill icons are still built. Each skill key
 * is a skill group ID, and its value is a level shown only when above zero. The artifact class
 * bonus and the star lookup are keyed by the same ID.
 */
using System.Collections.Generic;
using UI;
using I2.Loc;

public class DragonWithSkillComponent : ComponentRenderBase {
    public Icon dragon;
    public IconListComponent skillList;
    public UILabel noDragonLabel;

    public override void Init()
    {
        base.Init();
        DragonWithSkillComponentData d = this.data as DragonWithSkillComponentData;
        if (d == null)
        {
            base.gameObject.SetActive(false);
            return;
        }
        // no_dragon must be numeric; any value other than 1 shows the dragon.
        if (int.Parse(d.no_dragon) == 1)//no dragon
        {
            noDragonLabel.gameObject.SetActive(true);
            noDragonLabel.text = Utils.XLAT("mail_scout_report_no_dragon_notice");
            dragon.gameObject.SetActive(false);
        }
        else
        {
            noDragonLabel.gameObject.SetActive(false);
            dragon.gameObject.SetActive(true);
            dragon.FeedData(new IconData(DragonUtils.GetDragonIconPath(int.Parse(d.tendency), int.Parse(d.level)), d.level));
        }
        List<IconData> iconList = new List<IconData>();
        if (d.skill != null)
        {
            // Icons follow the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> skillId in d.skill)
            {
                ConfigDragonSkillGroupInfo info = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(int.Parse(skillId.Key));

                //artifact
                ArtifactInfo artifactInfo = ConfigManager.inst.DB_Artifact.Get(d.artifact);
                string addClass = string.Empty;
                // Same bonus rule: only skills with learn_method 0, LIGHT for light_wand and DARK
                // for any other artifact, giving "+1".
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

                int star = 0;
                // Stars are found by skill key; a missing or unparsable value leaves 0.
                if(d.skill_star != null && d.skill_star.ContainsKey(skillId.Key))
                {
                    int.TryParse(d.skill_star[skillId.Key], out star);
                }
                bool[] show = new bool[] { star > 0 };
                // A level of "0" shows as empty text, and "3" shows as "3".
                IconData iconData = new IconData(info.IconPath, show, int.Parse(skillId.Value) > 0 ? skillId.Value.ToString() : string.Empty, addClass, star.ToString());
                iconList.Add(iconData);
            }
        }

        IconListComponentData listData = new IconListComponentData(iconList);
        skillList.FeedData(listData);
    }
}
