/*
 * Displays one skill's icon and state text inside a stage row, greying the node while the skill is
 * locked. A click opens the skill info popup for that skill.
 */
using UnityEngine;
using UI;

public class DragonKnightSkillItemRenderer : MonoBehaviour
{
    public GameObject skillItemNode;
    public UITexture skillTexture;
    public UILabel skillStateText;

    private DragonKnightSkillInfo _skillInfo;

    public void SetData(DragonKnightSkillInfo skillInfo)
    {
        _skillInfo = skillInfo;
        UpdateUI();
    }

    public void OnSkillItemClicked()
    {
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightSkillInfoPopup", new DragonKnightSkillInfoPopup.Parameter() { skillInfo = _skillInfo});
    }

    private void UpdateUI()
    {
        // With no skill set, the widgets keep whatever they showed before.
        if (_skillInfo == null)
        {
            return;
        }

        skillStateText.text = _skillInfo.CurrentStateDesc;

        BuilderFactory.Instance.HandyBuild(skillTexture, _skillInfo.ImagePath);

        //set as grey
        if (_skillInfo.CurrentState == DragonKnightSkillInfo.SkillState.LOCKED)
        {
            GreyUtility.Grey(skillItemNode);
        }
        else
        {
            GreyUtility.Normal(skillItemNode);
        }
    }
}
