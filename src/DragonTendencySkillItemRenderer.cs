/*
 * Shows one tendency skill icon. SetData stores the config row and dragon data, then redraws,
 * marking the icon active when its ID equals the dragon's current tendency skill ID. A click opens
 * the tendency skills popup at this item's Index.
 */
using System;
using UnityEngine;
using DB;

public class DragonTendencySkillItemRenderer : MonoBehaviour 
{
    public UITexture m_SkillIcon;
    public GameObject m_Active;
    public GameObject m_Inactive;
    /// <summary>
    /// Set by DragonTendencySkilBar; left at 0 otherwise.
    /// </summary>
    public int Index;

    private ConfigDragonTendencyBoostInfo m_DragonTendencyBoost;
    private DragonData m_DragonData;

    public void SetData(ConfigDragonTendencyBoostInfo dragonTendencyBoost, DB.DragonData dragonData)
    {
        m_DragonTendencyBoost = dragonTendencyBoost;
        m_DragonData = dragonData;
        UpdateUI();
    }

    public DB.DragonData dragonData { get { return m_DragonData; } }

    public ConfigDragonTendencyBoostInfo tendencyBoost { get { return m_DragonTendencyBoost; } }

    private void UpdateUI()
    {
        
        BuilderFactory.Instance.HandyBuild((UIWidget)m_SkillIcon, m_DragonTendencyBoost.IconPath, null);

        string tendencyBoostID = DragonUtils.GetDragonTendencySkillID(m_DragonData);
        bool isOn = m_DragonTendencyBoost.ID == tendencyBoostID;
        m_Active.SetActive(isOn);
        m_Inactive.SetActive(!isOn);
    }

    public void OnClicked()
    {
        DragonTendencySkillsPopup.Parameter param = new DragonTendencySkillsPopup.Parameter();
        // Uses the player's dragon data, not the data given to SetData.
        param.dragonData = PlayerData.inst.dragonData;
        param.startIndex = this.Index;
        UIManager.inst.OpenPopup("Dragon/DragonTendencySkillsPopup", param);
    }
}
