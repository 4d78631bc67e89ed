/*
 * One row of the detail grid: it looks up a unit's statistics by id and fills in its name, icon,
 * count and tier as a Roman numeral. SetupTroop shows a city/all pair, while SetupTrap shows a
 * single count.
 */
using UnityEngine;
using I2.Loc;

public class ParadeGroundDlgDetailSlot : MonoBehaviour {

	[SerializeField]
	protected Panel panel = null;
	/// <summary>
	/// tmpInfo is used directly, so the id must have a statistics row; the dialog passes only ids
	/// it found there.
	/// </summary>
	public void SetupTrap(string trapID, int troopCount)
	{
		Unit_StatisticsInfo tmpInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(trapID);
		panel.troopName.text = ScriptLocalization.Get(tmpInfo.Troop_Name_LOC_ID, true);
		BuilderFactory.Instance.HandyBuild(panel.icon, tmpInfo.Troop_ICON, null);
		panel.troopCount.text = Utils.FormatShortThousands(troopCount);
		panel.troopLevel.text = Utils.GetRomaNumeralsBelowTen(tmpInfo.Troop_Tier);
	}

	public void SetupTroop(string troopID, int cityTroopCount, int allTroopCount)
	{
		Unit_StatisticsInfo tmpInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(troopID);
		panel.troopName.text = ScriptLocalization.Get(tmpInfo.Troop_Name_LOC_ID, true);
		BuilderFactory.Instance.HandyBuild(panel.icon, tmpInfo.Troop_ICON, null);
		panel.troopCount.text = string.Format("{0}/{1}", Utils.FormatShortThousands(cityTroopCount), Utils.FormatShortThousands(allTroopCount));
		panel.troopLevel.text = Utils.GetRomaNumeralsBelowTen(tmpInfo.Troop_Tier);
	}

	[System.Serializable]
	protected class Panel
	{
		public UITexture icon;
		public UILabel troopName;
		public UILabel troopCount;
		public UILabel troopLevel;
	}
}
