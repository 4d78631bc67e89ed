/*
 * Builds a round-based event entry. The RoundActivityData in Data supplies the overall window, the
 * current round, the total round count and the ranking flag. Names, images and AD descriptions
 * come from the DB_ActivityMain row selected by ActivityMainConfigID. That ID is 0 here, so those
 * lookups return null and the text falls back to empty strings unless a subclass overrides the ID.
 * IsOpenRanking chooses between the two name and AD-description variants.
 */
using System.Collections.Generic;

public class RoundActivityUIData : ActivityBaseUIData
{
	private RoundActivityData _activty;
	
	public RoundActivityUIData ()
	{
		
	}
	
	/// <summary>
	/// Caches the record after the first successful cast. A failed cast is retried on the next
	/// read.
	/// </summary>
	protected RoundActivityData Activty
	{
		get {
			if(_activty == null)
			{
				_activty = Data as RoundActivityData;
			}
			return _activty; 
		}	
	}
	
	public override string EventKey 
	{
		get 
		{
			return "integral_config";		
		}
	}
	
	public bool IsOpenRanking
	{
		get
		{
			return Activty.IsOpenRanking;
		}
	}
	
	protected RoundActivityData.RoundData CurrentRound
	{
		get {
			return Activty.CurrentRound;
		}
	}
	
	public override int StartTime 
	{
		get 
		{
			return Activty.StartTime;
		}
	}
	
	public override int EndTime 
	{
		get 
		{
			return Activty.EndTime;
		}
	}
	
	
	protected int TotalRound
	{
		get {
			return Activty.TotalRounds;
		}
	}
	/// <summary>
	/// The current round's number, shown as the stage number.
	/// </summary>
	protected int RoundIndex
	{
		get 
		{
			return CurrentRound.index;
		}
	}
	
	public virtual int ActivityMainConfigID
	{
		get
		{
			return 0;
		}
	}
	/// <summary>
	/// Only positive IDs are looked up; zero or negative gives null.
	/// </summary>
	public ActivityMainInfo GetActivityMainInfo()
	{
		if(ActivityMainConfigID > 0)
		{
			ActivityMainInfo info = ConfigManager.inst.DB_ActivityMain.GetData(ActivityMainConfigID);
			return info;
		}
		
		return null;
	}
	
	public string GetName ()
	{
		ActivityMainInfo info = GetActivityMainInfo();
		if(info != null)
		{
			return IsOpenRanking ? info.LocalName : info.LocalName1;
		}
		
		return string.Empty;
	}
	
	protected string GetNormalImage ()
	{
		ActivityMainInfo info = GetActivityMainInfo();
		if(info != null)
		{
			return info.IconPath;
		}
		
		return string.Empty;
	}
	
	
	protected string GetADImage ()
	{
		ActivityMainInfo info = GetActivityMainInfo();
		if(info != null)
		{
			return info.ADImagePath;
		}
		
		return string.Empty;
	}
	
	protected string GetUnStartImage()
	{
		return "Texture/GUI_Textures/mail_report_winner";
	}
	
	public virtual string GetNormalDesc ()
	{
		return I2.Loc.ScriptLocalization.Get("event_in_preparation_description", true);
	}
	
	
	protected string GetProgressDesc()
	{
		Dictionary<string, string> para = new Dictionary<string, string>();
		// Example: round index 2 of 5 fills placeholder "1" with "2/5". A space and GetName
		// follow.
		para.Add("1", RoundIndex + "/" + TotalRound);
		
		string baseDesc =  I2.Loc.ScriptLocalization.GetWithPara("event_stage_num", para, true) + " "+ GetName();
		return baseDesc;
	}
	
	public virtual string GetUnStartDesc ()
	{
		return GetNormalDesc();
	}
	
	protected  string GetADDesc ()
	{
		ActivityMainInfo info = GetActivityMainInfo();
		if(info != null)
		{
			return IsOpenRanking ? info.LocalADDesc : info.LocalADDesc1;
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// While running, the countdown targets the current round's end, not the overall end. Example:
	/// window 0 to 10000, round ends 4000, time 3000 gives 1000, while GetTotalRemainTime gives
	/// 7000.
	/// </summary>
	public override int GetRemainTime ()
	{
		int returnValue = 0;
		if(IsStart())
		{
			returnValue = CurrentRound.EndTime - NetServerTime.inst.ServerTimestamp;
		}
		else
		{
			returnValue = StartTime - NetServerTime.inst.ServerTimestamp;
		}

		return returnValue;
	}
	
	public int GetTotalRemainTime()
	{
		int returnValue = 0;
		if(IsStart())
		{
			returnValue = EndTime - NetServerTime.inst.ServerTimestamp;
		}
		else
		{
			returnValue = StartTime - NetServerTime.inst.ServerTimestamp;
		}
		
		return returnValue;
	}

	/// <summary>
	/// Returns null when there is no current round.
	/// </summary>
	public override IconData GetADIconData ()
	{
		IconData iconData = null;
		if(CurrentRound != null)
		{
			//valid data
			iconData = new IconData();
			iconData.image = GetADImage();
			iconData.contents = new string[2];
			iconData.contents[0] = GetName();
			iconData.contents[1] = GetADDesc();
		}
		return iconData;
	}
	
	
	public override IconData GetNormalIconData ()
	{
		IconData iconData = null;
		
		if(CurrentRound != null)
		{
			//valid data
			iconData = new IconData();
			iconData.image = GetNormalImage();
			iconData.contents = new string[2];
			iconData.contents[0] = GetName();
			iconData.contents[1] = GetNormalDesc();
			iconData.Data = this;
		}
		return iconData;
	}
	
	/// <summary>
	/// Unlike the other two icon builders, this one does not check CurrentRound. It always returns
	/// a one-entry contents array holding GetUnStartDesc.
	/// </summary>
	public override IconData GetUnstartIconData ()
	{
		IconData iconData = new IconData();
		iconData.image = GetUnStartImage();
		iconData.contents = new string[1];
		iconData.contents[0] = GetUnStartDesc();
		iconData.Data = this;
		return iconData;
	}
}
