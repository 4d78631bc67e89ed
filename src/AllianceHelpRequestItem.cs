/*
 * Fills one help-request row from an AllianceHelpData: requester name and portrait, a task
 * description, and help progress as a "done/total" label and bar. GetTaskString reads event_type
 * from the request's trace table and builds a localized text for building, demolishing, research,
 * healing and forging. Any other event type gives an empty string.
 */
using System.Collections;
using UnityEngine;
using DB;
using I2.Loc;

public class AllianceHelpRequestItem : MonoBehaviour
{
	public UITexture m_RankIcon;
	public UILabel m_PlayerName;
	public UILabel m_TaskLabel;
	public UILabel m_HelpCountLabel;
	public UIProgressBar m_ProgressBar;

	private AllianceHelpData m_AllianceHelpData;

	public void SetDetails(AllianceHelpData help)
	{
		m_AllianceHelpData = help;
		// A null request stores null and leaves every label as it was.
		if (m_AllianceHelpData == null)
			return;

		UserData userData = DBManager.inst.DB_User.Get(help.identifier.uid);
		if (userData != null)
		{
			m_PlayerName.text = userData.userName;
			CustomIconLoader.Instance.requestCustomIcon(m_RankIcon, userData.PortraitIconPath, userData.Icon);
		}
		else
		{
			D.error("[AllianceHelpRequestItem]SetDetails: Bad user data!");
			m_PlayerName.text = string.Empty;
		}

		m_TaskLabel.text = GetTaskString(help.trace);

		int helpCount = help.GetLogCount();
		// Example: 2 helps done and 3 still available give "2/5" and a bar value of 0.4. When both
		// are 0, the float division 0f / 0 gives NaN.
		int helpTotal = help.helpAvailable + helpCount;

		m_HelpCountLabel.text = string.Format("{0}/{1}", helpCount, helpTotal);
		m_ProgressBar.value = (float)helpCount / helpTotal;
	}

	private string GetTaskString(Hashtable ht)
	{
		// A missing trace or event_type logs an error and yields empty text.
		if (null == ht || !ht.ContainsKey("event_type"))
		{
			Debug.LogError(string.Format("[AllianceHelpRequestItem]GetTaskString: missing event_type! <{0}>", m_AllianceHelpData.identifier.ToString()));
			return string.Empty;
		}

		int event_type = 0;
		// A value that does not parse leaves event_type at 0.
		int.TryParse(ht["event_type"].ToString(), out event_type);
		switch ((JobEvent)event_type)
		{
			case JobEvent.JOB_BUILDING_CONSTRUCTION:
				{
					int building_internal_id = 0;
					int.TryParse(ht["building_internal_id"].ToString(), out building_internal_id);
					BuildingInfo build = ConfigManager.inst.DB_Building.GetData(building_internal_id);
					// Construction shows Building_Lvl + 1, while demolition below shows
					// Building_Lvl as stored.
					return string.Format(ScriptLocalization.Get("alliance_help_uppercase_build_description", true), build.Building_Lvl + 1, ScriptLocalization.Get(build.Building_LOC_ID, true));
				}

			case JobEvent.JOB_BUILDING_DECONSTRUCTION:
				{
					int building_internal_id = 0;
					int.TryParse(ht["building_internal_id"].ToString(), out building_internal_id);
					BuildingInfo build = ConfigManager.inst.DB_Building.GetData(building_internal_id);
					return string.Format(ScriptLocalization.Get("alliance_help_uppercase_demolish_description", true), build.Building_Lvl, ScriptLocalization.Get(build.Building_LOC_ID, true));

				}

			case JobEvent.JOB_RESEARCH:
				{
					int research_id = 0;
					int.TryParse(ht["research_id"].ToString(), out research_id);
					TechLevel item = ResearchManager.inst.GetTechLevel(research_id);
					return string.Format(ScriptLocalization.Get("alliance_help_uppercase_research_description", true), item.Level, ScriptLocalization.Get(item.Name, true));

				}

			case JobEvent.JOB_HEALING_TROOPS:
				return ScriptLocalization.Get("alliance_help_uppercase_heal_description", true);

			case JobEvent.JOB_FORGE:
				{
					// The forge cases use int.Parse, which throws on a non-numeric equip_id,
					// unlike the TryParse calls above.
					int equip_id = int.Parse(ht["equip_id"].ToString());
					ConfigEquipmentMainInfo info = ConfigManager.inst.GetEquipmentMain(BagType.Hero).GetData(equip_id);
					return string.Format(ScriptLocalization.Get("alliance_help_uppercase_forge_description", true), info.LocName);

				}

			case JobEvent.JOB_DK_FORGE:
				{
					int equip_id = int.Parse(ht["equip_id"].ToString());
					// Same text key as hero forging; only the equipment table, DragonKnight,
					// differs.
					ConfigEquipmentMainInfo info = ConfigManager.inst.GetEquipmentMain(BagType.DragonKnight).GetData(equip_id);
					return string.Format(ScriptLocalization.Get("alliance_help_uppercase_forge_description", true), info.LocName);

				}
		}

		return string.Empty;
	}
}
