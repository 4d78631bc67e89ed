/*
 * Shows the alliance activity details in three tabs driven by a button bar. Selecting index 0, 1
 * or 2 hides all tabs, shows one, and asks its panel (current step, stage rank or total rank) to
 * fill itself from the round data; each panel does this only on its first call. OnShow stores the
 * data, attaches SwitchType to the bar and subscribes to the manager's new-round and finish
 * events, both of which return to the previous dialog. OnShow then sets the labels and selects
 * index 0. OnHide removes these subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

public class AllianceActivityDetailDlg : Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public RoundActivityData data;
    }
    public GameObject tab1;
    public GameObject tab2;
    public GameObject tab3;
    public AllianceActivityCurrentStepDetail stepReward;
    public ActivityStageRank stageRank;
    public ActivityTotalRank totalRank;
    public UILabel titalLabel;
    public UILabel subTitleLabel;
    public List<UILabel> tabLabels;

    private ActivityMainInfo mainInfo;
    private ActivityRewardInfo rewardInfo;
    private RoundActivityData data;

    public UIButtonBar bar;


    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var param = orgParam as Parameter;
        data = param.data;
        // Handlers are attached on every show and removed on every hide, so each show-and-hide
        // pair leaves the manager events as they were.
        AddEventHandler();
        UpdateUI();
    }
    private void AddEventHandler()
    {
        ActivityManager.Intance.OnTimeLimitActivityStartNewRound += StartNewRound;
        ActivityManager.Intance.OnTimeLimitActivityFinish += OnFinish;
        bar.OnSelectedHandler = SwitchType;
    }

    private void OnFinish()
    {
        UIManager.inst.BackToPreDlg();
    }

    private void StartNewRound()
    {
        UIManager.inst.BackToPreDlg();
    }

    private void RemoveEventHandler()
    {
        ActivityManager.Intance.OnTimeLimitActivityStartNewRound -= StartNewRound;
        ActivityManager.Intance.OnTimeLimitActivityFinish -= OnFinish;
        bar.OnSelectedHandler -= SwitchType;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
    }
    private void UpdateUI()
    {
        ConfigLables();
        bar.SelectedIndex = 0;
    }

    private void ConfigLables()
    {
        titalLabel.text = Utils.XLAT("event_alliance_name");
        var parameters = new Dictionary<string, string>();
        // The stage text reads current/total: round index 2 of 5 rounds gives "2/5", which is put
        // into the event_stage_num text before the sub-activity name is appended.
        parameters.Add("1", data.CurrentRound.index.ToString() + "/" + data.TotalRounds.ToString());
        AllianceActivitySubInfo info = ConfigManager.inst.DB_AllianceActivityMainSub.GetData(data.CurrentRound.ActivitySubConfigID);
        subTitleLabel.text = ScriptLocalization.GetWithPara("event_stage_num", parameters, true);
        subTitleLabel.text += " " + info.LocName;
        // tabLabels needs at least six entries, filled in pairs with the same text: 0–1 show the
        // points, 2–3 the stage rank and 4–5 the overall rank.
        tabLabels[0].text = Utils.XLAT("event_alliance_points") + " " + Utils.FormatShortThousandsLong(data.CurrentRoundScore);
        tabLabels[1].text = Utils.XLAT("event_alliance_points") + " " + Utils.FormatShortThousandsLong(data.CurrentRoundScore);
        // A rank of 0 or less is shown as "~"; a rank of 7 is shown as "7".
        tabLabels[2].text = Utils.XLAT("event_stage_rankings_name") + " " + (data.CurrentRoundRank > 0 ? data.CurrentRoundRank.ToString() : "~");
        tabLabels[3].text = Utils.XLAT("event_stage_rankings_name") + " " + (data.CurrentRoundRank > 0 ? data.CurrentRoundRank.ToString() : "~");
        tabLabels[4].text = Utils.XLAT("event_overall_ranking_name") + " " + (data.ActivityRank > 0 ? data.ActivityRank.ToString() : "~");
        tabLabels[5].text = Utils.XLAT("event_overall_ranking_name") + " " + (data.ActivityRank > 0 ? data.ActivityRank.ToString() : "~");
    }

    public void OnViewRankHistoryBtClick()
    {
        // This handler passes isStepRank true and the one below passes false; both send the same
        // round data.
        var param = new TimeLimitActivityRankPopup.Parameter() { isStepRank = true };
        param.data = data;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }

    public void OnTotalRankHistoryBtClick()
    {
        var param = new TimeLimitActivityRankPopup.Parameter() { isStepRank = false};
        param.data = data;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }


    public void OnViewPlayerScore()
    {
        UIManager.inst.OpenPopup("Activity/AllianceEventParticipationPopup",null);
    }

    public void OnViewRequirements()
    {
        var param = new AllianceActivityRequirementPopup.Parameter();
        param.data = data;
        UIManager.inst.OpenPopup("Activity/AllianceEventHowToPopup", param);
    }

    /// <summary>
    /// An index outside 0–2 leaves every tab hidden.
    /// </summary>
    public void SwitchType(int index = 0)
    {
        tab1.SetActive(false);
        tab2.SetActive(false);
        tab3.SetActive(false);
        switch (index)
        {
            case 0:
                tab1.SetActive(true);
                stepReward.UpdateUI(data);
                break;
            case 1:
                tab2.SetActive(true);
                stageRank.UpdateUI(data);
                break;
            case 2:
                tab3.SetActive(true);
                totalRank.UpdateUI(data);
                break;
        }
    }
}
