/*
 * Draws one skill read-only: icon, name, value text and level. The icon path is prefixed with the
 * UI texture path, and pressing the icon opens a popup with the skill's localized description.
 */
using UnityEngine;
using DB;

public class LegendSkillNormalItem : MonoBehaviour
{
    public UITexture skillIcon;
    public UILabel skillName;
    public UILabel skillValue;
    public UILabel skillLevel;
    LegendSkillInfo _skill;

    public void SetData(LegendSkillInfo skill)
    {
        _skill = skill;
        UpdateUI();
    }

    /// <summary>
    /// Releases the icon texture; LegendRecruitDlg calls this before refilling the items.
    /// </summary>
    public void Clear()
    {
        if (skillIcon != null)
        {
            BuilderFactory.Instance.Release(skillIcon);
        }

    }

    public void OnSkillIconPress()
    {
        CommonDetailDlg.Parameter parameter = new CommonDetailDlg.Parameter();
        parameter.title = I2.Loc.ScriptLocalization.Get("hero_altar_uppercase_skill_info", true);
        parameter.detail = _skill.Loc_Desc;
        UIManager.inst.OpenPopup("CommonDescPopup", parameter);
    }

    void UpdateUI()
    {
        skillValue.text = Utils.GetSkillValueDesc(_skill);

        string path = Utils.GetUITextPath() + _skill.Image;
        BuilderFactory.Instance.HandyBuild(skillIcon, path, null);
        skillName.text = _skill.Loc_Name;

        skillLevel.text = I2.Loc.ScriptLocalization.Get("id_lv", true) + _skill.Level.ToString();
    }
}
