/*
 * Shows a tabbed dialog for assigning learned dragon skills to one of four usabilities: attack,
 * defend, gather and attack_monster. OnShow sets both the light and dark panels to forward equips
 * to the skill bar, then turns on the tab given by the parameter, or the first tab if there is
 * none. OnToggleValueChanged reads which toggle is actually on and maps its index to a usability
 * string. It then loads the learned light and dark skill groups for that usability and pushes them
 * to both panels and the skill bar. m_SelectedIndex holds the shown tab and stops repeated reloads
 * of the same tab.
 */
using UI;
using DB;

public class DragonSkillConfigDialog : UI.Dialog
{
    public UIToggle[] m_Toggles;
    public DragonSkillConfigContainer m_LightPanel;
    public DragonSkillConfigContainer m_DarkPanel;

    public DragonSkillBar m_SkillBar;

    /// <summary>
    /// Index of the tab whose data is shown now. -1 means none yet, so the next toggle event with a
    /// tab selected always reloads.
    /// </summary>
    private int m_SelectedIndex = -1;

    public class Parameter : Dialog.DialogParameter 
    {
        public int tabIndex;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_LightPanel.OnEquip = OnEquip;
        m_DarkPanel.OnEquip = OnEquip;

        var param = orgParam as Parameter;
        // Reset before selecting a tab so that reopening the dialog reloads the data even when the
        // same tab is chosen again.
        m_SelectedIndex = -1;
        if (param != null)
        {
            // tabIndex is used directly as an array index, so it must lie between 0 and
            // m_Toggles.Length - 1.
            m_Toggles[param.tabIndex].Set(true);
        }
        else
        {
            m_Toggles[0].Set(true);
        }
        
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    /*
     UIToggle OnValueChange do not given the on/Off parameter.
     Therefore, it may be called multiple times, and we should use
     GetSelectedIndex to get the real state.
     */
    public void OnToggleValueChanged()
    {
        var index = GetSelectedIndex();
        
        // Skips the reload when the selected tab has not changed, or when no toggle is on (index
        // -1).
        if( (m_SelectedIndex != index) && (index != -1) )
        {
            m_SelectedIndex = index;     
            // The panels and the skill bar all get the same usability, so they always show one
            // tab's data.
            var usability = GetUsability();
            var lightSkills = DBManager.inst.DB_DragonSkill.GetLearnedDragonSkillGroupsByTypeAndUsability(ConfigDragonSkillGroupInfo.LIGHT, usability);
            var darkSkills = DBManager.inst.DB_DragonSkill.GetLearnedDragonSkillGroupsByTypeAndUsability(ConfigDragonSkillGroupInfo.DARK, usability);
            m_LightPanel.UpdateUI(usability, lightSkills);
            m_DarkPanel.UpdateUI(usability, darkSkills);
            m_SkillBar.SetData(usability);
        }        
    }

    private void OnEquip( int skill_id)
    {
          m_SkillBar.Equip(skill_id);
    }

    private void OnUnEquip( int skill_id)
    {
        m_SkillBar.UnEquip(skill_id);
    }

    /// <summary>
    /// Maps the tab index to the usability key that the skill database and skill bar use, so the
    /// order must match the toggle order. For example, index 2 gives "gather". Any other index,
    /// including -1, gives an empty string.
    /// </summary>
    private string GetUsability()
    {
        switch (m_SelectedIndex)
        {
            case 0:
                return "attack";
            case 1:
                return "defend";
            case 2:
                return "gather";
            case 3:
                return "attack_monster";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the first toggle that is on, scanning in array order, or -1 if none is on.
    /// </summary>
    private int GetSelectedIndex()
    {

        for (int i = 0; i < m_Toggles.Length; ++i)
        {
            if (m_Toggles[i].value) 
            {
                return i;
            }
        }
        return -1;
    }
}
