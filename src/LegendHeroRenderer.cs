/*
 * Fills one legend entry in the exp menu grid with portrait, power and level, and keeps the legend
 * data for the grid's sort to read back.
 */
using UnityEngine;


/// <summary>
/// Heroes renderer for legend exp dialog
/// </summary>
public class LegendHeroRenderer : MonoBehaviour
{
    public UITexture m_Portrait;
    public UILabel m_Level;
    public UILabel m_Power;

    DB.LegendData m_LegendData;

    public void SetData(DB.LegendData legendData)
    {
        m_LegendData = legendData;

        var info = ConfigManager.inst.DB_Legend.GetLegendInfo(legendData.LegendID);
        // A legend id missing from config logs an error and leaves the portrait unset, but power
        // and level are still filled.
        if (info != null)
        {
            BuilderFactory.Instance.HandyBuild(m_Portrait, info.Icon, null);
        }
        else
        {
            D.error("Bad Legend Data.");
        }

        m_Power.text = Utils.FormatThousands(legendData.Power.ToString());

        int nextXp;
        // The level is derived from Xp through the config table.
        int level = ConfigManager.inst.DB_LegendPoint.GetLegendLevelByXP(legendData.Xp, out nextXp);
        m_Level.text = "Lv. " + Utils.FormatThousands(level.ToString());
    }

    public DB.LegendData GetLegendData()
    {
        return m_LegendData;
    }

    public void OnInfoPressed()
    {
    }
}
