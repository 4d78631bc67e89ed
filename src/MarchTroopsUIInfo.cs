/*
 * Turns the troops of one march into icon entries, one per unit type, and hands them to an
 * IconGroup. Each entry holds the unit portrait path, the localized unit name, the troop count and
 * the tier as a Roman numeral. Entries are ordered by tier from highest to lowest, with ties
 * ordered by ascending Priority. A missing march or troop map yields an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

public class MarchTroopsUIInfo: MonoBehaviour
{
	private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";

	public IconGroup skillGroup;

	public void SetData(long march_id)
	{
		skillGroup.CreateIcon(GetSkillIconData(march_id));
	}

	private List<IconData> GetSkillIconData(long march_id)
	{
		List<IconData> ret = new List<IconData>();
		MarchData m = DBManager.inst.DB_March.Get(march_id);
		Dictionary<Unit_StatisticsInfo, int> d = new Dictionary<Unit_StatisticsInfo, int>();
		List<Unit_StatisticsInfo> sortList = new List<Unit_StatisticsInfo>();
		if (m != null)
		{
			if (m.troopsInfo.troops != null)
			{
				Unit_StatisticsInfo u;
				foreach (string key in m.troopsInfo.troops.Keys)
				{
					u = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
					// Dictionary.Add throws if two troop keys resolve to the same unit info
					// object.
					d.Add(u, m.troopsInfo.troops[key].Count);
					sortList.Add(u);
				}

				sortList.Sort(CompareFun);
				for (int i = 0; i < sortList.Count; i++)
				{
					u = sortList[i];
					string iconName = string.Format("{0}{1}", TEXTURE_PATH_PRE, u.Image);
					string title = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", u.ID, "_name"), true);
					string count = d[u].ToString();

					IconData iconData = new IconData(iconName, new string[] { title, count, Utils.GetRomaNumeralsBelowTen(u.Troop_Tier) });
					ret.Add(iconData);
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns -1 when a has the higher tier, so tier 3 sorts before tier 1; within the same tier
	/// the lower Priority comes first.
	/// </summary>
	private int CompareFun(Unit_StatisticsInfo a, Unit_StatisticsInfo b)
	{
		if (a.Troop_Tier == b.Troop_Tier)
		{
			return a.Priority.CompareTo(b.Priority);
		}
		else if (a.Troop_Tier < b.Troop_Tier)
		{
			return 1;
		}

		return -1;
	}

	public void Clear()
	{
		if (skillGroup != null)
		{
			skillGroup.Clear();
		}
	}
}
