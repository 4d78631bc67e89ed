using DB;
using UI;

/// <summary>
/// A temple skill's card (itemId, a row of ConfigManager.DB_TempleSkill): its icon, name and
/// effect, and the alliance that cast it on the player's side when shown from the war list; its
/// cast, when looked at from the temple's skills (the map's target selection for a skill that asks
/// a target).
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
    public UIButton m_Cast;

    private int m_ItemId;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param == null)
            return;
        m_ItemId = param.itemId;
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
        m_Cast.gameObject.SetActive(param.attackingAllianceId == 0);
    }

    /// <summary>
    /// A skill on the player's own alliance is cast at once; one that asks a target closes the
    /// dialogs for the map's single target casting, whose selection sends the cast.
    /// </summary>
    public void OnCastPressed()
    {
        TempleSkillInfo skill = ConfigManager.inst.DB_TempleSkill.GetById(m_ItemId);
        if (skill == null)
            return;
        if (skill.NeedSelection)
        {
            UIManager.inst.CloseDlg(null);
            UIManager.inst.CloseAllPopup();
            PVPSystem.Instance.Map.EnterSingleSpellMode(skill);
            return;
        }
        UIManager.inst.ClosePopup(ID);
        MessageHub.inst.GetPortByAction(PortType.ALLIANCE_TEMPLE_CASTSPELL).SendRequest(Utils.Hash("config_id", skill.internalId), null, true);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
