/*
 * Draws one skill of an owned legend together with its upgrade cost. SetData caches the next level
 * from config and draws the row. While a next level exists, Update re-runs Refresh every frame so
 * the cost colors follow current silver and skill points. The upgrade button passes the next
 * level's id to UpdagteSkillHandler, which Clear drops.
 */
using UnityEngine;
using System;
using DB;

public class LegendSkillItem : MonoBehaviour
{

    public UITexture skillIcon;
    public UILabel skillName;
    public UILabel skillValue;
    public UILabel skillLevel;
    public Action<long> UpdagteSkillHandler;

    public UILabel sliver;
    public UILabel skillPoint;
    public GameObject upgradeContent;

    LegendSkillInfo nextLevel;
    public UIButton upgradeButton;
    public GameObject sliverRequire;

    private Color normalColor = new Color(0.9411765f, 0.8705883f, 0.7411765f, 1);
    private Color noEnoughColor = Color.red;

    private LegendSkillInfo _skill;
    private LegendData _legendData;

    public void SetData(LegendSkillInfo skill, LegendData legendData)
    {
        _skill = skill;
        // A null next level means the skill has no further level; UpdateUI then hides the upgrade
        // content.
        nextLevel = ConfigManager.inst.DB_LegendSkill.GetNextLevel(_skill.ID, _skill.type);

        _legendData = legendData;

        UpdateUI();
    }

    void Start()
    {

    }

    /// <summary>
    /// Clears the handler as well as the icon, so a reused item does not report upgrades to an
    /// earlier owner.
    /// </summary>
    public void Clear()
    {
        if (skillIcon != null)
        {
            BuilderFactory.Instance.Release(skillIcon);
        }

        UpdagteSkillHandler = null;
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
        if (nextLevel == null)
        {
            upgradeContent.gameObject.SetActive(false);
            skillValue.text = Utils.GetSkillValueDesc(_skill);
        }
        else
        {
            Refresh();
        }

        skillLevel.text = I2.Loc.ScriptLocalization.Get("id_lv", true) + _skill.Level.ToString();
        string path = _skill.Image;
        BuilderFactory.Instance.HandyBuild(skillIcon, path, null);
        skillName.text = _skill.Loc_Name;

        // The silver requirement shows only when a next level exists and costs more than 0 silver.
        if (nextLevel == null || nextLevel.cost.silver <= 0)
        {
            NGUITools.SetActive(sliverRequire, false);
        }
        else
        {
            NGUITools.SetActive(sliverRequire, true);
        }
    }

    /// <summary>
    /// Needs non-null legend data from SetData, because the button state compares the next level's
    /// required level with the legend's level. A cost label turns red when that resource is short:
    /// 3 points needed with 2 owned turns the point label red.
    /// </summary>
    void Refresh()
    {
        upgradeContent.gameObject.SetActive(true);
        sliver.text = nextLevel.cost.silver.ToString();
        skillValue.text = Utils.GetSkillValueDesc(_skill);
        sliver.color = nextLevel.cost.IsSilverEnough() ? normalColor : noEnoughColor;

        skillPoint.text = nextLevel.skillPoints.ToString();
        skillPoint.color = nextLevel.skillPoints <= PlayerData.inst.userData.skillPoint ? normalColor : noEnoughColor;

        bool ableToUpgrade = false;
        ableToUpgrade = nextLevel.cost.IsSilverEnough() && !(nextLevel.skillPoints > PlayerData.inst.userData.skillPoint);

        upgradeButton.isEnabled = nextLevel.generalLevel <= _legendData.Level;
    }

    void Update()
    {
        // Before SetData, or at the top level, nothing is refreshed.
        if (nextLevel == null)
        {
            return;
        }

        Refresh();
    }

    public void OnUpdateSkillBtPress()
    {
        // Does nothing when there is no handler or no next level.
        if (UpdagteSkillHandler != null && nextLevel != null)
        {
            UpdagteSkillHandler((long)nextLevel.internalId);
        }
    }
}
