/*
 * Static UI helpers: a label for resource requirements and two methods that empty NGUI grids and
 * tables.
 */
using DB;
using UnityEngine;

public class UIUtils
{
	/// <summary>
	/// Writes "have/need" from the city's current resource, with have in red when short, and
	/// returns whether there is enough; have 500 and need 800 give red text and false.
	/// </summary>
	public static bool FormatResourceRequireLabel(UILabel label, double need, CityResourceInfo.ResourceType resourceType)
    {
		CityData city = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
		long count = (long)city.resources.GetCurrentResource(resourceType);
		if (need > count)
		{
			label.text = "[ff0000]" + Utils.FormatShortThousandsLong(count) + "[-]/" + Utils.FormatShortThousands((int)need);
		}
		else
		{
			label.text = Utils.FormatShortThousandsLong(count) + "/" + Utils.FormatShortThousands((int)need);
		}
		return need <= count;
	}
	public static void CleanGrid(UIGrid parent)
	{
		// Remove
		foreach (Transform t in parent.GetChildList())
		{
			t.gameObject.SetActive(false);
			t.transform.parent = null;
			UnityEngine.Object.Destroy(t.gameObject);
		}
	}
	public static void ClearTable(UITable parent)
	{
		// Same removal as CleanGrid, applied to a UITable.
		foreach (Transform t in parent.GetChildList())
		{
			t.gameObject.SetActive(false);
			t.transform.parent = null;
			UnityEngine.Object.Destroy(t.gameObject);
		}
	}
}
