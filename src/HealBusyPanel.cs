 /*
  * Shows the hospital's running heal. Init finds the hospital with an action timer, and
  * SetWaitState binds the timer widget to the healing job. It then ticks that widget from the
  * per-second oscillator event, together with the gold price of speeding the job up. The cancel
  * and speed-up buttons open confirmation popups whose callbacks send the cancel or gold speed-up
  * requests. Dispose detaches the per-second handler, and the hospital dialog calls it when it
  * hides.
  */
 using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using DB;
using UI;

public class HealBusyPanel : MonoBehaviour
{
	public System.Action OnHealCanceled;
	public TimerHUDUIItem timerHUDUIItem;

	public UILabel goldSpeedUpCostLabel;

	/// <summary>
	/// The busy hospital found in Init; its training job id identifies the heal job for pricing,
	/// cancelling and speeding up.
	/// </summary>
	private CityManager.BuildingItem BI;

	public void Init ()
	{
		this.BI = CityManager.inst.GetBuildingWithActionTimer ("hospital");
		this.SetWaitState ();
	}

	public void Dispose ()
	{
		Oscillator.Instance.secondEvent -= OnSecondHandler;
	}

	public void SetWaitState ()
	{
		// Without a healing job the timer is left as it was and no ticking handler is attached.
		JobHandle curJob = JobManager.Instance.GetSingleJobByClass (JobEvent.JOB_HEALING_TROOPS);
		if (curJob != null) {
			double timeLeft = curJob == null ? 0 : curJob.LeftTime ();
			double totalTime = curJob == null ? 0 : curJob.Duration ();

			double freeTime = 0;
	
			this.timerHUDUIItem.gameObject.SetActive (true);
			timerHUDUIItem.mJobID = curJob.GetJobID ();
			// Free time is set to zero for healing.
			timerHUDUIItem.mFreeTimeSecs = freeTime;
			timerHUDUIItem.SetDetails ("time_bar_healing", string.Empty, TimerType.TIMER_HEAL, timeLeft, totalTime);

			this.timerHUDUIItem.gameObject.SetActive (true);
			// Removing before adding keeps a single subscription when Init runs again on a redraw.
			Oscillator.Instance.secondEvent -= OnSecondHandler;
			Oscillator.Instance.secondEvent += OnSecondHandler;
			// Called once straight away so the timer and the price appear without waiting for the
			// first tick.
			OnSecondHandler (0);
		}
		
	}

	private void OnSecondHandler (int timeStamp)
	{
		if (this.timerHUDUIItem != null) {
			this.timerHUDUIItem.OnUpdate (timeStamp);
		}
		// Without a hospital only the timer updates, and the price label keeps its last value.
		if(BI == null)
		{
			return;
		}
		
		long jobId = BI.mTrainingJobID;
		JobHandle job = JobManager.Instance.GetUnfinishedJob (jobId);
		if (job != null) {
			Hashtable table = new Hashtable ();
			table.Add ("time", job.LeftTime ());
			// The price covers only the remaining time and is refreshed each second as that time
			// shrinks.
			int goldNum = ItemBag.CalculateCost (table);
			Utils.SetPriceToLabel(this.goldSpeedUpCostLabel,goldNum);
		}
	}

	
	public void OnCancelHealCancel ()
	{
	}
	
	public void OnCanelBtnClick ()
	{
		CancelHealConfirmPopup popup;
		popup = UIManager.inst.OpenPopup ("CancelHealConfirmPopup", null) as CancelHealConfirmPopup;
		// The popup calls back only on confirmation, and that callback sends the cancel request.
		popup.Init (OnCancelHealConfirmed);
	}

	public void OnCancelHealConfirmed ()
	{
        // Looked up again because the hospital stored in Init may no longer be busy; if no
        // hospital is busy, nothing is sent.
        BI = CityManager.inst.GetBuildingWithActionTimer("hospital");
        if (BI != null) {
			MessageHub.inst.GetPortByAction ("City:cancelHealing").SendRequest (Utils.Hash (
				"city_id", CityManager.inst.GetCityID (), 
				"building_id", this.BI.mID.ToString (),
				"job_id", BI.mTrainingJobID
			), (bool ret, object data) => {
				if (ret) {
				}
			}, true);
		}

	}

	public void OnTimerSpeedUpBtnPressed ()
	{
		long jobId = this.BI.mTrainingJobID;
		
		GoldConsumePopup.Parameter para = new GoldConsumePopup.Parameter ();
		
		
		Hashtable table = new Hashtable ();
        JobHandle job = JobManager.Instance.GetJob(jobId);
        // Nothing is opened if the job no longer exists.
        if (job == null) {
            return;
        }
        int timeleft = job.LeftTime ();
		int time =timeleft;
		table.Add ("time", time);
		// This price is only for display in the popup; the confirm callback recomputes it from the
		// time left at that moment.
		int goldNum = ItemBag.CalculateCost (table);

		para.confirmButtonClickEvent = ConFirmCallBack;
        para.lefttime = timeleft;
		para.goldNum = goldNum;
		para.freetime = 0;
		Dictionary<string, string> dict = new Dictionary<string, string> ();
		dict .Add ("num", goldNum.ToString ());
		para.description = ScriptLocalization.GetWithPara ("confirm_gold_spend_cooldown_instant_desc", dict);
		UIManager.inst.OpenPopup ("GoldConsumePopup", para);
	}
	private void ConFirmCallBack ()
	{
		long jobId = this.BI.mTrainingJobID;
		
		JobHandle jobHandle = JobManager.Instance.GetJob (jobId);
		// A missing job counts as zero time left, and nothing is sent when no time remains.
		int leftTime = jobHandle == null ? 0 : jobHandle.LeftTime ();
		if (leftTime > 0) {
			Hashtable ht = new Hashtable ();
			ht.Add ("time", leftTime);
			int goldNum = ItemBag.CalculateCost (ht);
			
			// The fresh price is checked against the player's gold; if the gold is short, a toast
			// is shown instead of the request.
			if (goldNum > PlayerData.inst.hostPlayer.Currency) {
				UIManager.inst.toast.Show (ScriptLocalization.Get ("toast_insufficient_gold_tip"));
				
				return;
			}
			Hashtable postData = new Hashtable ();
			postData.Add ("job_id", jobId);
			postData.Add ("gold", goldNum);
			RequestManager.inst.SendRequest ("City:speedUpByGold", postData, null, true);
		}
	}
}
