/*
 * Builds the dragon knight arena entry. StartTime and EndTime come from the DKArenaActivityData in
 * Data, so the base IsStart and IsFinish use that window. The countdown outside the window targets
 * NextTime instead of StartTime. Selecting the entry needs the player's dragon knight data;
 * without it a toast appears instead of the arena dialog.
 */
using System;
using UI;

public class DKArenaActivityUIData : ActivityBaseUIData
{
	public DKArenaActivityUIData ()
	{
		
	}
	
	/// <summary>
	/// Casts Data again on every read without caching, and yields null if Data holds another type.
	/// </summary>
	protected DKArenaActivityData ArenaData
	{
		get{return Data as DKArenaActivityData;}
	}
	
	public override string EventKey 
	{
		get 
		{
			return "dk_arena_activity";		
		}
	}
	
	public override ActivityType Type
	{
		get
		{
			return ActivityType.DKAreana;
		}
	}

	/// <summary>
	/// Outside the window, NextTime is cast to int before the subtraction. Example: NextTime 1000
	/// at time 400 gives 600, both before the start and after the end.
	/// </summary>
	public override int GetRemainTime ()
	{
		if(IsStart())
		{
			return EndTime - NetServerTime.inst.ServerTimestamp;
		}
		else
		{
			return (int)ArenaData.NextTime - NetServerTime.inst.ServerTimestamp;
		}
	}
	
	public override int StartTime 
	{
		get 
		{
			return ArenaData.StartTime;
		}
	}
	
	public override int EndTime 
	{
		get 
		{
			return ArenaData.EndTime;
		}
	}
	
	public override void DisplayActivityDetail()
	{
		// A null dragonKnightData shows the "not summoned" toast for 4 seconds and opens nothing.
		if(null == PlayerData.inst.dragonKnightData)
		{
			string content = I2.Loc.ScriptLocalization.Get("toast_dragon_knight_not_summoned_yet", true);
			UIManager.inst.toast.Show(content, null, 4.0f, false);
		}
		else
			UIManager.inst.OpenDlg("DKArena/DKArenaMainDlg", null, true, true, true);
	}
	
	public override IconData GetNormalIconData ()
	{
		IconData iconData = new IconData();
		
		iconData.image = "Texture/Events/icon_dragonsoularean";
		iconData.contents = new string[2];
		iconData.contents[0] = Utils.XLAT("event_dragon_knight_arena_title");
		iconData.contents[1] = Utils.XLAT("event_dragon_knight_arena_one_line_description");
		iconData.Data = this;
		return iconData;
	}
	
	/// <summary>
	/// Unlike the normal icon, this AD icon leaves Data unset.
	/// </summary>
	public override IconData GetADIconData ()
	{
		IconData iconData = new IconData();
		
		iconData.image = "Texture/Events/dragonsoul_Arean_image_big";
		iconData.contents = new string[2];
		iconData.contents[0] = Utils.XLAT("event_dragon_knight_arena_title");
		iconData.contents[1] = Utils.XLAT("event_dragon_knight_arena_one_line_description");
		
		return iconData;
	}
}
