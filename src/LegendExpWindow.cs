/*
 * Shows one legend's portrait, level, exp bar and exp text. SetData derives the level and the next
 * threshold from Xp and fills the bar with Xp divided by that threshold. SetExpText can then be
 * called alone to update the pending gain.
 */
using UnityEngine;


/// <summary>
/// For displaying legend exp info
/// </summary>
public class LegendExpWindow : MonoBehaviour
{
    public UITexture m_Portrait;
    public UILabel m_Level;
    public UISlider m_ExpSlider;
    public UILabel m_ExpValue;

    public void SetData(DB.LegendData legendData)
    {
        var info = ConfigManager.inst.DB_Legend.GetLegendInfo(legendData.LegendID);
        BuilderFactory.Instance.HandyBuild(m_Portrait, info.Icon, null);

        int nextXp;
        int level = ConfigManager.inst.DB_LegendPoint.GetLegendLevelByXP(legendData.Xp, out nextXp);

        // For example, Xp 750 with a next threshold of 1000 fills the bar to 0.75.
        m_ExpSlider.value = (float)legendData.Xp / nextXp;
        m_Level.text = Utils.FormatThousands(level.ToString());

        SetExpText((int)legendData.Xp, nextXp, 0);
    }

    /// <summary>
    /// Set exp text xp/nextXp
    /// </summary>
    public void SetExpText(int xp, int nextXp, int gain)
    {
        // Shows current xp, then the gain in green, then a slash and the next threshold.
        m_ExpValue.text = string.Format("{0}[00FF00]+{1}[-]/{2}",
            Utils.FormatThousands(xp.ToString()),
            Utils.FormatThousands(gain.ToString()),
            Utils.FormatThousands(nextXp.ToString()));
    }
}
