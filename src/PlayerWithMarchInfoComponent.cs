/*
 * Shows one watched march or rally: the owner's name, portrait, purpose, start and end
 * coordinates, and a per-second progress bar with remaining time. SetData must run before Init,
 * because Init reads m_Entity and the march or rally record through UpdateMarchType and
 * OnSecondHandler. Init subscribes OnSecondHandler to the Oscillator's second event and Dispose
 * removes it. Timing, progress color and purpose text depend on the watchtower level. The two goto
 * handlers use the stored data to queue a map jump and close the UI.
 */
using UnityEngine;
using DB;
using UI;

public class PlayerWithMarchInfoComponent : ComponentRenderBase
{
    public Icon icon;
    public UIButton actionBtn;
    public UIButton detailBtn;

    /// <summary>
    /// for UI bottom bar display
    /// </summary>
	public UILabel m_LeftTimeLabel;
	public UISprite m_ProgressForeground;
	public UISlider m_ProgressBar;
    /// <summary>
    /// Set by UpdateMarchType during Init and then placed third in the icon's label contents.
    /// </summary>
    public string purpose;
    public string lv = string.Empty;
    public MarchData marchData {get;protected set;}
    public RallyData rallyData {get; protected set;}

    public WatchEntity m_Entity;

    /// <summary>
    /// Kept after Init so the goto click handlers can read the coordinates and kingdom later.
    /// </summary>
    private PlayerWithMarchInfoComponentData d;

	private Color32 COORDS_COLOR = new Color32(0, 0, 225, 255);
    public override void Init()
    {
        base.Init();

        d = data as PlayerWithMarchInfoComponentData;
        // Example: acronym "ABC" and name "Bob" give "(ABC)Bob"; a null acronym concatenates as
        // nothing and leaves just the name.
        string acronym_ = d.acronym != null ? "("+d.acronym+")" : null;
        string username_ = acronym_ + d.user_name;
		
		uint colorIndex = Utils.GetRGBFromColor32(COORDS_COLOR);
		// NGUI color markup; each "[-]" below closes the color opened before it.
		string color = "[0000ff]";
		var towerLevel = WatchtowerUtilities.GetWatchtowerLevel();
		string xypos_ = string.Empty;
		if(!string.IsNullOrEmpty(d.x))
		{
			int k_num = 0;
			// An unparsable kingdom leaves k_num at 0 for the pit-world check.
			int.TryParse(d.k,out k_num);
			if(MapUtils.IsPitWorld(k_num))
			{
				// Pit-world positions show a localized kingdom name instead of the K number.
				// Elsewhere, k "12", x "100" and y "200" become "K:[0000ff]12[-] X:[0000ff]100[-]
				// Y:[0000ff]200[-]".
				xypos_ = string.Format("{0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", color, Utils.XLAT("id_fire_kingdom"), "[-]", color, d.x, "[-]", color, d.y, "[-]");
			}
			else
			{
				xypos_ = string.Format("K:{0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", color, d.k, "[-]", color, d.x, "[-]", color, d.y, "[-]");
			}
		}
		else if (this.icon.labels[3] != null)
		{
			// Index 3 is the label that receives xypos_ in the contents array fed below, so it is
			// hidden when there is no start position.
			this.icon.labels[3].gameObject.SetActive(false);
		}

		string endxypos_ = string.Empty;
		// The destination string uses the start kingdom d.k, since no separate end kingdom is
		// stored.
		if(!string.IsNullOrEmpty(d.end_x))
		{
			int k_num = 0;
			int.TryParse(d.k,out k_num);
			if(MapUtils.IsPitWorld(k_num))
			{
				endxypos_ = string.Format("{0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", color, Utils.XLAT("id_fire_kingdom"), "[-]", color, d.end_x, "[-]", color, d.end_y, "[-]");								
			}
			else
			{
				endxypos_ = string.Format("K:{0}{1}{2} X:{3}{4}{5} Y:{6}{7}{8}", color, d.k, "[-]", color, d.end_x, "[-]", color, d.end_y, "[-]");
			}
		}		
		// The conditional evaluates int.Parse(d.end_time) only at tower level 3 or higher, so
		// end_time only has to be numeric in that case.
		string marchTimeInfo_ = towerLevel >= 3 ? Utils.XLAT("watchtower_march_arriving_in")+Utils.FormatTime(int.Parse(d.end_time) - NetServerTime.inst.ServerTimestamp) : Utils.XLAT("watchtower_march_unlock_level3_requirement");
		string icon = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + d.portrait;

		UpdateMarchType(towerLevel);
		// A positive npc_uid swaps in the NPC's configured portrait and localized name for the
		// player's.
		if(d.npc_uid > 0)
		{
			NPC_Info npc = ConfigManager.inst.DB_NPC.GetDataByUid(d.npc_uid);
			icon = "Texture/Hero/Portrait_Icon/" + npc.iconPath;
			username_ = npc.LOC_Name;
		}

        // Label order is name, level, purpose, start position, end position, time text; the
        // indices must match the labels on the icon.
        this.icon.FeedData(new IconData(icon, new string[] { username_, lv, /*type*/purpose, /*x, y*/xypos_, /*endX, endY*/endxypos_, marchTimeInfo_ }));
        // Requested after FeedData has built the default portrait, so a custom icon URL in d.icon
        // can replace it on the same texture.
        CustomIconLoader.Instance.requestCustomIcon(this.icon.texture, icon, d.icon, false);
		
		// Runs once immediately so the bar and time are correct before the first second event
		// arrives.
		OnSecondHandler(NetServerTime.inst.ServerTimestamp);
		Oscillator.Instance.secondEvent += OnSecondHandler;
    }
	
