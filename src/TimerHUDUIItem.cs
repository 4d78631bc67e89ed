/*
 * Drives one timer row: a countdown label, a progress fill and an action bar that switches between
 * free, help and speed-up states. SetDetails resets the row and arms it. OnUpdate, called from
 * outside once per tick, reads the remaining time from the job manager by mJobID, picks the bar,
 * updates the fill and label, and on every second tick starts the SwitchMessage coroutine, which
 * cross-fades the description between the action name and the target name. Stop and Resume control
 * whether OnUpdate does anything. The button handlers act on the bar now showing: a free speed-up,
 * an alliance help request or a speed-up popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using DB;
using UI;

public class TimerHUDUIItem : MonoBehaviour {

    /// <summary>
    /// Reported by GetSpeedupState, which checks free first, then help, then speed-up.
    /// </summary>
    public enum SpeedupTypes {
        SPEEDUP_NONE = 0,
        SPEEDUP_FREE,
        SPEEDUP_HELP,
        SPEEDUP_SPEEDUP
    }

    public UILabel mTimeLabel;
	public UILabel mSpeedUpDescription;
	public UILabel mHelpDescription;
    public UILabel mFreeDescription;
	public UISprite mIcon;
	public UISprite mTimerBar;
	public UIProgressBar mProgressBar;
	public GameObject mSpeedUpBar;
	public GameObject mHelpBar;
	public GameObject mFreeBar;
	public string mIPAddrLink = string.Empty;
	public string mTargetName = string.Empty;
	public string mActionName = string.Empty;
	public TimerType mTimerType = TimerType.TIMER_CONSTRUCT;
	/// <summary>
	/// Set from secsRemaining and lowered by one on each OnUpdate, never below 0, apart from the
	/// job's own remaining time.
	/// </summary>
	public double mRealtimeRemaining;
	/// <summary>
	/// Refreshed from the job on each update; it becomes 0 when the job is gone.
	/// </summary>
	public double mSecondsRemaining;
	public double mTotalSeconds;
	/// <summary>
	/// SetDetails does not set this; it must be assigned separately before OnUpdate and the buttons
	/// can find the job.
	/// </summary>
	public long   mJobID = -1;
	public int mTargetLevel;
	/// <summary>
	/// SetDetails only ever clears this, so once cleared it stays false on later SetDetails calls
	/// for the same item.
	/// </summary>
	public bool mFreeTimeAllowed = true;
	/// <summary>
	/// Counts ticks between message switches; SetDetails sets it to 2 so the first OnUpdate reaches
	/// 3 and switches at once.
	/// </summary>
	private float _displayTimer = 0;
	/// <summary>
	/// _showAction picks which name the next switch shows; _ready lets OnUpdate run.
	/// </summary>
	private bool _showAction = false, _ready = false;
	public delegate void UpdateTimerHUDUIItem(TimerHUDUIItem timerItem);
	private UpdateTimerHUDUIItem _updater;
    /// <summary>
    /// frameUpdater runs at the end of each OnUpdate; onCancelled runs from CancelTimer.
    /// </summary>
    public UpdateTimerHUDUIItem frameUpdater, onFinished, onCancelled;
    /// <summary>
    /// Full fill width when no UIProgressBar is present; the width used is 20 plus this times the
    /// fraction.
    /// </summary>
    public float totalProgressWidth = 766f;
    public double mFreeTimeSecs = 0;
    private bool isShowRemain;

    private ColorMultiplier _colorMultiplier;
    public UIButton speedUpBt;

    public void SetDetails(string targetName, string IPAddrLink, TimerType timerType, double secsRemaining, double totalSeconds, int targetLevel = 0,
                            UpdateTimerHUDUIItem updater = null, UpdateTimerHUDUIItem frameUpdater = null, bool isShowRemain = false)
    {
        this.isShowRemain = isShowRemain;
		mIPAddrLink = IPAddrLink;
		mTimerType = timerType;
		mRealtimeRemaining = secsRemaining;
		mSecondsRemaining = secsRemaining;
		mTotalSeconds = totalSeconds;
		mTargetLevel = targetLevel;
		_updater = updater;
        this.frameUpdater = frameUpdater;
		// An empty name keeps the previous target name instead of being localized.
		if (targetName != string.Empty)
			mTargetName = ScriptLocalization.Get(targetName,true);
		// Types not listed keep the previous action name. Every listed type except construct,
		// upgrade and destruct turns off the free state.
		switch(timerType)
		{
			case TimerType.TIMER_CONSTRUCT:
				mActionName = "BUILDING";
				break;
			case TimerType.TIMER_UPGRADE:
				mActionName = "UPGRADING";
				break;
			case TimerType.TIMER_DESTRUCT:
				mActionName = "DESTROYING";
				break;
			case TimerType.TIMER_TRAIN:
				mActionName = Utils.XLAT("time_bar_uppercase_training");
				mFreeTimeAllowed = false;
				break;
            case TimerType.TIMER_TRAP_BUILD:
                mActionName = Utils.XLAT("time_bar_uppercase_trap_building");
                mFreeTimeAllowed = false;
                break;
			case TimerType.TIMER_HEAL:
				mActionName = "HEALING";
				mFreeTimeAllowed = false;
				break;
			case TimerType.TIMER_MARCH:
				mActionName = "MARCHING";
				mFreeTimeAllowed = false;
				break;
			case TimerType.TIMER_ENCAMPING:
				mActionName = "ENCAMPING";
				mFreeTimeAllowed = false;
				break;
			case TimerType.TIMER_GATHER:
				mActionName = "GATHERING";
				mFreeTimeAllowed = false;
				break;
            case TimerType.TIMER_PVE:
                mActionName = "MARCHING";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_PVPMarch:
                mActionName = "MARCHING";
                mFreeTimeAllowed = false;
                break;
			case TimerType.TIMER_RESEARCH:
				mActionName = Utils.XLAT("time_bar_researching");
				mFreeTimeAllowed = false;
				break;
			case TimerType.TIMER_QUEST:
				mActionName = "QUEST";
				mFreeTimeAllowed = false;
				break;
            case TimerType.TIMER_ANTI_SCOUT:
                mActionName = "ANTI_SCOUT";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_PEACE_SHIELD:
                mActionName = "PEACE_SHIELD";
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_FORGE:
                mActionName = Utils.XLAT("time_bar_forging");
                mFreeTimeAllowed = false;
                break;
            case TimerType.TIMER_DK_FORGE:
                mActionName = Utils.XLAT("time_bar_forging");
                mFreeTimeAllowed = false;
                break;
		}

        // Without a UIProgressBar, mTimerBar must be set, because the fill falls back to its
        // width.
        if (mProgressBar != null)
        {
            mProgressBar.value = 0;
        }
        else
        {
            mTimerBar.width = 0;
        }

        if (mSpeedUpDescription != null)
        {
            mSpeedUpDescription.text = string.Empty;
        }

        if (mHelpDescription != null)
        {
            mHelpDescription.text = string.Empty;
        }

        if (mFreeDescription != null)
        {
            mFreeDescription.text = string.Empty;
        }

        if (mTimeLabel != null)
        {
            mTimeLabel.text = string.Empty;
        }

		_displayTimer = 2;
        EstablishFreeTimeSecs();
        _colorMultiplier = gameObject.GetComponent<ColorMultiplier>();
		_ready = true;

        if (speedUpBt != null)
        {
            // A row that shows remaining time has its speed-up button turned off.
            speedUpBt.isEnabled = !isShowRemain;
        }
	}

	public void Destroy()
	{
		Stop();
		DestroyObject (this.gameObject);
	}

	public void Resume()
	{
		_ready = true;
	}
	
	public void Stop()
	{
		StopCoroutine("SwitchMessage");
		_ready = false;
	}

	public void KillCR()
	{
		StopCoroutine("SwitchMessage");
	}

	public void OnUpdate(int serverTime)
	{
		// Rows that are stopped or inactive in the hierarchy skip the whole update, including the
		// real-time countdown.
		if (!_ready || !this.gameObject.activeInHierarchy)
			return;
        EstablishFreeTimeSecs();
		JobHandle job = JobManager.Instance.GetJob(mJobID);
		mSecondsRemaining = job == null ? 0 : job.LeftTime();
		// For example, with a free threshold of 300 and 120 seconds left, the free bar shows.
		// mTimerBar is pointed at the visible bar's sprite so the fill code below draws on it.
		if (mFreeTimeAllowed && mSecondsRemaining < mFreeTimeSecs) {
            mFreeBar.SetActive(true);
			mSpeedUpBar.SetActive(false);
			mHelpBar.SetActive(false);
			mTimerBar = mFreeBar.GetComponent<UISprite>();
		}
		else
		{
            bool ShouldShowHelpState = false;
			// Help is offered only for job events that GetJobEvent maps, only while the job still
			// exists, and only when CanHelp agrees.
			JobEvent jobEvent = GetJobEvent(mTimerType);
            if(job != null)
            {
                ShouldShowHelpState = CanHelp(jobEvent);
            }

            if (ShouldShowHelpState)
            {
                if(mFreeBar != null)
                {
                    mFreeBar.SetActive(false);
                }
                if(mHelpBar != null)
                {
                    mHelpBar.SetActive(true);
                    mTimerBar = mHelpBar.GetComponent<UISprite>();
                }
                if(mSpeedUpBar != null)
                {
                    mSpeedUpBar.SetActive(false);
                }
			}
			else {
                if(mFreeBar != null)
                {
				    mFreeBar.SetActive(false);
                }
                if(mHelpBar != null)
                {
				    mHelpBar.SetActive(false);
                }
				mSpeedUpBar.SetActive(true);
				mTimerBar = mSpeedUpBar.GetComponent<UISprite>();
			}
		}

        if (mSecondsRemaining < 0) {
            mSecondsRemaining = 0;
        }

		// The fraction of time passed: 600 total with 150 left gives 0.75, or 0.25 when
		// isShowRemain is set. Without a progress bar, the width is then 20 + (int)(766 * 0.75) =
		// 594.
		float percentage = (float)( ((float)mTotalSeconds - (float)mSecondsRemaining) / (float)mTotalSeconds);
        if(isShowRemain)
        {
            percentage = 1 - percentage;
        }

        if (mProgressBar != null)
        {
            mProgressBar.value = percentage;
        }
        else
        {
            mTimerBar.width = 20 + (int)(totalProgressWidth * percentage);
        }

        mTimeLabel.text = Utils.ConvertSecsToString(mSecondsRemaining);
		_displayTimer += 1;
		// Starting from 2, ticks go 3 (switch, back to 1), 2, 3 (switch), so a switch happens
		// every second tick. If the color multiplier is not at 1, the count still drops and that
		// switch is skipped.
		if (_displayTimer > 2)
		{
			if(_colorMultiplier != null && _colorMultiplier.currentValue == 1f)
			{
				if(this._showAction)
				{
					this._showAction = false;
					StartCoroutine(SwitchMessage(mActionName));
				}
				else
				{
					this._showAction = true;
					// Each time the target name is about to show, the updater runs first, so it
					// can change what the row displays.
					if (this._updater != null)
					{
						this._updater(this);
					}
					StartCoroutine(SwitchMessage(mTargetName));
				}
			}
			_displayTimer -= 2;
		}
        mRealtimeRemaining -= 1;
        mRealtimeRemaining = (mRealtimeRemaining < 0) ? 0 : mRealtimeRemaining;
        if (frameUpdater != null)
        {
            frameUpdater(this);
        }
	}

    /// <summary>
    /// True only when the player is in an alliance and no help record exists for any job of this
    /// event class. With two research jobs where one has a record, both rows return false.
    /// </summary>
    private static bool CanHelp(JobEvent jobEvent)
    {
        if (jobEvent == JobEvent.JOB_UNKNOWN)
        {
            return false;
        }

        if (PlayerData.inst.allianceId > 0)
        {
            long allianceId = PlayerData.inst.allianceId;
            long uid = PlayerData.inst.uid;
            AllianceData alliance = DBManager.inst.DB_Alliance.Get(allianceId);
            // Checks the player's whole set of jobs for this event class, not only mJobID.
            Dictionary<long, JobHandle> jobDict = JobManager.Instance.GetJobDictByClass(jobEvent);
            Dictionary<long, JobHandle>.Enumerator et = jobDict.GetEnumerator();
            bool findHelp = false;
            while (et.MoveNext())
            {
                long jobId = et.Current.Key;
                AllianceHelpData helpData = alliance.helps.Get(allianceId, uid, jobId);
                if (helpData != null)
                {
                    findHelp = true;
                    break;
                }
            }
            return !findHelp;
        }
        return false;
    }

    /// <summary>
    /// Construct and upgrade both map to construction. Any other type gives JOB_UNKNOWN, which
    /// turns off help.
    /// </summary>
    private static JobEvent GetJobEvent(TimerType type)
    {
        switch (type)
        {
            case TimerType.TIMER_CONSTRUCT:
            case TimerType.TIMER_UPGRADE:
                return JobEvent.JOB_BUILDING_CONSTRUCTION;
            case TimerType.TIMER_DESTRUCT:
                return JobEvent.JOB_BUILDING_DECONSTRUCTION;
            case TimerType.TIMER_HEAL:
                return JobEvent.JOB_HEALING_TROOPS;
            case TimerType.TIMER_RESEARCH:
                return JobEvent.JOB_RESEARCH;
        }
        return JobEvent.JOB_UNKNOWN;
    }

	/// <summary>
	/// Fades the three labels out over about an eighth of a second (t rises by deltaTime * 8 to 1),
	/// swaps their text, then fades them back in. It stops early if any label is missing.
	/// </summary>
	public IEnumerator SwitchMessage(string toMsg)
	{
        // Stays empty, so each label gets just toMsg.
        string jobIDtext = string.Empty;

		for (var t = 0f; t < 1; t+= Time.deltaTime*8)
		{
            if (mSpeedUpDescription == null || mHelpDescription == null || mFreeDescription == null)
            {
                yield break;
            }
			mSpeedUpDescription.alpha = Mathf.Lerp(1,0,t);
			mHelpDescription.alpha = Mathf.Lerp(1,0,t);
            mFreeDescription.alpha = Mathf.Lerp(1, 0, t);
			yield return null;
		}

        if (mSpeedUpDescription != null)
        {
            mSpeedUpDescription.text = toMsg + jobIDtext;
            mHelpDescription.text = toMsg + jobIDtext;
            mFreeDescription.text = toMsg + jobIDtext;
        }

		for (var t = 0f; t < 1; t+= Time.deltaTime*8)
		{
            if (mSpeedUpDescription == null || mHelpDescription == null || mFreeDescription == null)
            {
                yield break;
            }
			mSpeedUpDescription.alpha = Mathf.Lerp(0,1,t);
			mHelpDescription.alpha = Mathf.Lerp(0,1,t);
            mFreeDescription.alpha = Mathf.Lerp(0, 1, t);
			yield return null;
		}
	}

	// functions for buttons

	public void OnSpeedUpBtnPressed()
	{
        // The three march types open the march popup; every other type opens the general speed-up
        // popup.
        if (mTimerType == TimerType.TIMER_MARCH || mTimerType == TimerType.TIMER_PVPMarch || mTimerType == TimerType.TIMER_PVE)
        {
            SelectUseItemByType(ItemBag.ItemType.marchspeed,this);
        }
        else
        {
            SelectUseItemByType(ItemBag.ItemType.speedup, this);
        }
	}

    private void SelectUseItemByType(ItemBag.ItemType tp, TimerHUDUIItem timerItem)
    {
        switch (tp)
        {
            case ItemBag.ItemType.speedup:
                UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter() { jobId = timerItem.mJobID, speedupType = ItemBag.ItemType.speedup, timerType = timerItem.mTimerType });
                break;
            case ItemBag.ItemType.marchspeed :
                // Needs the job to exist and its data to be a Hashtable with a "marchId" entry;
                // the entry is converted to text and parsed to a long.
                JobHandle job = JobManager.Instance.GetJob(timerItem.mJobID);
                System.Collections.Hashtable data = job.Data as System.Collections.Hashtable;
                MarchSpeedUpPopup.Parameter param = new MarchSpeedUpPopup.Parameter();
                long marchId = long.Parse(data["marchId"].ToString());
                param.marchData = DBManager.inst.DB_March.Get(marchId);
                UIManager.inst.OpenPopup("MarchSpeedUpPopup", param);
                break;
            case ItemBag.ItemType.food:
            case ItemBag.ItemType.wood:
            case ItemBag.ItemType.ore:
            case ItemBag.ItemType.silver:
                UIManager.inst.OpenDlg("ItemStore/ItemStoreDlg", null, true, true, true);
                break;
        }
    }

	public void OnFreeBtnPressed()
    {
        OnFree();
    }

    public void OnFree()
    {
        ItemBag.Instance.UseFreeSpeedup(mJobID, null);
    }

    public void OnHelpBtnPressed()
	{
		JobEvent jobEvent = GetJobEvent(mTimerType);
		// Only the four event types GetJobEvent maps send a help request; any other type does
		// nothing.
		switch(jobEvent)
		{
			case JobEvent.JOB_BUILDING_CONSTRUCTION:
			case JobEvent.JOB_BUILDING_DECONSTRUCTION:
			case JobEvent.JOB_RESEARCH:
			case JobEvent.JOB_HEALING_TROOPS:
				AllianceManager.Instance.AskHelp(mJobID, HelpRequestCallback);
				break;
		}
	}

	private void HelpRequestCallback(bool ret, object data)
	{
		if (ret)
		{
			// On success it swaps to the speed-up bar at once; the next OnUpdate picks the bar
			// again through CanHelp.
			mHelpBar.SetActive(false);
			mSpeedUpBar.SetActive(true);
			UIManager.inst.toast.Show("Help request sent", null, 4f, false);
		}
		else
		{
			UIManager.inst.toast.Show("Help request failed", null, 4f, false);
		}
	}

    // get state of speedup bar
    public SpeedupTypes GetSpeedupState() {
        // When more than one bar is active, free wins over help, and help over speed-up;
        // SPEEDUP_NONE means none is active.
        SpeedupTypes state = SpeedupTypes.SPEEDUP_NONE;
        if (mFreeBar != null && mFreeBar.activeSelf) {
            state = SpeedupTypes.SPEEDUP_FREE;
        }
        else if (mHelpBar != null && mHelpBar.activeSelf) {
            state = SpeedupTypes.SPEEDUP_HELP;
        }
        else if (mSpeedUpBar != null && mSpeedUpBar.activeSelf) {
            state = SpeedupTypes.SPEEDUP_SPEEDUP;
        }
        return state;
    }

    // push speedup button, depending on what kind it is
    public void PushSpeedupBtn() {
        // Lets another control press whichever button is now showing; SPEEDUP_NONE does nothing.
        SpeedupTypes speedupState = GetSpeedupState();

        switch (speedupState) {
            case SpeedupTypes.SPEEDUP_FREE:
                OnFreeBtnPressed();
                break;
            case SpeedupTypes.SPEEDUP_HELP:
                OnHelpBtnPressed();
                break;
            case SpeedupTypes.SPEEDUP_SPEEDUP:
                OnSpeedUpBtnPressed();
                break;
        }
    }

    // cancel timer
    public void CancelTimer() {
        // The job is removed before listeners are told, so onCancelled sees it already gone.
        JobManager.Instance.RemoveJob(mJobID);
        if (onCancelled != null) {
            onCancelled(this);
        }
    }

    // get sprite filenames and text for macro button switch
    public void GetSpriteData(out string fillerName, out string normal, out string hover, out string pressed, out string btnText) {
        // Every output starts empty, so SPEEDUP_NONE returns all empty strings, and the speed-up
        // case leaves btnText empty.
        fillerName = string.Empty;
        normal = string.Empty;
        hover = string.Empty;
        pressed = string.Empty;
        btnText = string.Empty;

        SpeedupTypes speedupState = GetSpeedupState();

        switch (speedupState) {
            case SpeedupTypes.SPEEDUP_FREE:
                // mTimerBar was last pointed at the active bar's sprite by OnUpdate. Each bar must
                // have a UIButton under it.
                fillerName = mTimerBar.spriteName;
                normal = mFreeBar.GetComponentInChildren<UIButton>().normalSprite;
                hover = mFreeBar.GetComponentInChildren<UIButton>().hoverSprite;
                pressed = mFreeBar.GetComponentInChildren<UIButton>().pressedSprite;
                btnText = ScriptLocalization.Get("FREE", true);
                break;
            case SpeedupTypes.SPEEDUP_HELP:
                fillerName = mTimerBar.spriteName;
                normal = mHelpBar.GetComponentInChildren<UIButton>().normalSprite;
                hover = mHelpBar.GetComponentInChildren<UIButton>().hoverSprite;
                pressed = mHelpBar.GetComponentInChildren<UIButton>().pressedSprite;
                btnText = ScriptLocalization.Get("HELP", true);
                break;
            case SpeedupTypes.SPEEDUP_SPEEDUP:
                fillerName = mTimerBar.spriteName;
                normal = mSpeedUpBar.GetComponentInChildren<UIButton>().normalSprite;
                hover = mSpeedUpBar.GetComponentInChildren<UIButton>().hoverSprite;
                pressed = mSpeedUpBar.GetComponentInChildren<UIButton>().pressedSprite;
                break;
        }
    }

    private void EstablishFreeTimeSecs()
    {
        // Reads the free speed-up threshold in seconds from the property system with base 0; it is
        // re-read on every update so changes take effect on the next tick.
        mFreeTimeSecs = Property.EffectiveValue(0f,Property.SPEEDUP_TIME,0,Effect.ConditionType.all);
    }
}
