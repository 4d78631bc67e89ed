/*
 * Builds a fortress banner's name and status line from the tile's fortress data and the alliance
 * that owns it. The name is the alliance acronym in parentheses followed by the fortress's own
 * name or a localized default. The status is the localized state in parentheses, and both stay
 * empty when there is no fortress data.
 */
using UnityEngine;
using DB;

public class PVPFortressBanner : SpriteBanner
{
	public TextMesh m_Status;
	public GameObject m_RootNode;

	public override void UpdateUI(TileData tile)
	{
		base.UpdateUI (tile);

		var fortressData = tile.FortressData;

		AllianceData data = fortressData != null ? DBManager.inst.DB_Alliance.Get (fortressData.allianceId) : null;

		string nameText = string.Empty;
		string statusText = string.Empty;

		if (data != null) {
			nameText += string.Format ("({0})", data.allianceAcronym);
		}
	
		if (fortressData != null)
		{
			statusText = string.Format("({0})", GetStateString(fortressData.State));
			AllianceBuildingStaticInfo staticInfo = ConfigManager.inst.DB_AllianceBuildings.Get(fortressData.ConfigId);
			// Type 1 buildings fall back to their config name and sit at y -60; every other type
			// falls back to the generic fortress name and sits lower, at -140.
			if(staticInfo.type == 1)
			{
				nameText += string.IsNullOrEmpty(fortressData.Name) ? staticInfo.LocalName : fortressData.Name;
				m_RootNode.transform.localPosition = new Vector3(0, -60, 0);
			}
			else
			{
				nameText += string.IsNullOrEmpty(fortressData.Name) ? Utils.XLAT("alliance_fortress_name") : fortressData.Name;
				m_RootNode.transform.localPosition = new Vector3(0, -140, 0);
			}
		}

		Name = nameText;
		m_Status.text = statusText;
	}

	/// <summary>
	/// Maps server state strings to localized labels; an unknown state returns empty, which leaves
	/// the status as "()".
	/// </summary>
	public static string GetStateString(string state)
	{
		switch (state)
		{
		case "unComplete":
			return Utils.XLAT("alliance_fort_status_unfinished");
		case "building":
			return Utils.XLAT("alliance_fort_status_under_construction");
		case "unDefend":
			return Utils.XLAT("alliance_fort_status_not_garrisoned");
		case "defending":
			return Utils.XLAT("alliance_fort_status_garrisoned");
		case "broken":
			return Utils.XLAT("alliance_fort_status_damaged");
		case "repairing":
			return Utils.XLAT("alliance_fort_status_repair");
		case "demolishing":
			return Utils.XLAT("alliance_fort_status_demolishing");
		default:
			return string.Empty;
		}
	}
}