	void OnSecondHandler(int timeStamp)
	{
		if (m_Entity.m_Type == WatchType.March)//行军
		{
			var towerLevel = WatchtowerUtilities.GetWatchtowerLevel();
			if (towerLevel >= 3)
			{
				int startTime = marchData.startTime;
				int endTime = marchData.endTime;
				
				// Example: start 1000, end 1100 and timestamp 1050 give 0.5; past the end the
				// value clamps to 1 and the remaining time shows 0.
				float rate =  (float)(timeStamp - startTime) / (endTime - startTime);
				m_ProgressBar.value = Mathf.Clamp01(rate);
				
				int leftTime = endTime - timeStamp;
				string arriveText = Utils.XLAT("watchtower_march_arriving_in");
				m_LeftTimeLabel.text = arriveText + Utils.FormatTime(leftTime > 0 ? leftTime : 0);
			}
			else
			{
				m_ProgressBar.value = 0;
				m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
			}
		}
		else//集结
		{
			var towerLevel = WatchtowerUtilities.GetWatchtowerLevel();
			if (towerLevel >= 3)
			{
				// Every entity type other than March is read as a rally and timed by its waiting
				// period.
				int startTime = rallyData.waitTimeDuration.startTime;
				int endTime = rallyData.waitTimeDuration.endTime;
				
				float rate =  (float)(timeStamp - startTime) / (endTime - startTime);
				m_ProgressBar.value = Mathf.Clamp01(rate);
				
				int leftTime = endTime - timeStamp;
				string arriveText = Utils.XLAT("watchtower_march_rallying_time_remaining");
				m_LeftTimeLabel.text = arriveText + Utils.FormatTime(leftTime > 0 ? leftTime : 0);
			}
			else
			{
				m_ProgressBar.value = 0;
				m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
			}
		}
	}

