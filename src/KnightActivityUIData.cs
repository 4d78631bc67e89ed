/*
 * Builds the fallen knight entry. The window, ID and finish flags come from the
 * ActivityManager.FallenKnightData in Data. Icons come from the DB_ActivityMain row for
 * activityId. TimePre and GetRemainTime work together. Once a run is finished (or activityTime is
 * before startTime), the final 12 hours of the window show a rewards timer. Otherwise a running
 * event counts down to 12 hours before EndTime.
 */
using System;
using UI;
public class KnightActivityUIData : ActivityBaseUIData
{
	private ActivityManager.FallenKnightData _knightData;

	public KnightActivityUIData ()
	{
		
	}
	
	/// <summary>
	/// Caches the record after the first successful cast. A failed cast is retried on the next
	/// read.
	/// </summary>
	protected ActivityManager.FallenKnightData KnightData
	{
		get 
		{
			if(_knightData == null)
			{
				_knightData = Data as ActivityManager.FallenKnightData;
			}
			return _knightData;
		}
	}
	public override string EventKey 
	{
		get 
		{
			return "knight_activity";		
		}
	}
	
	public override int ActivityID
	{
		get
		{
			return KnightData.activityId;
		}
	}
	
	public override ActivityType Type
	{
		get
		{
			return ActivityType.Knight;
		}
	}
	
	public override int StartTime 
	{
		get 
		{
			return KnightData.startTime;
		}
	}
	
	public override int EndTime 
	{
		get 
		{
			return KnightData.endTime; 
		}
	}

	public override int GetRemainTime ()
	{
		if(!IsStart())
		{
			//not start
			return StartTime - NetServerTime.inst.ServerTimestamp;
		}
		else
		{
			int delay  = 0;
			// Compares against the key that TimePre returns. The rewards-timer key skips the
			// offset and counts down to EndTime itself.
			if(this.TimePre == "event_finishes_num") //event not finish.
			{
				// 12 * 60 * 60 = 43200 seconds. Example: EndTime 100000 at time 50000 gives 100000
				// - 50000 - 43200 = 6800.
				delay = 12 * 60 * 60; //advance 12h
			}
			return EndTime - NetServerTime.inst.ServerTimestamp - delay;
		}
	}
	
	public override string TimePre 
	{
		get 
		{
			if(IsStart())
			{
				// Both conditions must hold: the run is finished or its activityTime is before
				// startTime, and at most 43200 seconds remain before endTime. If either fails, the
				// finishes key is returned.
				if(KnightData.isFinished || 
				   KnightData.activityTime < KnightData.startTime)
				{
					if(KnightData.endTime - NetServerTime.inst.ServerTimestamp <= 12 * 60 * 60 )
					   {
						   return "event_rewards_timer";
					   }
				}
				
				return "event_finishes_num";
			}
			else
			{
				return "event_starts_num";
			}
			
		}
	}
	
	/// <summary>
	/// Returns null when no config row exists for activityId.
	/// </summary>
	public override IconData GetNormalIconData ()
	{
		IconData iconData = null;
		ActivityMainInfo info = ConfigManager.inst.DB_ActivityMain.GetData(KnightData.activityId);
		if(info != null)
		{
			iconData = new IconData();
			iconData.image = info.IconPath;
			iconData.contents = new string[2];
			iconData.contents[0] = info.LocalName;
			iconData.contents[1] = info.LocalDesc;
			iconData.Data = this;
		}
		return iconData;
	}
	
	public override IconData GetADIconData ()
	{
		IconData iconData = null;
		ActivityMainInfo info = ConfigManager.inst.DB_ActivityMain.GetData(KnightData.activityId);
		if(info != null)
		{
			iconData = new IconData();
			iconData.image = info.ADImagePath;
			iconData.contents = new string[2];
			iconData.contents[0] = info.LocalName;
			iconData.contents[1] = info.LocalDesc;
		}
		return iconData;
	}
	
	/// <summary>
	/// Opens the entry dialog keyed by ActivityID whatever the current state.
	/// </summary>
	public override void DisplayActivityDetail()
	{
		UIManager.inst.OpenDlg("Activity/FallenKnightEntryDlg", 
		                       new ActivityFallenKnightDlg.Params(){internalId = this.ActivityID}, 
		                       true, 
		                       true, 
		                       true);
	}
}
