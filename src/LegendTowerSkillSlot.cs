/*
 * Shows one legend skill in a slot. Setting skillId to a positive value looks the skill up in the
 * legend skill config and fills the name, localized level, benefit text and icon. Zero or a
 * negative value blanks the labels, hides the info container and removes the texture.
 */
using UnityEngine;
using I2.Loc;

public class LegendTowerSkillSlot : MonoBehaviour {

    [System.Serializable]
    protected class Panel
    {
        public Texture TT_empty;
        public Transform InfoContainer;
        public UITexture skillTexture;
        public UILabel skillName;
        public UILabel skillLevel;
        public UILabel skillBenefit;        
    }

    [SerializeField]
    private Panel panel;

    private int _skillId;
    public int skillId
    {
        get { return _skillId; }
        set
        {
            // A non-positive value does not overwrite _skillId, so the getter keeps returning the
            // last positive id even while the slot shows as empty.
            if (value > 0)
            {
                _skillId = value;
                LegendSkillInfo skillInfo = ConfigManager.inst.DB_LegendSkill.GetSkillInfo(_skillId);

                panel.skillName.text = skillInfo.Loc_Name;
                panel.skillLevel.text = ScriptLocalization.Get("id_lv",true) + skillInfo.Level.ToString();
                panel.skillBenefit.text = Utils.GetSkillValueDesc(skillInfo);

                panel.InfoContainer.gameObject.SetActive(true);
                BuilderFactory.Instance.HandyBuild(panel.skillTexture, skillInfo.Image, null);
            }
            else
            {
                panel.skillName.text = string.Empty;
                panel.skillLevel.text = string.Empty;
                panel.skillBenefit.text = string.Empty;

                panel.InfoContainer.gameObject.SetActive(false);
                panel.skillTexture.mainTexture = null;
            }
        }
    }
}
