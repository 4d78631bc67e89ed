using DB;
using UI;

/// <summary>
/// A temple skill's card (itemId, a row of ConfigManager.DB_TempleSkill): its icon, name and
/// effect, and the alliance that cast it on the player's side when shown from the war list.
/// </summary>
public class SkillInfoPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public int itemId;

        /// <summary>
        /// The alliance casting the skill, 0 when the skill is only looked at.
        /// </summary>
        public long attackingAllianceId;
    }

    public UITexture m_Icon;
    public UILabel m_Name;
    public UILabel m_Description;
    public UILabel m_Attacker;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param == null)
            return;
        TempleSkillInfo skill = ConfigManager.inst.DB_TempleSkill.GetById(param.itemId);
        if (skill != null)
        {
            BuilderFactory.Instance.HandyBuild(m_Icon, skill.IconPath, null, true, false, string.Empty);
            m_Name.text = skill.Name;
        }
        m_Description.text = ConfigManager.inst.DB_TempleSkill.GetSkillDescription(param.itemId);
        AllianceData attacker = param.attackingAllianceId != 0 ? DBManager.inst.DB_Alliance.Get(param.attackingAllianceId) : null;
        m_Attacker.gameObject.SetActive(attacker != null);
        if (attacker != null)
            m_Attacker.text = attacker.allianceFullName;
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
