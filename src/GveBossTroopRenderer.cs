/*
 * Fills one troop cell from a unit record. The icon and localized name come from the unit
 * statistics config for the record's internal ID, and the count is the record value with thousands
 * separators. An unknown ID leaves all three widgets unchanged.
 */
using UnityEngine;

public class GveBossTroopRenderer : MonoBehaviour
{
    public UITexture m_TroopIcon;
    public UILabel m_TroopName;
    public UILabel m_TroopCount;

    public void SetData(UnitGroup.UnitRecord record)
    {
        Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(record.internalId);
        if (unitInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(m_TroopIcon, unitInfo.Troop_ICON, null);
            m_TroopName.text = I2.Loc.ScriptLocalization.Get(unitInfo.Troop_Name_LOC_ID, true);
            m_TroopCount.text = Utils.FormatThousands(record.value.ToString());
        }
    }

}
