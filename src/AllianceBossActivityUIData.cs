/*
 * Builds the alliance boss event entry with fixed art and localized title and description. It does
 * not override StartTime or EndTime, so the inherited status checks use the base zero window.
 * Selecting it opens the alliance boss details dialog with no parameter.
 */
using System;
using UI;

public class AllianceBossActivityUIData : ActivityBaseUIData
{
	public AllianceBossActivityUIData ()
	{
		
		
	}
	
	
	public override ActivityType Type
	{
		get
		{
			return ActivityBaseUIData.ActivityType.AllianceBoss;
		}
	}
	
	public override string EventKey 
	{
		get 
		{
			return "alliance_boss";		
		}
	}
	
	
	
	
	/// <summary>
	/// Only this normal icon carries the entry back through iconData.Data. The AD icon below leaves
	/// Data unset.
	/// </summary>
	public override IconData GetNormalIconData ()
	{
		IconData iconData = new IconData();
		
		iconData.image = "Texture/Events/icon_alliance_boss";
		iconData.contents = new string[2];
		iconData.contents[0] = Utils.XLAT("alliance_portal_challenge_title");
		iconData.contents[1] = Utils.XLAT("alliance_portal_challenge_one_line_description");
		iconData.Data = this;
		return iconData;
	}
	
	public override IconData GetADIconData ()
	{
		IconData iconData = new IconData();
		
		iconData.image = "Texture/Events/alliance_boss_image_big";
		iconData.contents = new string[2];
		iconData.contents[0] = Utils.XLAT("alliance_portal_challenge_title");
		iconData.contents[1] = Utils.XLAT("alliance_portal_challenge_one_line_description");
		return iconData;
	}
	
	
	public override void DisplayActivityDetail()
	{
		UIManager.inst.OpenDlg("Alliance/AllianceBossDetailsDlg", null, true, true, true);
	}
}
