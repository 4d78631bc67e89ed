/*
 * Drives a progress bar for one job. SetDetails binds the HUD item and its job. Update then
 * redraws every half second, picking the speed-up, help or free panel from the item's speed-up
 * state. The cancel button opens a confirmation popup: confirm stops the redraw and calls the
 * cancel callback, while dismiss only hides the popup. A job_complete message with event type 31
 * also stops the redraw and calls the refresh callback. The _running flag is shared by these paths
 * and is checked first in Update.
 */
using UnityEngine;
using System.Collections;
using UI;


public class InteractiveTimerBar : MonoBehaviour {
	public GameObject mHelpRoot;
	public GameObject mSpeedUpRoot;
	public GameObject mFreeRoot;

	public UISprite mHelpBar;
	public UISprite mSpeedUpBar;
	public UISprite mFreeBar;

	public UISprite mHelpBkg;
	public UISprite mSpeedUpBkg;
	public UISprite mFreeBkg;

	public UILabel mHelpDescription;
	public UILabel mSpeedUpDescription;
	public UILabel mFreeDescription;

	public UILabel mHelpTimeLeftValue;
	public UILabel mSpeedUpTimeLeftValue;
	public UILabel mFreeTimeLeftValue;

	public GameObject mCancelTimerPopup;
	public UILabel mCancelTimerTitle;
	public UILabel mCancelTimerDesc;

	/// <summary>
	/// Both are assigned only in SetDetails, which is also the only place that sets _running to
	/// true, so Update never reads them unset.
	/// </summary>
	TimerHUDUIItem _hudItem;
	JobHandle _jobItem;
	System.Action _onCancelTimer;
	System.Action _onRefresh;
    /// <summary>
    /// Holds the untranslated cancel title; Update translates it into the visible panel's
    /// description on every redraw.
    /// </summary>
    string _actionName = string.Empty;
	bool _running;
	float _updateCounter;

	/// <summary>
	/// Sets the details.
	/// </summary>
	/// <param name="jobToWatch">Job to watch.</param>
	/// <param name="cancelTitle">Cancel title.</param>
	/// <param name="cancelDesc">Cancel desc.</param>
	/// <param name="onJobCancelled">On job cancelled.</param>
	/// <param name="onRefresh">On refresh.</param>
	public void SetDetails(TimerHUDUIItem jobToWatch, string cancelTitle, string cancelDesc, System.Action onJobCancelled, System.Action onRefresh) {
		HidePopup();

		_hudItem = jobToWatch;
		_jobItem = JobManager.Instance.GetJob(_hudItem.mJobID);
		mCancelTimerTitle.text = Utils.XLAT(cancelTitle);
		mCancelTimerDesc.text = Utils.XLAT(cancelDesc);

		_onCancelTimer = onJobCancelled;
		_onRefresh = onRefresh;
		_running = true;
		_actionName = cancelTitle;

		// Starting above the 0.5 s threshold makes the very first Update redraw at once instead of
		// waiting half a second.
		_updateCounter = 1.0f;

		// add listen to job complete
		MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
		MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
	}

	public void HidePopup() {
		mCancelTimerPopup.SetActive(false);
	}

	void OnDestroy() {
		MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
	}


	/// <summary>
	/// Raises the job complete event. when job completed stop the timer bar and refresh
	/// </summary>
	/// <param name="data">Data.</param>
	void OnJobCompleted(object data) {
		var root = data as Hashtable;

		int eventType = 0;
		if (root != null && root.ContainsKey("event_type") && 
			int.TryParse(root["event_type"].ToString(), out eventType) && eventType == 31) {
			_running = false;
			_onRefresh();
		}
	}

	/// <summary>
	/// Sets the state.
	/// </summary>
	/// <param name="state">State.</param>
	public void SetState(int state) {
		// Values other than 0 to 3 leave all three roots as they were.
		switch (state) {
		case 0:
			mFreeRoot.SetActive(false);
			mHelpRoot.SetActive(false);
			mSpeedUpRoot.SetActive(false);
			break;
		case 1:
			mFreeRoot.SetActive(false);
			mHelpRoot.SetActive(false);
			mSpeedUpRoot.SetActive(true);
			break;
		case 2:
			mFreeRoot.SetActive(false);
			mHelpRoot.SetActive(true);
			mSpeedUpRoot.SetActive(false);
			break;
		case 3:
			mFreeRoot.SetActive(true);
			mHelpRoot.SetActive(false);
			mSpeedUpRoot.SetActive(false);
			break;
		}
	}

	void Update() {
		if (!_running) {
			return;
		}


		// Accumulates frame time and redraws only once at least 0.5 s has passed, then resets the
		// counter.
		if ((_updateCounter += Time.deltaTime) < 0.5f) {
			return;
		}
		_updateCounter = 0.0f;

		int totalSecs = _jobItem.Duration();
		int leftSecs = _jobItem.LeftTime();
		switch (_hudItem.GetSpeedupState()) {
			case TimerHUDUIItem.SpeedupTypes.SPEEDUP_SPEEDUP:
				SetState(1);
				// The bar shows the elapsed fraction: a 600 s job with 150 s left gives 450 / 600
				// = 0.75.
				mSpeedUpBar.fillAmount = (float)(totalSecs-leftSecs)/totalSecs;
				mSpeedUpTimeLeftValue.text = Utils.ConvertSecsToString(leftSecs);
				mSpeedUpDescription.text = Utils.XLAT(_actionName);
				break;
			case TimerHUDUIItem.SpeedupTypes.SPEEDUP_HELP:
				SetState(2);
				mHelpBar.fillAmount = (float)(totalSecs - leftSecs) / totalSecs;
				mHelpTimeLeftValue.text = Utils.ConvertSecsToString(leftSecs);
				mHelpDescription.text = Utils.XLAT(_actionName);
				break;
			case TimerHUDUIItem.SpeedupTypes.SPEEDUP_FREE:
				SetState(3);
				mFreeBar.fillAmount = (float)(totalSecs - leftSecs) / totalSecs;
				mFreeTimeLeftValue.text = Utils.ConvertSecsToString(leftSecs);
				mFreeDescription.text = Utils.XLAT(_actionName);
				break;

		}
	}

	
	public void OnTimerActionBtnPressed() {
		_hudItem.PushSpeedupBtn();
	}
	
	
	public void OnCancelTimerBtnPressed() {
		mCancelTimerPopup.SetActive(true);
	}
	
	/// <summary>
	/// Clearing _running freezes the bar at its last values before the callback runs.
	/// </summary>
	public void OnCancelTimerConfirm() {
		_running = false;
		mCancelTimerPopup.SetActive(false);
		if (_onCancelTimer != null) {
			_onCancelTimer();
		}
	}
	
	public void OnCancelTimerCancel() {
		mCancelTimerPopup.SetActive(false);
	}
}
