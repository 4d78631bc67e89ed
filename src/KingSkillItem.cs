/*
 * Shows one king skill's icon, localized name and description, with the current number of uses
 * filled in. Clicking its button opens the skill's info popup.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;
using I2.Loc;
using UI;

public class KingSkillItem : MonoBehaviour 
{
    [SerializeField] private UITexture _textureIcon;
    [SerializeField] private UILabel _labelName;
    [SerializeField] private UILabel _labelDesc;

    private KingSkillInfo _kingSkillInfo;

    /// <summary>
    /// Sets the skill data.
    /// </summary>
    /// <param name="kingSkillInfo">King skill info.</param>
    public void SetSkillData(KingSkillInfo kingSkillInfo)
    {
        // The skill is stored even when null, and the labels then keep their earlier text.
        _kingSkillInfo = kingSkillInfo;
        if (kingSkillInfo == null)
        {
            return;
        }

        var hallOfKingdomData = DBManager.inst.DB_HallOfKing.Get(PlayerData.inst.userData.world_id);
        if (hallOfKingdomData == null)
        {
            D.error("can not find hall of king data.");
            return;
        }

        BuilderFactory.Instance.HandyBuild(_textureIcon, kingSkillInfo.ImagePath, null);
        _labelName.text = kingSkillInfo.Loc_Name;
        var usedTimes = hallOfKingdomData.GetSkillUsedTimes(_kingSkillInfo.internalId);
        // Placeholders as in the info popup: 0 is the cost, 1 is SkillParam1 minus SkillParam2 per
        // use made, truncated to int (e.g. 50 - 5 * 2 = 40), and 2 is the maximum uses.
        Dictionary<string, string> para = new Dictionary<string, string>()
        {
            {"0", _kingSkillInfo.Cost.ToString() },
            {"1", ((int)(_kingSkillInfo.SkillParam1 - (_kingSkillInfo.SkillParam2 * usedTimes))).ToString()},
            {"2", _kingSkillInfo.MaxUse.ToString() }
        };
        _labelDesc.text = ScriptLocalization.GetWithPara(_kingSkillInfo.Loc_Desc, para, false);
    }

    public void OnButtonUseClicked()
    {
        // The popup receives only the stored skill and reads the hall of king data itself.
        UIManager.inst.OpenPopup("HallOfKing/KingSkillInfoPopup", new KingSkillInfoPopup.Parameter() 
        { 
            SkillInfo = _kingSkillInfo 
        });
    }
}