    public override void Dispose()
    {
        base.Dispose();
		// The handler is only removed while the Oscillator reports it is available.
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= OnSecondHandler;
		}
        this.icon.Dispose();
    }

    public void OnGotoTargetClick()
    {
        if(string.IsNullOrEmpty(d.end_x))
        {
            return;
        }
        // A target in a kingdom that cannot be reached shows a toast and stops without queuing a
        // move.
        if(!MapUtils.CanGotoTarget(int.Parse(d.k)))
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"));
            return;
        }
        // The goto is queued rather than run; the world map is loaded first when the game is not
        // already in PVP mode, and then every popup and the dialog are closed.
        PVPMap.PendingGotoRequest = new Coordinate(int.Parse(d.k), int.Parse(d.end_x), int.Parse(d.end_y));

        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            CitadelSystem.inst.OnLoadWorldMap();
        }
        UIManager.inst.CloseAllPopup();
        UIManager.inst.CloseDlg();
    }

    public void OnGotoOwnerClick()
    {
        if (string.IsNullOrEmpty(d.x))
        {
            return;
        }
        if (!MapUtils.CanGotoTarget(int.Parse(d.k)))
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"));
            return;
        }

            // Same flow as OnGotoTargetClick, but it targets the start coordinates d.x and d.y.
            PVPMap.PendingGotoRequest = new Coordinate(int.Parse(d.k), int.Parse(d.x), int.Parse(d.y));
		
			if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
			{
				CitadelSystem.inst.OnLoadWorldMap();
			}
			UIManager.inst.CloseAllPopup();
			UIManager.inst.CloseDlg();
    }
	
	public void SetData(WatchEntity entity)
	{
		m_Entity = entity;
		// Loads only the record that matches the entity type, so marchData stays unset for rallies
		// and rallyData for marches.
		if (m_Entity.m_Type == WatchType.March)
		{
			marchData = DBManager.inst.DB_March.Get(m_Entity.m_Id);
		}
		else
		{
			rallyData = DBManager.inst.DB_Rally.Get(m_Entity.m_Id);
		}
		
		var towerLevel = WatchtowerUtilities.GetWatchtowerLevel();
		UpdateProgressBar(towerLevel);
	}
	
	void UpdateProgressBar(int towerLevel)
	{
		// Below level 3 the foreground keeps its color and the time label shows the unlock
		// requirement text.
		if (towerLevel >= 3)
		{
			m_ProgressForeground.color = m_Entity.GetColor();
		}
		else
		{
			m_LeftTimeLabel.text = Utils.XLAT("watchtower_march_unlock_level3_requirement");
		}
	}
	
	void UpdateMarchType(int towerLevel)
	{
		if (towerLevel < 0)
		{
			// A negative tower level sets the literal "Activity", not a localized key.
			purpose = "Activity";
		}
		else if (m_Entity.m_Type == WatchType.March)
		{
			if (marchData.type == MarchData.MarchType.trade)
			{
				purpose = Utils.XLAT("watchtower_march_trade");
			}
			else if (marchData.type == MarchData.MarchType.reinforce)
			{
				purpose = Utils.XLAT("watchtower_march_reinforce");
			}
			else if (marchData.type == MarchData.MarchType.fortress_reinforce)
			{
				purpose = Utils.XLAT("watchtower_march_reinforce");
			}
			else if (marchData.type == MarchData.MarchType.wonder_reinforce)
			{
				purpose = Utils.XLAT("watchtower_march_reinforce");
			}
			else if (marchData.type == MarchData.MarchType.scout)
			{
				purpose = Utils.XLAT("watchtower_march_scout");
			}
			else if (marchData.isNormalAttack)
			{
				purpose = Utils.XLAT("watchtower_march_attack");
			}
			else if (marchData.type == MarchData.MarchType.rally_attack)
			{
				purpose = Utils.XLAT("watchtower_march_rally");
			}
			else if (marchData.type == MarchData.MarchType.fortress_attack)
			{
				purpose = Utils.XLAT("watchtower_march_attack");
			}
			else
			{
				purpose = Utils.XLAT("watchtower_march_attack");
			}
		}
		else
		{
			purpose = Utils.XLAT("watchtower_march_rallying");
		}
	}
}
