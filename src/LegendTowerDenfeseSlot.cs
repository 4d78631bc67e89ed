/*
 * Shows the legend chosen as altar defender: portrait, level, power, up to three skills and a
 * cancel button. Setting legendId redraws everything, and 0 shows the empty portrait and hides the
 * labels. The cancel button only raises onCancelButtonClick, which the owning dialog assigns.
 */
using UnityEngine;
using System;
using DB;

public class LegendTowerDenfeseSlot : MonoBehaviour
{
    private const int MAX_SKILLS = 3;

    public Action onCancelButtonClick;

    private long _legendId;
    public long legendId
    {
        get { return _legendId; }
        set
        {
            _legendId = value;
            // The level and power labels are turned on before the lookup, so they stay on when the
            // id is not found or its config is missing.
            if (value != 0)
            {
                panel.level.gameObject.SetActive(true);
                panel.power.gameObject.SetActive(true);
                LegendData legendData = DBManager.inst.DB_Legend.GetLegend(value);
                if (legendData != null)
                {
                    LegendData data = DBManager.inst.DB_Legend.GetLegend(legendId);
                    LegendInfo configData = ConfigManager.inst.DB_Legend.GetLegendInfo(data.LegendID);
                    // Without config data the setter returns early and leaves the skills and
                    // cancel button as they were.
                    if (configData == null)
                    {
                        return;
                    }
                    string defenseResPath = configData.Icon;
                    BuilderFactory.Instance.HandyBuild(panel.portrait, defenseResPath, null);
                    int nextPointLevelXP = 0;
                    // The level comes from the stored XP; the next-level threshold is not used
                    // here.
                    int curLevel = ConfigManager.inst.DB_LegendPoint.GetLegendLevelByXP(data.Xp, out nextPointLevelXP);
                    panel.power.text = Utils.FormatThousands(data.Power.ToString());
                    panel.level.text = "Lv. " + Utils.FormatThousands(curLevel.ToString());
                    if (legendData.Skills == null)
                    {
                        for (int i = 0; i < MAX_SKILLS; i++)
                        {
                            panel.skillSlots[i].skillId = 0;
                        }
                    }
                    else
                    {
                        // Skills fill slots from the front and the remaining slots are set to 0.
                        // Two skills fill slots 0 and 1 and clear slot 2. The skill list must not
                        // be longer than the slot count.
                        int i = 0;
                        for (; i < legendData.Skills.Length; i++)
                        {
                            panel.skillSlots[i].skillId = legendData.Skills[i];
                        }
                        for (; i < MAX_SKILLS; i++)
                        {
                            panel.skillSlots[i].skillId = 0;
                        }
                    }
                    panel.BT_Cancel.gameObject.SetActive(true);
                    return;
                }
            }
            else
            {
                panel.portrait.mainTexture = panel.TT_emptyPortrait;
                panel.level.gameObject.SetActive(false);
                panel.power.gameObject.SetActive(false);
            }
            // Reached for id 0, or for an id with no stored legend: the slots are cleared and
            // cancel is hidden.
            for (int i = 0; i < MAX_SKILLS; i++)
            {
                panel.skillSlots[i].skillId = 0;
            }
            panel.BT_Cancel.gameObject.SetActive(false);
        }
    }

    [Serializable]
    protected class Panel
    {
        public UITexture portrait;
        public Texture TT_emptyPortrait;
        public UILabel level;
        public UILabel power;
        public UIButton BT_Cancel;
        /// <summary>
        /// Holds MAX_SKILLS slots by default. The setter indexes up to MAX_SKILLS - 1, so a
        /// serialized array must not be shorter.
        /// </summary>
        public LegendTowerSkillSlot[] skillSlots = new LegendTowerSkillSlot[MAX_SKILLS];
    }

    [SerializeField]
    private Panel panel;

    public void OnCancelLegend()
    {
        if (onCancelButtonClick != null)
        {
            onCancelButtonClick();
        }
    }
}
