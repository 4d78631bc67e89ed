/*
 * Shows one wounded unit type. It looks up the unit's statistics by id, then fills the icon, the
 * localized name, the total count with thousands separators, and the tier as a Roman numeral. Unit
 * exposes the looked-up record so the detail row's sort can order entries by tier and priority.
 */
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AllianceHospitalWoundedRenderer : MonoBehaviour
{
    public UITexture m_TroopIcon;
    public UILabel m_TroopName;
    public UILabel m_TroopCount;
    public UILabel m_Tier;

    private Unit_StatisticsInfo m_Unit;
    public Unit_StatisticsInfo Unit { get { return m_Unit; } }
    public void SetData(string unitId, AllianceHospitalHealingData healingData)
    {
        m_Unit = ConfigManager.inst.DB_Unit_Statistics.GetData(unitId);
        // When the id is unknown, the labels keep whatever they held before and Unit stays null.
        if (m_Unit == null)
            return;

        BuilderFactory.Instance.HandyBuild(m_TroopIcon, m_Unit.Troop_ICON);
        m_TroopName.text = ScriptLocalization.Get(m_Unit.Troop_Name_LOC_ID, true);
        m_TroopCount.text = Utils.FormatThousands(healingData.total.ToString());
        m_Tier.text = Utils.GetRomaNumeralsBelowTen(m_Unit.Troop_Tier);
    }
}
