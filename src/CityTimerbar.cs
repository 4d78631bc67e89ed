/*
 * Shows a countdown bar over a city building for one job and offers speed-up, free-finish and
 * alliance-help actions for it. SetDetails binds a job id, fills the icon and detail text by timer
 * type, and then runs OnUpdate once. Each call to OnUpdate redraws the bar width and remaining
 * time and switches between the free and help buttons. The button handlers read the same bound
 * JobHandle, and OnFinalize clears it so later updates do nothing.
 */
using UnityEngine;
using System.Collections;
using DB;
using I2.Loc;
using System.Collections.Generic;

public class CityTimerbar : SceneUI, IRecycle
{
	public UILabel mTimeLabel;
	public UILabel mDescription;
	public UILabel mDetail;
	public UISprite mIcon;
	public UISprite mTimerBar;
	public GameObject mTopBtn;
	public GameObject mHelpBtn;
	public GameObject mFreeBtn;
	public GameObject mHealingIcon;
	/// <summary>
	/// Bar width shown when the job is complete; OnUpdate scales it by the elapsed fraction.
	/// </summary>
	public float totalProgressWidth = 370.0f;

	/// <summary>
	/// Job shown by this bar; null before SetDetails finds a job and after OnFinalize, and most
	/// paths check it first.
	/// </summary>
	private JobHandle m_JobHandle;
	private static Dictionary<string, int> bfs;
	/// <summary>
	/// Chooses the icon and detail text and is passed to the speed-up popup; CityTouchCircle also
	/// reads it to decide whether free time applies.
	/// </summary>
	private TimerType m_TimerType = TimerType.TIMER_CONSTRUCT;

	/// <summary>
	/// Bar tint while no free finish is offered; ChangeFreeState swaps it for PURPLE_COLOR when the
	/// free button shows.
	/// </summary>
	private static readonly Color32 BLUE_COLOR = new Color32(41, 202, 255, 255);
	private static readonly Color32 PURPLE_COLOR = new Color32(116, 94, 255, 255);

	#region Interface of IRcycle

	public TimerType timerType 
	{
		get 
		{
			return m_TimerType;
		}
	}

	/// <summary>
	/// Always true, so the sync checks in CanFree, CanHelp and OnHelpBtnPressed never block.
	/// </summary>
	public bool sync
    {
		get 
		{
			return true;    // ntp will work finally
		}
    }

	/// <summary>
	/// CityTouchCircle skips bars where this is true when it picks which bar to speed up.
	/// </summary>
	public bool IsDragonHatching
	{
		get
		{
			return Utils.IsDragonHatchingJob(m_JobHandle);
		}
	}

	#endregion

