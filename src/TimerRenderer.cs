/*
 * Drives one timer bar row for a march or troop job. SetData stores the job and renders it once;
 * OnUpdate, called with the server timestamp, refreshes progress, clock, description, icon, bar
 * colour, buttons and the dragon marker. The static getters read the job's event type and, for
 * some events, the MarchData or fortress data in the job's Hashtable. The Return, Speedup and View
 * buttons lead to recall, the speed-up popup and the rally detail dialog, each re-reading the
 * march id or march data from that same Hashtable.
 */
using UnityEngine;
using DB;
using System.Collections;
using UI;

public partial class TimerRenderer : MonoBehaviour
{
    /// <summary>
    /// Mask tested bitwise against a march's state in OnGoto.
    /// </summary>
    const MarchData.MarchState GOTO_TROOPS_STATE = (MarchData.MarchState)160;
    public UILabel m_Duration;
	public UILabel m_Description;
	public UISlider m_Progress;
	public UISprite m_Icon;
	public UISprite m_DragonIcon;
	public UIButton m_Return;
	public UIButton m_Speedup;
    public UIButton m_View;
	
	/// <summary>
	/// Job shown by this row; each handler reads its Data as a Hashtable with keys such as marchId,
	/// marchData and rally_id.
	/// </summary>
	private JobHandle m_Job;

    public void SetData(JobHandle job)
    {
        m_Job = job;
		m_Description.text = GetTimerDescription(m_Job);
		m_Progress.value = 0;
        // Renders at once with the current server time, so the row has values before the next
        // OnUpdate call arrives.
        OnUpdate(NetServerTime.inst.ServerTimestamp);
    }

    public JobHandle Job
    {
        get { return m_Job; }
    }

    public void OnSpeedup()
    {
        Hashtable table = m_Job.Data as Hashtable;
        MarchSpeedUpPopup.Parameter parameter = new MarchSpeedUpPopup.Parameter();
        // The id is parsed from its string form, so a boxed number or a numeric string under
        // marchId both work; a missing key makes ToString throw.
        long marchId = long.Parse(table["marchId"].ToString());
        parameter.marchData = DBManager.inst.DB_March.Get(marchId);
        UIManager.inst.OpenPopup("MarchSpeedUpPopup", parameter);
    }

    public void OnReturn()
    {
        // Closes the kingdom touch circle, then recalls the march found by the same marchId lookup
        // as OnSpeedup.
        UIManager.inst.CloseKingdomTouchCircle();
        Hashtable table = m_Job.Data as Hashtable;
        long marchId = long.Parse(table["marchId"].ToString());
        GameEngine.Instance.marchSystem.Recall(marchId);
    }

    public void OnView()
    {
        // Subscribes before loading so a load that finishes later still reaches OnLoadData; when
        // LoadDatas returns false the handler is run directly instead of waiting.
        PlayerData.inst.allianceWarManager.loadDatasCallback += OnLoadData;
        if (!PlayerData.inst.allianceWarManager.LoadDatas())
        {
            OnLoadData();
        }
    }

    private void OnLoadData()
    {
        long rallyId = 0;
        // Guards the callback when the row has no job.
        if (m_Job == null)
        {
            return;
        }
        Hashtable table = m_Job.Data as Hashtable;
        MarchData marchData = table["marchData"] as MarchData;
        // Prefers the march's own rally id and falls back to a rally_id entry; that entry is
        // unboxed, so it must be stored as a long or the cast throws.
        if (marchData != null)
        {
            rallyId = marchData.rallyId;
        }
        else if (table.ContainsKey("rally_id"))
        {
            rallyId = (long)table["rally_id"];
        }

        // The handler is removed only after a dialog opens, so with a zero id it stays attached
        // and runs again on the next load callback.
        if (rallyId != 0)
        {
            UIManager.inst.OpenDlg("Alliance/AllianceRallyDetialDlg", new AllianceRallyDetailPopUp.Parameter { data_id = rallyId }, true, true, true);
            PlayerData.inst.allianceWarManager.loadDatasCallback -= OnLoadData;
        }
    }


