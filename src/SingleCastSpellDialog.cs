using UnityEngine;

/// <summary>
/// The on-screen panel of single-target casting: it names the temple skill or king skill being
/// cast while the player taps a target tile, and its cancel button leaves the casting mode.
/// </summary>
public class SingleCastSpellDialog : MonoBehaviour
{
    public UILabel m_SkillName;
    public UILabel m_SkillDescription;
    public UITexture m_SkillIcon;

    private TempleSkillInfo m_TempleSkillInfo;
    private KingSkillInfo m_KingSkillInfo;

    public void SetData(TempleSkillInfo skillInfo)
    {
        m_TempleSkillInfo = skillInfo;
        m_KingSkillInfo = null;
        if (skillInfo == null)
        {
            return;
        }
        SetTexts(skillInfo.Name, Utils.XLAT(skillInfo.DescriptionKey), skillInfo.IconPath);
    }

    public void SetData(KingSkillInfo skillInfo)
    {
        m_KingSkillInfo = skillInfo;
        m_TempleSkillInfo = null;
        if (skillInfo == null)
        {
            return;
        }
        SetTexts(skillInfo.Loc_Name, skillInfo.Loc_Desc, skillInfo.ImagePath);
    }

    public TempleSkillInfo GetTempleSkill()
    {
        return m_TempleSkillInfo;
    }

    public KingSkillInfo GetKingSkill()
    {
        return m_KingSkillInfo;
    }

    private void SetTexts(string skillName, string description, string iconPath)
    {
        if (m_SkillName != null)
        {
            m_SkillName.text = skillName;
        }
        if (m_SkillDescription != null)
        {
            m_SkillDescription.text = description;
        }
        if (m_SkillIcon != null)
        {
            BuilderFactory.Instance.HandyBuild(m_SkillIcon, iconPath, null);
        }
    }

    public void OnCancelButtonPressed()
    {
        PVPSystem.Instance.Map.EnterNormalMode();
    }
}
