/*
 * Displays one learned dragon skill group in the config dialog and tells single clicks from double
 * clicks. SetData stores the usability and the group and looks up the group's highest learned
 * skill. It then redraws the icon, level, artifact extra level, equipped marker and star level. A
 * single click starts a 0.3 second timer that opens the skill detail popup when it runs out. A
 * double click inside that window cancels the timer and calls the equip callback with the skill id
 * instead. Both click paths stop and clear the shared m_DoubleClickRoutine handle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UI;
using DB;

public class DragonSkillConfigSlot : MonoBehaviour
{
    public UITexture m_SkillIcon;
    public UILabel m_SkillLevel;
    public GameObject m_Equipped;
    public UILabel m_extraLev;

    public GameObject m_rootStarLevel;
    public UILabel m_labelStarLevel;
    
    private string m_Usablity;
    private OnDragonSkillEquipCallback m_OnEquip;
    private ConfigDragonSkillGroupInfo m_DragonSkillGroup;
    private ConfigDragonSkillMainInfo m_DragonSkill;

    private Coroutine m_DoubleClickRoutine;

    public void SetData(string usability, ConfigDragonSkillGroupInfo dragonSkillGroupInfo, OnDragonSkillEquipCallback onEquip)
    {
        m_Usablity = usability;
        m_DragonSkillGroup = dragonSkillGroupInfo;
        // UpdateUI and both click handlers read the level and id from this skill, so the group
        // needs at least one learned level.
        m_DragonSkill = PlayerData.inst.dragonController.GetLearnedTopLevelSkillOfGroup(m_DragonSkillGroup.internalId);  
        m_OnEquip = onEquip;
        UpdateUI();
    }

    public void OnSingleClicked()
    {
        // The timer restarts on each single click, so only the last click within 0.3 seconds opens
        // the popup.
        if( m_DoubleClickRoutine!= null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        m_DoubleClickRoutine = StartCoroutine(SingleClickTimeout());
    }

    private IEnumerator SingleClickTimeout()
    {
        yield return new WaitForSeconds(0.3f);

        // Clears the handle once the wait has passed, so a later double click has no finished
        // routine to stop.
        if( m_DoubleClickRoutine!= null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        if( m_DragonSkill != null)
        {
            var parameter = new DragonSkillDetailPopup.Parameter();
            parameter.usability = m_Usablity;
            parameter.skillId = m_DragonSkill.internalId;
            // isDistribute true makes the popup show its equip button instead of its unequip
            // button.
            parameter.isDistribute = true;
            parameter.OnEquip = m_OnEquip;

            UIManager.inst.OpenPopup("Dragon/DragonSkillDetailPopup", parameter);
        }
    }

    public void OnDoubleClicked()
    {
        // Cancels a pending single-click timer so the detail popup does not also open after the
        // equip.
        if( m_DoubleClickRoutine!= null)
        {
            StopCoroutine(m_DoubleClickRoutine);
            m_DoubleClickRoutine = null;
        }

        if(m_OnEquip != null)
        {
            m_OnEquip(m_DragonSkill.internalId);
        }
    }

    public void UpdateUI()
    {
        // The star level starts hidden and is shown only when the group's star level is above
        // zero.
        m_rootStarLevel.SetActive(false);

        BuilderFactory.Instance.HandyBuild(m_SkillIcon, m_DragonSkillGroup.IconPath, null);
        m_SkillLevel.text = m_DragonSkill.level.ToString();
        int extraLevel = DBManager.inst.DB_Artifact.GetExtarLevel(PlayerData.inst.uid, m_DragonSkillGroup.internalId);
        // Shows, for example, "+2" for an extra level of 2, and nothing for 0 or less.
        m_extraLev.text = extraLevel > 0 ? "+" + extraLevel : string.Empty;

        // The equipped marker is checked against this slot's usability, so the same skill can show
        // differently on each tab.
        bool equipped = PlayerData.inst.dragonData.Skills.IsSetupSkill(m_Usablity, m_DragonSkill.internalId);
        m_Equipped.SetActive(equipped);

        if (PlayerData.inst.dragonData != null)
        {
            int starLevel = PlayerData.inst.dragonData.GetSkillGroupStarLevel(m_DragonSkill.group_id);
            if (starLevel > 0)
            {
                m_rootStarLevel.SetActive(true);
                m_labelStarLevel.text = starLevel.ToString();
            }
        }
     }
}