    public void OnGoto()
    {
        Hashtable table = m_Job.Data as Hashtable;
        MarchData marchData = table["marchData"] as MarchData;
        if (marchData != null)
        {
            // Any bit shared with the mask picks the troop link by march id; otherwise the target
            // tile's k, x and y are linked.
            if ((marchData.state & GOTO_TROOPS_STATE) > 0)
            {
                LPTroop lpData = new LPTroop();
                lpData.marchId = marchData.marchId;
                LinkerHub.Instance.LHGotoTroop(lpData);
            }
            else
            {
                LPTile lpData = new LPTile();
                lpData.k = marchData.targetLocation.K;
                lpData.x = marchData.targetLocation.X;
                lpData.y = marchData.targetLocation.Y;
                LinkerHub.Instance.LHGotoTile(lpData);
            }
        }
    }
    /// <summary>
    /// Encamping and wonder-holding jobs stay in the live branch even after IsFinished, where their
    /// clock shows a location, not a countdown; other finished jobs get a full bar, a zero clock
    /// and disabled buttons.
    /// </summary>
    public void OnUpdate(int serverTimeStamp)
    {
        // UI logic
        if (!m_Job.IsFinished() || m_Job.GetJobEvent() == JobEvent.JOB_PVP_ENCAMPING || m_Job.GetJobEvent() == JobEvent.JOB_PVP_HODING_WONDER)
        {
            m_Progress.value = GetTimerProgress(m_Job);
            m_Duration.text = GetTimerClock(m_Job);
            string description = GetTimerDescription(m_Job);
            // An empty description or icon name keeps the previous one, so events the getters
            // don't map leave the last text and sprite in place.
            m_Description.text = string.IsNullOrEmpty(description) ? m_Description.text : description;
            string icon = GetTimerSpriteName(m_Job);
            m_Icon.spriteName = string.IsNullOrEmpty(icon) ? m_Icon.spriteName : icon;
            Color color;
            // GetTimerColor's return value says whether it supplied a colour; if not, the bar
            // keeps its current colour.
            m_Progress.foregroundWidget.color = GetTimerColor(m_Job, out color) ? color : m_Progress.foregroundWidget.color;
            UpdateButtons();
			m_DragonIcon.gameObject.SetActive(IsDragonIn(m_Job));
			
        }
        else if (m_Job.IsFinished())
        {
            m_Progress.value = 1;
            m_Duration.text = Utils.FormatTime(0);
            DisableButtons();
        }
    }

    /// <summary>
    /// Shows and enables one of Return, Speedup or View per event: rally-type marches get View,
    /// other marching or returning marches get Speedup, stationary jobs and reinforcing get Return,
    /// a waiting rally gets View, and staying disables all. Unlisted events, or a march without
    /// march data, leave the buttons as they were.
    /// </summary>
    private void UpdateButtons()
    {
        switch (m_Job.GetJobEvent())
        {
            case JobEvent.JOB_PVP_MARCHING:
            case JobEvent.JOB_PVP_RETURNING:
                Hashtable table = m_Job.Data as Hashtable;
                MarchData marchData = table["marchData"] as MarchData;
                if (marchData != null)
                {
                    switch (marchData.type)
                    {
                        case MarchData.MarchType.rally_attack:
                        case MarchData.MarchType.gve_rally_attack:
                        case MarchData.MarchType.rab_rally_attack:
                            m_Return.gameObject.SetActive(false);
                            m_Speedup.gameObject.SetActive(false);
                            m_View.gameObject.SetActive(true);
                            m_View.isEnabled = true;
                            break;
                        default:
                            m_Return.gameObject.SetActive(false);
                            m_Speedup.gameObject.SetActive(true);
                            m_View.gameObject.SetActive(false);
                            m_Speedup.isEnabled = true;
                            break;
                    }
                }
                break;
            case JobEvent.JOB_PVP_GATHERING:
            case JobEvent.JOB_PVP_ENCAMPING:
            case JobEvent.JOB_PVP_HODING_WONDER:
                case JobEvent.JOB_PVP_DEFENDING_FORTRESS:
                case JobEvent.JOB_PVP_DEMOLISHING_FORTRESS:
            case JobEvent.JOB_PVP_BUILDING:
            case JobEvent.JOB_PVP_DIGGING:
                m_Return.gameObject.SetActive(true);
                m_Speedup.gameObject.SetActive(false);
                m_View.gameObject.SetActive(false);
                m_Return.isEnabled = true;
                break;
            case JobEvent.JOB_PVP_WAIT_RALLY:
                m_Return.gameObject.SetActive(false);
                m_Speedup.gameObject.SetActive(false);
                m_View.gameObject.SetActive(true);
                m_View.isEnabled = true;
                break;
            case JobEvent.JOB_PVP_REINFORCING:
                m_Return.gameObject.SetActive(true);
                m_Speedup.gameObject.SetActive(false);
                m_View.gameObject.SetActive(false);
                m_Return.isEnabled = true;
                break;
            case JobEvent.JOB_PVP_STAY:
                DisableButtons();
                break;
        }
    }