	/// <summary>
	/// If the job id is unknown, the method returns before touching any field, so the previous job,
	/// type and labels stay. Otherwise the labels are cleared, the icon and detail are set per
	/// timer type, and the bar and time text are reset before OnUpdate draws the current state.
	/// </summary>
	public void SetDetails(long jobId, string targetName, TimerType timerType, string detail = null)
	{
 		m_JobHandle = JobManager.Instance.GetJob(jobId);
                if (m_JobHandle == null) 
                {
			return;
		}
		m_TimerType = timerType;

		mDescription.text = string.Empty;
		mDetail.text = string.Empty;

                switch (timerType) 
                {
                case TimerType.TIMER_CONSTRUCT:
			mIcon.spriteName = "icon_city_building";
			break;
                case TimerType.TIMER_UPGRADE:
			mIcon.spriteName = "icon_city_upgrade";
			break;
		case TimerType.TIMER_DESTRUCT:
			mIcon.spriteName = "icon_city_building";
			break;
		case TimerType.TIMER_TRAIN:
		case TimerType.TIMER_TRAP_BUILD:
		{
			mIcon.spriteName = "icon_city_training";

			string troopsType = null;
			string troopsNum = null;
			// The job data is read as a Hashtable; troopsType and troopsNum stay null when their
			// keys are absent.
			Hashtable data = m_JobHandle.Data as Hashtable;
			if (data.ContainsKey("troop_class")) 
            {
				troopsType = data["troop_class"].ToString();
			}

			if (data.ContainsKey("troop_count")) 
            {
				troopsNum = data["troop_count"].ToString();
			}

            Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(troopsType);
            // With a unit config found, the detail is the localized troop name, a space and the
            // count; without one the icon changes to the dragon hatching sprite and the detail
            // stays empty.
            if (info != null)
            {
                mDetail.text = Utils.XLAT(info.Troop_Name_LOC_ID) + " " + troopsNum;
            }
            else
            {
                mIcon.spriteName = "icon_dragon_hatching";
            }
            break;
		}
		case TimerType.TIMER_HEAL:
		{
			mIcon.spriteName = "icon_research_progress";

            PlayerData data = PlayerData.inst;
            // The count comes from the player's hospital data, not from the job, and fills
            // placeholder "0" of the timer_healing_quantity text.
            string troopsNum = data.playerCityData.hospitalTroops.healingTroopsCount.ToString(); 

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("0", troopsNum);
            mDetail.text = ScriptLocalization.GetWithPara("timer_healing_quantity", para);

            break;
		}
		case TimerType.TIMER_RESEARCH:
			mIcon.spriteName = "icon_research_progress";

            if (ResearchManager.inst.CurrentResearch != null)
            {
                mDetail.text = Utils.XLAT(ResearchManager.inst.CurrentResearch.Name);
            }
            break;

		case TimerType.TIMER_FORGE:
            {
                // item_property_id is parsed to an int and looked up in the hero equipment config,
                // and the name is tinted by the quality colour map; TIMER_DK_FORGE below does the
                // same with the dragon knight config.
                int equipId = int.Parse((m_JobHandle.Data as Hashtable)["item_property_id"].ToString());
                var cfge = ConfigManager.inst.GetEquipmentMain(BagType.Hero).GetData(equipId);
                var name = Utils.GetColoredString(cfge.LocName, EquipmentConst.QULITY_COLOR_MAP[cfge.quality]);
                mDetail.text = name;
            }
            break;
        case TimerType.TIMER_DK_FORGE:
            {
                int equipId = int.Parse((m_JobHandle.Data as Hashtable)["item_property_id"].ToString());
                var cfge = ConfigManager.inst.GetEquipmentMain(BagType.DragonKnight).GetData(equipId);
                var name = Utils.GetColoredString(cfge.LocName, EquipmentConst.QULITY_COLOR_MAP[cfge.quality]);
                mDetail.text = name;
            }
            break;

		}
		
		// Clearing the bar and time first means nothing from an earlier job shows if OnUpdate
		// returns early.
		this.mTimerBar.width = 0;
		this.mTimeLabel.text = string.Empty;
		this.OnUpdate(NetServerTime.inst.ServerTimestamp);
	}
	
	/// <summary>
	/// Raises the initialize event.
	/// when activated
	/// </summary>
	public void OnInitialize(){}

	private void ChangeFreeState(bool b)
	{
		mFreeBtn.SetActive(b);
		mTimerBar.color = b ? PURPLE_COLOR : BLUE_COLOR;
	}
	
