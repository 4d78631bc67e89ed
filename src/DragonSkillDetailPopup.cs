/*
 * Shows details for one dragon skill level and offers either an equip or an unequip action. OnShow
 * takes the parameter and looks up the skill's main and group config. UpdateUI then fills in the
 * name, description, level, artifact extra level, star level and bonus value. The bonus comes from
 * the config entry at the skill level plus the extra level. In equip mode, the equip button is
 * disabled when this skill is already set for the usability or that usability is full. Either
 * action closes the popup and then passes the shown skill's id to the caller's callback.
 */
using UnityEngine;
using UI;
using DB;

/// <summary>
/// Called with the id of the skill to remove.
/// </summary>
public delegate void OnDragonSkillUnEquipCallback(int skill_id);

public class DragonSkillDetailPopup : Popup
{
    public UILabel m_SkillName;
    public UILabel m_SkillDesc;
    public UILabel m_SkillLevel;
    public UILabel m_Bonus;
    public UITexture m_SkillIcon;
    public UIButton m_Distribute;
    public UIButton m_Undistribute;
    public UILabel m_extraLevel;

    public GameObject m_rootStarLevel;
    public UILabel m_labelStarLevel;

    public class Parameter : Popup.PopupParameter
    {
        public string usability;
        public int skillId;
        public bool isDistribute;
        public OnDragonSkillEquipCallback OnEquip ;
        public OnDragonSkillUnEquipCallback OnUnEquip;
    }

    private Parameter m_Parameter;
    private ConfigDragonSkillMainInfo m_DragonSkillMainInfo;
    private ConfigDragonSkillGroupInfo m_DragonSkillGroupInfo;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The cast gives null for any other parameter type, and everything below reads from this
        // field.
        m_Parameter = orgParam as Parameter;

        m_DragonSkillMainInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(m_Parameter.skillId);
        m_DragonSkillGroupInfo = m_DragonSkillMainInfo != null ?
            ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo(m_DragonSkillMainInfo.group_id) :
            null;
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    private void UpdateUI()
    {
        m_rootStarLevel.SetActive(false);

        // isDistribute decides which of the two buttons is visible; exactly one of them is shown.
        m_Distribute.gameObject.SetActive(m_Parameter.isDistribute);
        m_Undistribute.gameObject.SetActive(!m_Parameter.isDistribute);
        if (m_DragonSkillMainInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(m_SkillIcon, m_DragonSkillGroupInfo.IconPath, null);
            m_SkillName.text = Utils.XLAT(m_DragonSkillGroupInfo.localization_name);
            m_SkillDesc.text = Utils.XLAT(m_DragonSkillGroupInfo.localization_description);
            m_SkillLevel.text = m_DragonSkillMainInfo.level.ToString();

            //extraLevel with effect to show.
            int groupId = m_DragonSkillGroupInfo.internalId;
            int extraLevel = DBManager.inst.DB_Artifact.GetExtarLevel(PlayerData.inst.uid, groupId);
            string extraStr = extraLevel > 0 ? "+" + extraLevel : string.Empty;
            m_extraLevel.text = extraStr;

            //bonus with effect to show.
            int level = m_DragonSkillMainInfo.level ;
            // Example: a skill at level 3 with an artifact extra level of 2 shows the bonus from
            // the group's level 5 entry.
            level += extraLevel;
            ConfigDragonSkillMainInfo info = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel(
                m_DragonSkillMainInfo.group_id, level);


            var benefitPairs = info.benefit.GetBenefitsPairs();
            // Only the first benefit pair is shown as the bonus.
            int propId = benefitPairs[0].internalID;
            double value = benefitPairs[0].value;
            var prop = ConfigManager.inst.DB_Properties[propId];
            SetBonus(value, prop);


            if (PlayerData.inst.dragonData != null)
            {
                int starLevel = PlayerData.inst.dragonData.GetSkillGroupStarLevel(m_DragonSkillMainInfo.group_id);
                if (starLevel > 0)
                {
                    m_rootStarLevel.SetActive(true);
                    m_labelStarLevel.text = starLevel.ToString();
                }
            }


            // Only equip mode changes whether the button is enabled; the unequip button is left as
            // it is.
            if (m_Parameter.isDistribute)
            {
                bool sameSkill = PlayerData.inst.dragonData.Skills.IsSetupSkill(m_Parameter.usability, m_Parameter.skillId);
                bool isFull = PlayerData.inst.dragonController.IsFull(m_Parameter.usability);
                m_Distribute.isEnabled = !sameSkill && !isFull;
            }
        }
    }

    private void SetBonus(double value, PropertyDefinition prop)
    {
        m_Bonus.text = Utils.GetBenefitValueString(prop.Format, value);
    }

    public void OnEquip()
    {
        // The popup is closed before the callback runs. The id passed comes from the config entry
        // looked up by the parameter's skillId.
        OnCloseClick();

        if(m_Parameter.OnEquip != null)
        {
            m_Parameter.OnEquip(m_DragonSkillMainInfo.internalId);
        }
    }

    public void OnUnEquip()
    {
        OnCloseClick();

        if( m_Parameter.OnUnEquip != null)
        {
            m_Parameter.OnUnEquip(m_DragonSkillMainInfo.internalId);
        }
    }

    public void OnCloseClick()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

}