    /// <summary>
    /// Leaves visibility untouched and only makes the buttons unclickable.
    /// </summary>
    private void DisableButtons()
    {
        m_Return.isEnabled = false;
        m_Speedup.isEnabled = false;
        m_View.isEnabled = false;
    }

    /// <summary>
    /// Returns the elapsed fraction, e.g. duration 600 with 150 left gives 450 / 600 = 0.75;
    /// negative time left pins it at 1, and encamping, building, wonder-holding, reinforcing and
    /// both fortress events always show an empty bar.
    /// </summary>
    static private float GetTimerProgress(JobHandle job)
    {
        int duration = job.Duration();
        int leftTime = job.LeftTime();
        int passedTime = duration - leftTime;
		
		if (job.GetJobEvent() == JobEvent.JOB_PVP_ENCAMPING || job.GetJobEvent() == JobEvent.JOB_PVP_BUILDING || job.GetJobEvent() == JobEvent.JOB_PVP_HODING_WONDER || job.GetJobEvent() == JobEvent.JOB_PVP_REINFORCING || job.GetJobEvent() == JobEvent.JOB_PVP_DEFENDING_FORTRESS || job.GetJobEvent() == JobEvent.JOB_PVP_DEMOLISHING_FORTRESS)
        {
			 return 0f;
        }
		
        return leftTime >=0 ? (float)passedTime / (float)duration : 1;	
    }
    /// <summary>
    /// Maps the event to a localised bar caption; marching instead shows "To " plus the target's
    /// short location. An unmapped event or a job that tests false yields an empty string, which
    /// OnUpdate ignores.
    /// </summary>
    static private string GetTimerDescription(JobHandle job)
    {
        if (job)
        {
            switch (job.GetJobEvent())
            {
                case JobEvent.JOB_PVP_MARCHING:
                    Hashtable table = job.Data as Hashtable;
                    MarchData marchData = table["marchData"] as MarchData;
                    return "To " + marchData.targetLocation.ToShortString();
                case JobEvent.JOB_PVP_RETURNING:
                    return Utils.XLAT("time_bar_uppercase_returning");
                case JobEvent.JOB_PVP_GATHERING:
                    return Utils.XLAT("time_bar_uppercase_gathering");
                case JobEvent.JOB_PVP_ENCAMPING:
                    return Utils.XLAT("time_bar_uppercase_encamping");
                case JobEvent.JOB_PVP_DIGGING:
                    return Utils.XLAT("time_bar_uppercase_digging");
                case JobEvent.JOB_PVP_BUILDING:
                    return Utils.XLAT("time_bar_uppercase_building");
                case JobEvent.JOB_PVP_HODING_WONDER:
                    return Utils.XLAT("time_bar_uppercase_capturing");
                case JobEvent.JOB_PVP_WAIT_RALLY:
                    return Utils.XLAT("time_bar_uppercase_rally");
                case JobEvent.JOB_PVP_REINFORCING:
                    return Utils.XLAT("time_bar_uppercase_reinforcing");
                case JobEvent.JOB_PVP_DEFENDING_FORTRESS:
                {
                    Hashtable args = job.Data as Hashtable;
                    // A fortress entry's state picks the caption; if the entry exists but isn't
                    // fortress data, the alliance temple's state is used instead, and any
                    // unmatched state falls through to garrisoned.
                    if (args != null && args.ContainsKey("fortress"))
                    {
                        AllianceFortressData fortress = args["fortress"] as AllianceFortressData;
                        if (fortress != null)
                        {
                            switch (fortress.State)
                            {
                                case "defending":
                                    return Utils.XLAT("time_bar_uppercase_garrisoned");
                                case "building":
                                    return Utils.XLAT("time_bar_uppercase_building");
                                case "repairing":
                                    return Utils.XLAT("time_bar_uppercase_repairing");
                            }
                        }
                        else
                        {
                            AllianceTempleData tdata = DBManager.inst.DB_AllianceTemple.GetMyAllianceTempleData();
                            if (tdata != null)
                            {
                                switch (tdata.State)
                                {
                                    case "defending":
                                        return Utils.XLAT("time_bar_uppercase_garrisoned");
                                    case "building":
                                        return Utils.XLAT("time_bar_uppercase_building");
                                    case "repairing":
                                        return Utils.XLAT("time_bar_uppercase_repairing");
                                }
                            }
                        }
                    }
                    return Utils.XLAT("time_bar_uppercase_garrisoned");
                }

                case JobEvent.JOB_PVP_DEMOLISHING_FORTRESS:
                    return Utils.XLAT("time_bar_uppercase_demolishing");
            }
        }

        return string.Empty;
    }
    /// <summary>
    /// Trade and reinforce marches get their own icons; digging shares the encamping icon, and
    /// reinforcing, building and both fortress events share the reinforcing one.
    /// </summary>
    static private string GetTimerSpriteName(JobHandle job)
    {
        switch (job.GetJobEvent())
        {
            case JobEvent.JOB_PVP_MARCHING:
                Hashtable table = job.Data as Hashtable;
                MarchData marchData = table["marchData"] as MarchData;
                switch (marchData.type)
                {
                    case MarchData.MarchType.trade:
                        return "icon_hud_trading";
                    case MarchData.MarchType.reinforce:
                        return "icon_hud_reinforcing";
                    default:
                        return "icon_hud_marching";
                }
            case JobEvent.JOB_PVP_RETURNING:
                return "icon_hud_returning";
            case JobEvent.JOB_PVP_GATHERING:
                return "icon_hud_gathering";
            case JobEvent.JOB_PVP_ENCAMPING:
            case JobEvent.JOB_PVP_DIGGING:
                return "icon_hud_encamping";
            case JobEvent.JOB_PVP_HODING_WONDER:
                return "icon_hud_mini_wonder";
            case JobEvent.JOB_PVP_WAIT_RALLY:
                return "icon_hud_rallying";
            case JobEvent.JOB_PVP_REINFORCING:
                case JobEvent.JOB_PVP_DEFENDING_FORTRESS:
                case JobEvent.JOB_PVP_DEMOLISHING_FORTRESS:
            case JobEvent.JOB_PVP_BUILDING:
                return "icon_hud_reinforcing";
        }

        return string.Empty;
    }
    /// <summary>
    /// For the same stationary events that show an empty bar, the clock shows the march target's
    /// short location instead of time left; these events need marchData in the Hashtable.
    /// </summary>
    static private string GetTimerClock(JobHandle job)
    {
        if (job.GetJobEvent() == JobEvent.JOB_PVP_ENCAMPING || job.GetJobEvent() == JobEvent.JOB_PVP_BUILDING || job.GetJobEvent() == JobEvent.JOB_PVP_HODING_WONDER || job.GetJobEvent() == JobEvent.JOB_PVP_REINFORCING
            || job.GetJobEvent() == JobEvent.JOB_PVP_DEFENDING_FORTRESS || job.GetJobEvent() == JobEvent.JOB_PVP_DEMOLISHING_FORTRESS)
        {
            Hashtable table = job.Data as Hashtable;
            MarchData marchData = table["marchData"] as MarchData;
            return marchData.targetLocation.ToShortString();
        }
        return Utils.FormatTime(job.LeftTime());
    }
    /// <summary>
    /// Null-checks both the table and its marchData entry, so jobs without a march simply hide the
    /// dragon icon.
    /// </summary>
    static private bool IsDragonIn(JobHandle job)
    {
        Hashtable table = job.Data as Hashtable;
        if (table == null)
            return false;
        MarchData marchData = table["marchData"] as MarchData;
        if(marchData == null)
            return false;
        return marchData.dragon.isDragonIn;
    }

}
