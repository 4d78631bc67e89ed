/*
 * Builds a festival event entry. The time window and ActivityID come from the
 * ActivityManager.FestivalActivityData in Data. Icons and detail routing come from the festival
 * config row looked up by that activity ID. ShowADTime is false. If the row is missing, both icon
 * getters return null, but DisplayActivityDetail still opens the festival dialog.
 */
using System;
using UI;

public class FestivalActivityUIData : ActivityBaseUIData
{
	private ActivityManager.FestivalActivityData _festival;

	public FestivalActivityUIData ()
	{
		
	}
	
	/// <summary>
	/// Caches the record after the first successful cast. A failed cast is tried again on each
	/// read.
	/// </summary>
	protected ActivityManager.FestivalActivityData Festival
	{
		get { 
			if(_festival == null)
			{
				_festival = Data as ActivityManager.FestivalActivityData;
			}
			return _festival;
		}
	}
	
	public override string EventKey 
	{
		get 
		{
			return "festival_activity";		
		}
	}
	
	public override ActivityType Type
	{
		get
		{
			return ActivityType.Festival;
		}
	}
	
	public override bool  ShowADTime 
	{
		get 
		{
			return false;
		}
	}
	
	public override int StartTime 
	{
		get 
		{
			return Festival.startTime;
		}
	}
	
	public override int EndTime 
	{
		get 
		{
			return Festival.endTime;
		}
	}
	
	public override int ActivityID
	{
		get
		{
			return Festival.activityId;
		}
	}
	
	/// <summary>
	/// Uses the config's outImagePath, while the normal icon uses outIconPath. Both share the title
	/// and description, and only the normal icon sets Data.
	/// </summary>
	public override IconData GetADIconData ()
	{
		IconData iconData = null;
		FestivalInfo info = ConfigManager.inst.DB_FestivalActives.GetData(Festival.activityId);
		if(info != null)
		{
			iconData = new IconData();
			iconData.image = info.outImagePath;
			iconData.contents = new string[2];
			iconData.contents[0] = info.Loc_outTitle;
			iconData.contents[1] = info.Loc_outDescription;
		}
		return iconData;
	}
	
	public override IconData GetNormalIconData ()
	{
		IconData iconData = null;
		FestivalInfo info = ConfigManager.inst.DB_FestivalActives.GetData(Festival.activityId);
		if(info != null)
		{
			iconData = new IconData();
			iconData.image = info.outIconPath;
			iconData.contents = new string[2];
			iconData.contents[0] = info.Loc_outTitle;
			iconData.contents[1] = info.Loc_outDescription;
			iconData.Data = this;
		}
		return iconData;
	}
	
	public override void DisplayActivityDetail()
	{
		
		FestivalInfo info = ConfigManager.inst.DB_FestivalActives.GetData(Festival.activityId);
		if(info != null)
		{
			// The type "exchange" is shown inside the ActivityMainDlg found through GetDlg, and if
			// that returns null nothing is shown. Any other type opens FestivalEventDlg with this
			// ActivityID.
			switch(info.type)
			{
				
			case "exchange":
				ActivityMainDlg tmp_MainDlg = UIManager.inst.GetDlg<ActivityMainDlg>("Activity/ActivityMainDlg");
				if(tmp_MainDlg != null)
				{
					tmp_MainDlg.ShowFestivalEntrance(this.ActivityID);
				}
				break;
			default:
				UIManager.inst.OpenDlg("Activity/FestivalEventDlg",
				                       new ActivityFestivalDlg.Params(){festivalActivetyInternalId = this.ActivityID}
				,true, true, true);
				break;
			}
		}
		else
		{
			// A missing config row takes the same path as the default case.
			UIManager.inst.OpenDlg("Activity/FestivalEventDlg",
			                       new ActivityFestivalDlg.Params(){festivalActivetyInternalId = this.ActivityID}, 
			                       true, true, true);
		}
	}
}
