/*
 * Provides the base model for an event entry on the activity screens. Subclasses override the time
 * window, event key, type, icons and detail action. IsStart, IsFinish, GetRemainTime and TimePre
 * turn StartTime and EndTime into a status by comparing them with the server timestamp. With the
 * base values (start 0, end 0) an entry counts as finished once the timestamp is zero or more.
 */
using System;

public class ActivityBaseUIData
{
	public enum ActivityType
	{
		None,
		TimeLimit,
		AllianceBoss,
		AllianceActivity,
		Festival,
		Knight,
		Personal,
		Pit,
		KingdomWar,
		WorldBoss,
		DKAreana

	}
	
	/// <summary>
	/// The record that feeds this entry, kept untyped. Each subclass casts it to its own data type.
	/// </summary>
	private object _data;
	
	/// <summary>
	/// Never assigned in this class, so the base Type returns ActivityType.None, the enum's default
	/// value.
	/// </summary>
	private ActivityType _type;
	
	public ActivityBaseUIData()
	{
	}
	
	public object Data
	{
		get { return _data; }
		set { _data = value; }
	}
	
	public virtual int StartTime
	{
		get
		{
			return 0;
		}
	}
	
	public virtual int EndTime
	{
		get
		{
			return 0;
		}
	}
	public virtual bool ShowADTime
	{
		get
		{
			return true;
		}
	}
	public virtual string EventKey
	{
		get
		{
			return string.Empty;
		}
	}
	
	public virtual int ActivityID
	{
		get
		{
			return 0;
		}
	}
	/// <summary>
	/// Gives a localization key for the countdown prefix. It is the "finishes" key only while
	/// IsStart is true, so both before start and after the end it gives the "starts" key.
	/// </summary>
	public virtual string TimePre
	{
		get
		{
			if(IsStart())
			{
				return "event_finishes_num";
			}
			else
			{
				return "event_starts_num";
			}
		}
	}
	public virtual ActivityType Type
	{
		get { return _type; }
	}
	
	
	/// <summary>
	/// The window is half-open. It is true at exactly StartTime and false at exactly EndTime.
	/// </summary>
	public bool IsStart()
	{
		return StartTime <= NetServerTime.inst.ServerTimestamp 
			&& EndTime > NetServerTime.inst.ServerTimestamp;
	}
	
	public bool IsFinish()
	{
		return EndTime <= NetServerTime.inst.ServerTimestamp;
	}
	
	/// <summary>
	/// Example with start 100 and end 200: at time 150 it gives 50 seconds until the end, and at
	/// time 50 it gives 50 seconds until the start. Past the end the start branch runs, so at time
	/// 250 it gives -150.
	/// </summary>
	public virtual int GetRemainTime()
	{
		if (IsStart())
		{
			return EndTime - NetServerTime.inst.ServerTimestamp;
		}
		else
		{
			return StartTime - NetServerTime.inst.ServerTimestamp;
		}
	}
	
	
	public virtual IconData GetADIconData()
	{
		return null;
	}
	
	public virtual IconData GetUnstartIconData()
	{
		return null;
	}
	
	public virtual IconData GetNormalIconData()
	{
		return null;
	}

	public virtual void DisplayActivityDetail()
	{
		
	}

}
