/*
 * Shows one round of a time-limited activity. OnShow takes the round data from its Parameter,
 * looks up the sub and main configs and the step reward for the stronghold level, fills the
 * labels, and passes the data to the step reward and requirement widgets. While the dialog is
 * visible it listens for the activity's new-round and finish events and goes back to the previous
 * dialog on either. The two rank buttons open the same popup with different settings.
 */
using System.Collections;using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class ActivityDetailDlgWithoutRank : UI.Dialog
{
	public class Parameter : DialogParameter
	{
		public RoundActivityData data;
	}
	public ActivityStepReward stepReward;
	public ActivityStepRequire stepRequire;
	public UILabel titalLabel;
	public UILabel subTitleLabel;

	public List<UILabel> tabLabels;

	ActivityMainInfo mainInfo;
	ActivityRewardInfo rewardInfo;
	private RoundActivityData data;
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		// The `as` cast gives null for any other parameter type, and the next line reads from it,
		// so callers must pass a Parameter with data set.
		Parameter p = orgParam as Parameter;
		data = p.data;
		ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(data.CurrentRound.ActivitySubConfigID);
		mainInfo = ConfigManager.inst.DB_ActivityMain.GetData(subInfo.ActivityMainID);
		rewardInfo = ConfigManager.inst.DB_ActivityReward.GetCurrentStepReward(data.CurrentRound.ActivitySubConfigID, data.StrongholdLevel);
		// UpdateUI reads data and mainInfo, so it must run after the lookups above.
		UpdateUI();


		AddEventHandler ();
	}

	void AddEventHandler()
	{
		// Handlers are added on every show and removed in OnHide, so show and hide must stay
		// paired to avoid duplicate subscriptions.
		ActivityManager.Intance.OnTimeLimitActivityStartNewRound += StartNewRound;
		ActivityManager.Intance.OnTimeLimitActivityFinish += OnFinish;
	}

	void OnFinish()
	{
		UIManager.inst.BackToPreDlg();
	}

	void StartNewRound()
	{
		UIManager.inst.BackToPreDlg();
	}

	void RemoveEventHandler()
	{
		ActivityManager.Intance.OnTimeLimitActivityStartNewRound -= StartNewRound;
		ActivityManager.Intance.OnTimeLimitActivityFinish -= OnFinish;

	}
	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);

		RemoveEventHandler ();
	}

	void UpdateUI()
	{
		ConfigLables();

		stepReward.UpdateUI(data);
		stepRequire.UpdatUI(mainInfo.internalId);
	}

	void ConfigLables()
    {
        titalLabel.text = Utils.XLAT("event_center_name");
        // Placeholder "1" gets "index/total", e.g. round index 2 of 5 rounds gives "2/5".
        var paraDic = new Dictionary<string, string> {
            { "1", data.CurrentRound.index+"/"+data.TotalRounds.ToString() }
        };
        ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(data.CurrentRound.ActivitySubConfigID);
        subTitleLabel.text = ScriptLocalization.GetWithPara("event_stage_num", paraDic, true);
        subTitleLabel.text = subTitleLabel.text + " " + subInfo.LocName;
        tabLabels[0].text = Utils.XLAT("event_my_points") + " " + data.CurrentRoundScore;
    }

	#region events

	public void OnViewRankHistoryBtClick()
	{
		TimeLimitActivityRankPopup.Parameter p = new TimeLimitActivityRankPopup.Parameter ();
		p.isStepRank = true;
		p.data = data;
		UIManager.inst.OpenPopup("Activity/ActivityRankPopup", p);
	}

	public void OnTotalRankHistoryBtClick()
	{
		TimeLimitActivityRankPopup.Parameter p = new TimeLimitActivityRankPopup.Parameter ();
		// isStepRank is the only field that differs from OnViewRankHistoryBtClick.
		p.isStepRank = false;
		p.data = data;
		UIManager.inst.OpenPopup("Activity/ActivityRankPopup", p);
	}

	#endregion
}
