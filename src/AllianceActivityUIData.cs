/*
 * Builds a round-based alliance event entry. Its main config ID is resolved through the sub-config
 * of the current round. When selected before the window opens, it shows the not-started popup.
 * Once the event is running, it shows a toast for players without an alliance, or otherwise opens
 * the alliance event dialog with the RoundActivityData.
 */
using System;
using UI;
public class AllianceActivityUIData : RoundActivityUIData
{

	
	public AllianceActivityUIData ()
	{
		
	}


	public override int ActivityMainConfigID 
	{
		get 
		{
			// Needs both CurrentRound and the sub-config lookup to be non-null. Any ID it returns
			// goes through GetActivityMainInfo for names and images.
			AllianceActivitySubInfo subInfo= ConfigManager.inst.DB_AllianceActivityMainSub.GetData(CurrentRound.ActivitySubConfigID);
			return subInfo.ActivityMainID;
		}
	}


	public override string EventKey 
	{
		get 
		{
			return "alliance_activity";		
		}
	}


	public override ActivityType Type
	{
		get
		{
			return ActivityType.AllianceActivity;
		}
	}

	public override string GetNormalDesc ()
	{
		return I2.Loc.ScriptLocalization.Get("event_alliance_one_line_description", true);
	}
	public override string GetUnStartDesc ()
	{
		return I2.Loc.ScriptLocalization.Get("event_alliance_description", true);
	}
	
	/// <summary>
	/// The start check runs first, so a player with no alliance still gets the not-started popup
	/// before the event opens.
	/// </summary>
	public override void DisplayActivityDetail()
	{
		RoundActivityData activityData = Data as RoundActivityData;
		if(!IsStart())
		{
			ActivityNotStartPopup.Parameter parameter = new ActivityNotStartPopup.Parameter();
			parameter.baseData = this;
			UIManager.inst.OpenPopup("Activity/ActivityNotStartedPopup", parameter);
		}
		else
		{
			// An allianceId of zero or less counts as no alliance. The toast stays for 4 seconds
			// and the dialog is never opened.
			if(PlayerData.inst.allianceId <= 0)
			{
				//don't have alliance
				string content = I2.Loc.ScriptLocalization.Get("toast_not_join_alliance_event", true);
				UIManager.inst.toast.Show(content, null, 4.0f, false);
				return;
			}
			
			UIManager.inst.OpenDlg("Activity/AllianceEventlDlg",
			                       new AllianceActivityDetailDlg.Parameter(){data = activityData}, 
			                       true, 
			                       true, 
			                       true);
		}
	}
}
