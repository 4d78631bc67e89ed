/*
 * Builds the solo event entry. The window and ActivityID come from the PersonalActivityData in
 * Data. Icons use fixed art and text. Selecting it opens the personal activity detail dialog.
 */
using System;
using UI;
public class PersonalActivityUIData : ActivityBaseUIData
{
	private PersonalActivityData _personalActivityData;

	public PersonalActivityUIData ()
	{
		
	}
	
	/// <summary>
	/// Caches the record after the first successful cast. A failed cast is retried on the next
	/// read.
	/// </summary>
	protected PersonalActivityData PersonalData
	{
		get { 
			if(_personalActivityData == null)
			{
				_personalActivityData = Data as PersonalActivityData;
			}
			return _personalActivityData;
		}
	}
	
	public override string EventKey 
	{
		get 
		{
			return "single_activity";		
		}
	}
	
	public override int StartTime 
	{
		get 
		{
			return PersonalData.StartTime;
		}
	}
	
	public override int EndTime 
	{
		get 
		{
			return PersonalData.EndTime;
		}
	}
	
	public override ActivityType Type
	{
		get
		{
			return ActivityType.Personal;
		}
	}
	
	
	public override IconData GetNormalIconData ()
	{
		IconData iconData = new IconData();
		
		iconData.image= "Texture/Events/solo_activity_icon";
		iconData.contents = new string[2];
		iconData.contents[0] = Utils.XLAT("event_solo_event_name");
		iconData.contents[1] = Utils.XLAT("event_solo_event_one_line_description");
		iconData.Data = this;
		return iconData;
	}
	
	/// <summary>
	/// The second content line is set to an empty string, while the normal icon has a one-line
	/// description.
	/// </summary>
	public override IconData GetADIconData ()
	{
		IconData iconData = new IconData();
		
		iconData.image= "Texture/Events/solo_activity_big";
		iconData.contents = new string[2];
		iconData.contents[0] = Utils.XLAT("event_solo_event_name");
		iconData.contents[1] = string.Empty;
		return iconData;
	}
	
	public override void DisplayActivityDetail ()
	{
		PersonalActivityDetailDlg.Parameter parameter = new PersonalActivityDetailDlg.Parameter();
		// Casts Data again, this time to ActivityBaseData rather than using PersonalData. The
		// dialog receives null if Data is not that type.
		parameter.data = Data as ActivityBaseData;
		UIManager.inst.OpenDlg("Activity/PersonalActivityDetailDlg", parameter, true, true, true);
	}
	
	public override int ActivityID 
	{
		get 
		{
			return PersonalData.ActivityId;
		}
	}
}
