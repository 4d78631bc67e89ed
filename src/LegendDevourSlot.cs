/*
 * One clickable portrait slot, used both as a candidate and as a devour slot. SetData stores a
 * legend (or null for empty) and the click callback, then redraws. OnClicked hands the stored
 * legend, null included, to that callback.
 */
using UnityEngine;
using DB;
using System;

public class LegendDevourSlot : MonoBehaviour
{
    public UITexture                    m_Portrait;
    public UILabel                      m_Level;
    public UILabel                      m_Exp;

    private LegendData    m_LegendData;
    private Action<LegendData>	            m_Callback;

    public void SetData(LegendData legendData, Action<LegendData> callback)
    {
        m_LegendData = legendData;
        m_Callback = callback;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // An empty slot clears the portrait and both labels.
        if (m_LegendData == null)
        {
            m_Portrait.mainTexture = null;
            m_Exp.text = string.Empty;
            m_Level.text = string.Empty;
        }
        else
        {
            LegendInfo linfo = ConfigManager.inst.DB_Legend.GetLegendInfo(m_LegendData.LegendID);
            // The portrait is built only when config info exists; the XP and level labels are set
            // either way.
            if (linfo != null)
            {
                BuilderFactory.Instance.HandyBuild(m_Portrait, linfo.Icon, null, true, false, "");
            }
            m_Exp.text = string.Format("+ {0} EXP", Utils.FormatThousands(m_LegendData.Xp.ToString()));
            int nextLevelExp = 0;
            int level = ConfigManager.inst.DB_LegendPoint.GetLegendLevelByXP(m_LegendData.Xp, out nextLevelExp);
            m_Level.text = "Lv. " + Utils.FormatThousands(level.ToString());
        }
    }

    public LegendData GetLegendData()
    {
        return m_LegendData;
    }

    public void OnClicked()
    {
        if (m_Callback != null)
        {
            m_Callback(m_LegendData);
        }
    }
}