	/// <summary>
	/// Raises the finalize event.
	/// no use now, since gameobject won't be destroyed after job is finised
	/// </summary>
	public void OnFinalize()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so this
		// returns when the object is already gone.
		if (null == this)
		{
			return;
		}
		ShiftBoxCollider(false);
		ChangeFreeState(false);
		this.mHelpBtn.SetActive(false);
		this.mDetail.text = string.Empty;
		// Dropping the handle makes OnUpdate, CanFree and CanHelp stop until SetDetails binds a
		// new job.
		m_JobHandle = null;
	}
	
	/// <summary>
	/// Raises the update event.
	/// </summary>
	/// <param name="dt">Dt.</param>
	public void OnUpdate(double dt)
	{
		if (m_JobHandle == null || m_JobHandle.IsNull()) 
        {
			return;
		}

		// Width is totalProgressWidth times the elapsed fraction (Duration minus
		// LeftTimeInMillisecond, over Duration), truncated to int; e.g. a Duration of 60000 with
		// 15000 left gives 0.75 of 370, which is 277.5, so 277.
		int curTime = (int)((float)this.totalProgressWidth * (float)((float)(m_JobHandle.Duration() - m_JobHandle.LeftTimeInMillisecond())/ (float)m_JobHandle.Duration()));
		// Caps the width at the full bar if the elapsed fraction goes above one.
		if (curTime > (float)this.totalProgressWidth) 
        {
			curTime = (int)this.totalProgressWidth;
		}
		this.mTimerBar.width = (int)curTime;
		
		this.mTimeLabel.text = Utils.ConvertSecsToString(this.m_JobHandle.LeftTime());

		// Three states: finished, free finish available, or running. Free takes priority over
		// help, and the help button shows only when no free finish is offered.
		if (m_JobHandle.LeftTime() <= 0) {
			// The bar finishes the job itself only during the tutorial: it removes the job, writes
			// the building's map entry locally and tells the parent BuildingController that the
			// upgrade is done.
			if (TutorialManager.Instance.IsRunning)
			{
				BuildingController bc = GetComponentInParent<BuildingController>();
				if (null != bc)
				{
					JobManager.Instance.RemoveJob(m_JobHandle.GetJobID());
					UpdateFakeBuildingDB(bc);
					bc.UpgradeFinished(true);
				}
			}
		}
		else if (CanFree()) 
        {
			ChangeFreeState (true);
			mHelpBtn.SetActive(false);
			// ShiftBoxCollider(true) leaves the parent's BoxCollider disabled while a button is
			// offered; passing false turns it back on.
			ShiftBoxCollider(true);
			
		} 
        else 
        {
			ChangeFreeState (false);
			if (CanHelp()) 
            {
				mHelpBtn.SetActive(true);
				ShiftBoxCollider(true);
			} 
            else
            {
				mHelpBtn.SetActive(false);
				ShiftBoxCollider(false);
			}
		}
	}
	
	// when tutorial, after upgraded,set related building level to 2 to fit later step
	private void UpdateFakeBuildingDB(BuildingController bc)
	{
		// Server time is converted to milliseconds for the DB update stamps below.
		long serverTime = (long)(NetServerTime.inst.UpdateTime * 1000);
		int b = 0;
		int l = 0;
		// For barracks, a local benefit entry for the player is also written before the map entry.
		switch(bc.mBuildingItem.mType)
		{
		case "lumber_mill":
			b = 7;
			l = 10;
			break;
		case "barracks":
			b = 99;
			l = 144;
			// add extra to handle benefit
			{
				Hashtable arg2 = new Hashtable();
				arg2["building"] = 20;
				Hashtable arg1 = new Hashtable();
				arg1["trn8"] = arg2;
				arg1["uid"] = PlayerData.inst.uid;
				//存起来
				DBManager.inst.DB_Local_Benefit.Update(arg1,serverTime);
			}
			break;
		case "farm":
			b = 7;
			l = 10;
			break;
		}
		
		//存起来
		Hashtable mapData = new Hashtable();
		// Writes the building's map row with level 1 and job_id 0, keyed by the player, the city
		// and the building id.
		mapData["uid"] = PlayerData.inst.uid;
		mapData["city_id"] = CityManager.inst.GetCityID();
		mapData["type_id"] = bc.mBuildingItem.mType;
		mapData["level"] = 1;
		mapData["building_id"] = bc.mBuildingItem.mID;
		mapData["job_id"] = 0;
		DBManager.inst.DB_CityMap.Update(mapData,serverTime);
	}

	/// <summary>
	/// Leaves the parent's collider enabled exactly when b is false, because it flips the collider
	/// only if its current state equals b; it does nothing if the parent has no BoxCollider.
	/// </summary>
	private void ShiftBoxCollider(bool b)
	{
		BoxCollider bCollider = transform.parent.GetComponent<BoxCollider>();
		if (null != bCollider && bCollider.enabled == b)
		{
			bCollider.enabled = !b;
		}
	}

	/// <summary>
	/// Determines whether this instance can be free.
	/// 
	/// </summary>
	/// <returns><c>true</c> if this instance can helped; otherwise, <c>false</c>.</returns>
	private bool CanFree()
	{
		if (m_JobHandle == null)
		{
			return false;
		}

		// The job events listed in AllowFree are refused a free finish no matter how little time
		// is left.
		if (!AllowFree())
		{
			return false;
		}

		if (!sync)
		{
			return false;
		}

		// ------- sync(true) and st <= st0 -------

		double t0 = EstablishFreeTimeSecs();
		// Free once the remaining seconds fall strictly below the threshold; with a threshold of
		// 300, 299 left qualifies and 300 does not.
		return m_JobHandle.LeftTime() < t0;
	}

	/// <summary>
	/// Training, research, healing and both forge jobs never get a free finish; every other job
	/// event may.
	/// </summary>
	private bool AllowFree()
	{
        JobEvent je = m_JobHandle.GetJobEvent();
        switch (je) 
        {
        case JobEvent.JOB_TRAIN_TROOP:
        case JobEvent.JOB_RESEARCH:
        case JobEvent.JOB_HEALING_TROOPS:
        case JobEvent.JOB_FORGE:
        case JobEvent.JOB_DK_FORGE:

            return false;
        default:
            return true;
		}
	}

	private bool CanHelp()
	{
		if (m_JobHandle == null || m_JobHandle.IsHelped())
		{
			return false;
		}

		if (!AllowHelp())
		{
			return false;
		}
		
		if (!sync) 
        {
			return false;
		}

		if (m_JobHandle.IsHelped()) 
        {
			return false;
		}

		// ------- sync(true) and I haven't sent help request -------
		
		AllianceData ad = PlayerData.inst.allianceData;
		// Help is offered only when the alliance help list is accessible and has no entry for this
		// alliance, player and job; without alliance data the result is false.
		if (null != ad && ad.helps.accessible)
		{
			long aid = ad.allianceId;
			long uid = PlayerData.inst.uid;
			// Real jobs are keyed by their server id and others by the local id, the same id that
			// OnHelpBtnPressed sends with the request.
			long jid = m_JobHandle.IsRealJob ? m_JobHandle.ServerJobID : m_JobHandle.GetJobID();
			AllianceHelpData ahd = ad.helps.Get(aid, uid, jid);
            return null == ahd;
		}
		return false;
	}

	// 帮助的job类型
	private bool AllowHelp()
	{
        // Help is allowed for construction, deconstruction, research, healing and both forge jobs;
        // training is not in the list.
        JobEvent je = m_JobHandle.GetJobEvent();
        switch(je)
        {
        case JobEvent.JOB_BUILDING_CONSTRUCTION:
        case JobEvent.JOB_BUILDING_DECONSTRUCTION:
        case JobEvent.JOB_RESEARCH:
        case JobEvent.JOB_HEALING_TROOPS:
        case JobEvent.JOB_FORGE:
        case JobEvent.JOB_DK_FORGE:

            return true;
        default:
            return false;
		}
	}

	public void OnSpeedUpBtnPressed()
	{
		// Passes the local job id, the timer type and the parent BuildingController to the
		// speed-up popup.
		UI.UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter { 
			jobId = m_JobHandle.GetJobID() , 
			speedupType = ItemBag.ItemType.speedup,
			timerType = m_TimerType,
			tarBC = this.GetComponentInParent<BuildingController>(),
		});
	}

	public void OnFreeBtnPressed()
	{
		long jobId = FreeEndBuild();
		// A zero id means no job is bound, so no request is sent; on success the callback clears
		// the bar through OnFinalize.
		if (0L == jobId) return;
		
		// 发送免费消耗请求
		ItemBag.Instance.UseFreeSpeedup(jobId, (ret, _)=>{ if (ret) OnFinalize(); }); 
	}

	/// <summary>
	/// Returns the id to spend a free speed-up on: 0 without a job, and the local id for anything
	/// other than construct or upgrade. For those two it returns the job manager's server id when
	/// that is non-zero, else the local id.
	/// </summary>
	public long FreeEndBuild()
	{
		if (m_JobHandle == null) return 0L;
		
		long jobId = m_JobHandle.GetJobID();
		
		if (m_TimerType != TimerType.TIMER_CONSTRUCT && m_TimerType != TimerType.TIMER_UPGRADE) 
			return jobId;		
		
		JobHandle serverJob = JobManager.Instance.GetJob(jobId);
		long serverJobId = null == serverJob ? 0L : serverJob.ServerJobID;
		if (0L == serverJobId) serverJobId = jobId;		
		
		return serverJobId;
	}

	public void OnHelpBtnPressed()
	{
		if (m_JobHandle == null || !sync) 
        {
			return;
		}

		// The request is skipped for job kinds that AllowHelp rejects and for finished jobs.
		if (AllowHelp() && !m_JobHandle.IsFinished()) 
        {
			long jobId = m_JobHandle.IsRealJob ? m_JobHandle.ServerJobID : m_JobHandle.GetJobID();
			AllianceManager.Instance.AskHelp(jobId, HelpRequestCallback);
		}
	}

	private void HelpRequestCallback(bool ret, object data)
	{
		// On success the help button hides and the parent collider is re-enabled at once, before
		// the next OnUpdate recomputes CanHelp.
		if (ret) 
		{
			mHelpBtn.SetActive(false);
			ShiftBoxCollider(false);
			UI.UIManager.inst.toast.Show(ScriptLocalization.Get("toast_action_help_request_sent"), null);
			AudioManager.Instance.StopAndPlaySound("sfx_alliance_help_request");
		}
		else 
		{
			UI.UIManager.inst.toast.Show("Help request failed.", null);
		}
	}

	#region internal calc

	/// <summary>
	/// Reads an integer from the game config and returns the benefit calculation's result for it
	/// under calc_speedup_time; CanFree compares the seconds left against this value.
	/// </summary>
	private double EstablishFreeTimeSecs()
	{
		int gcid = ConfigManager.inst.DB_GameConfig.GetData("default_free_speedup_time_value").ValueInt;
		return ConfigManager.inst.DB_BenefitCalc.GetFinalData (gcid, "calc_speedup_time");
	}

	#endregion

	void Update()
	{
		// Applies the SceneUI city scaling every frame.
		ScaleInCity();
	}

	public override void Open(Transform parent)
	{
		base.Open(parent);
		Vector3 p = base.transform.localPosition;
		// Moves the bar one unit along z from where base.Open placed it; CityTouchCircle applies
		// -10 in the same way.
		p.z += -1;
		base.transform.localPosition = p;     
	}

}
