/*
 * Shows a talent skill's icon, localized name and description, all read from the Parameter passed
 * when the popup opens.
 */
using UI;
using UnityEngine;

/// <summary>
///    压的天赋技能的说明UI
/// </summary>
public class DragonKnightTalentSkillDetailPopup : Popup
{
    public UITexture m_SkillIcon;
    public UILabel m_SkillName;
    public UILabel m_SkillDesc;

    public void OnClosePressed()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // The cast expects this class's own Parameter. If talentInfo is null, the widgets keep
        // whatever they showed before.
        Parameter param = orgParam as Parameter;
        if (param.talentInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(m_SkillIcon, param.talentInfo.imagePath, null, false, true, string.Empty);
            m_SkillName.text = param.talentInfo.LocName;
            m_SkillDesc.text = param.talentInfo.LocDescription;
        }
    }

    public class Parameter : Popup.PopupParameter
    {
        public DragonKnightTalentInfo talentInfo;
    }
}
