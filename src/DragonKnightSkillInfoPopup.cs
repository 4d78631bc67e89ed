/*
 * A popup that shows one dragon knight skill: its image, name, state text and the benefits it
 * gives at the current level. OnShow takes the skill from the popup parameter, and ShowSkillDetail
 * fills the widgets. Benefit values are recomputed into a reused Benefits object before the
 * benefit view is initialized with it. Table layout is put off by 0.01 seconds. The table is first
 * moved back to the position recorded on the first show. For a locked skill, a red unlock-level
 * message is shown, and the table is shifted to x 300 when the skill has benefits.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class DragonKnightSkillInfoPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public DragonKnightSkillInfo skillInfo;
    }

    public UITexture skillTexture;
    public UILabel skillName;
    public UILabel skillStateText;
    public EquipmentBenefits benefitContent;

    public UILabel additionDescText;
    public UITable table;

	private DragonKnightSkillInfo _skillInfo;
    
    // final benefits
    private Benefits _skillBenefits = new Benefits();

    /// <summary>
    /// Nullable so the table's first position is recorded only once. Later shows reuse it, which
    /// undoes the x shift applied for locked skills.
    /// </summary>
    private Vector3? _tableOriginPos;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var param = orgParam as Parameter;
        // If the parameter is not this popup's own type, the skill from the previous show stays in
        // use.
        if (param != null)
        {
            _skillInfo = param.skillInfo;
        }

        ShowSkillDetail();
    }
    
	public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
    
    private void ShowSkillDetail()
    {
        BuilderFactory.Instance.HandyBuild(skillTexture, _skillInfo.ImagePath);
        skillName.text = _skillInfo.Name;
        skillStateText.text = _skillInfo.CurrentStateDesc;

        if (benefitContent != null)
        {
            ResetBenefits();

            benefitContent.Init(_skillBenefits);

            if (_tableOriginPos == null)
                _tableOriginPos = table.transform.localPosition;

            // The callback reads _skillInfo and the widgets when it runs, not when it is
            // scheduled.
            Utils.ExecuteInSecs(0.01f, () =>
            {
                table.transform.localPosition = _tableOriginPos.Value;
                bool locked = _skillInfo.CurrentState == DragonKnightSkillInfo.SkillState.LOCKED;
                NGUITools.SetActive(additionDescText.transform.parent.gameObject, locked);
                table.repositionNow = true;
                table.Reposition();
                if (locked)
                {
                    if(benefitContent.scrollView != null)
                        benefitContent.scrollView.ResetPosition();
                    Dictionary<string,string> para = new Dictionary<string, string>();
                    // The unlock level fills placeholder "0" of the localized description.
                    para.Add("0",_skillInfo.unlockLevel.ToString());
                    additionDescText.text = ScriptLocalization.GetWithPara("dragon_knight_skill_unlock_level_description",para);
                    additionDescText.color = Color.red;
                    if (_skillInfo.benefits != null)
                    {
                        table.transform.localPosition = new Vector3(300, table.transform.localPosition.y, table.transform.localPosition.z);
                    }
                }
            });
        }

    }

    private void ResetBenefits()
    {
        //fetch level
        var dragonKnightData = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
        _skillBenefits.benefits.Clear();
        if (_skillInfo != null && _skillInfo.benefits != null && dragonKnightData != null)
        {
            // we need to get current state and calculate the real value
            int actualLevel = Mathf.Min(_skillInfo.CurrentStageMaxLevel, dragonKnightData.Level);

            List<string> keys = new List<string>(_skillInfo.benefits.benefits.Keys);

            // Each source benefit is multiplied by the capped level and added to the result that
            // was cleared above.
            for (int i = 0; i < keys.Count; ++i)
            {
                _skillBenefits.benefits.Add(keys[i], _skillInfo.benefits.benefits[keys[i]] * actualLevel);
            }
        }
    }
}
