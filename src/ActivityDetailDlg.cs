/*
 * Detail view of a round-based activity with three tabs: step rewards and requirements, the
 * current stage ranking, and the overall ranking. OnShow takes the RoundActivityData from its
 * Parameter, resolves the sub and main configs of the current round, fills the labels and shows
 * the tab picked by the active toggle. While shown, it listens for a new round or the end of the
 * activity, and either event returns to the previous dialog. OnHide removes those listeners.
 */
using UI;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class ActivityDetailDlg : Dialog
{
    public class Parameter : DialogParameter
    {
        public RoundActivityData data;
    }

    public GameObject tab1;
    public GameObject tab2;
    public GameObject tab3;
    public ActivityStepReward stepReward;
    public ActivityStepRequire stepRequire;
    public ActivityStageRank stageRank;
    public ActivityTotalRank totalRank;
    public UILabel titalLabel;
    public UILabel subTitleLabel;
    public List<UILabel> tabLabels;
    private ActivityMainInfo mainInfo;
    private ActivityRewardInfo rewardInfo;
    private RoundActivityData data;

    private static Dictionary<string, int> apk;
    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Requires a Parameter carrying data. The cast gives null for any other parameter type,
        // and data is read straight away.
        Parameter showInPara = orgParam as Parameter;
        data = showInPara.data;

        ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(data.CurrentRound.ActivitySubConfigID);
        mainInfo = ConfigManager.inst.DB_ActivityMain.GetData(subInfo.ActivityMainID);
        // Reward config is looked up for the current round and the player's stronghold level.
        rewardInfo = ConfigManager.inst.DB_ActivityReward.GetCurrentStepReward(data.CurrentRound.ActivitySubConfigID, data.StrongholdLevel);
        UpdateUI();
        AddEventHandler();
    }

    private void AddEventHandler()
    {
        ActivityManager.Intance.OnTimeLimitActivityStartNewRound += StartNewRound;
        ActivityManager.Intance.OnTimeLimitActivityFinish += OnFinish;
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
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
    }

    private void UpdateUI()
    {
        ConfigLables();
        SwitchType();
    }

    private void ConfigLables()
    {
        titalLabel.text = Utils.XLAT("event_center_name");
        // The stage argument reads "index/total", so round 2 of 5 gives "2/5". The sub-config's
        // localized name is then appended after a space.
        var args = new Dictionary<string, string>(){{"1", data.CurrentRound.index + "/" + data.TotalRounds}};
        ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(data.CurrentRound.ActivitySubConfigID);
        subTitleLabel.text = ScriptLocalization.GetWithPara("event_stage_num", args, true);
        subTitleLabel.text = subTitleLabel.text +" "+ subInfo.LocName;

        {
            // Tab labels come in pairs (0 and 1, 2 and 3, 4 and 5), and both labels of a pair
            // receive the same text, so the list needs at least six entries. A rank of zero or
            // below shows "~" instead of a number.
            UILabel current = tabLabels[0];
            string text = Utils.XLAT("event_my_points") + " " + data.CurrentRoundScore;
            tabLabels[1].text = text;
            current.text = text;

            current = tabLabels[2];
            text = Utils.XLAT("event_stage_rankings_name") + " " + (data.CurrentRoundRank > 0 ? data.CurrentRoundRank.ToString() : "~");
            tabLabels[3].text = text;
            current.text = text;

            current = tabLabels[4];
            text = Utils.XLAT("event_overall_ranking_name") + " " + (data.ActivityRank > 0 ? data.ActivityRank.ToString() : "~");
            tabLabels[5].text = text;
            current.text = text;
        }
    }

    public void OnViewRankHistoryBtClick()
    {
        // The two rank buttons open the same popup and differ only in isStepRank: true here, false
        // for the overall-ranking button.
        TimeLimitActivityRankPopup.Parameter param = new TimeLimitActivityRankPopup.Parameter();
        param.isStepRank = true;
        param.data = data;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }
    public void OnTotalRankHistoryBtClick()
    {
        TimeLimitActivityRankPopup.Parameter param = new TimeLimitActivityRankPopup.Parameter();
        param.isStepRank = false;
        param.data = data;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }

    /// <summary>
    /// Hides all three tabs, then shows the one matching the active toggle of group 5 and refreshes
    /// its content. With no active toggle or an unmatched toggle name, every tab stays hidden.
    /// </summary>
    public void SwitchType()
    {
        tab1.SetActive(false);
        tab2.SetActive(false);
        tab3.SetActive(false);
        UIToggle toggle = UIToggle.GetActiveToggle(5);
        if (toggle != null)
        {
            switch (toggle.name)
            {
                case "Tab_0":
                    tab1.SetActive(true);
                    stepReward.UpdateUI(data);
                    stepRequire.UpdatUI(mainInfo.internalId);
                    break;
                case "Tab_1":
                    tab2.SetActive(true);
                    stageRank.UpdateUI(data);
                    break;
                case "Tab_2":
                    tab3.SetActive(true);
                    totalRank.UpdateUI(data);
                    break;
            }
        }
         
    }
}
