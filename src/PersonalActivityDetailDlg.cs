/*
 * Detail dialog for a personal activity. OnOpen stores the activity data, hooks the tab bar and a
 * once-per-second ticker, and then fills the title, countdown, tab labels and both child panels.
 * Tab 0 shows the current-step detail and tab 1 shows the stage ranking. Each tick rewrites the
 * remaining-time text while data is set. OnClose unhooks both handlers and clears the data, so a
 * late tick writes nothing. Buttons open the total-reward, overall-ranking and how-to-earn-points
 * popups, each given the same data.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;

public class PersonalActivityDetailDlg : UI.Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public ActivityBaseData data;
    }

    public ActivityStageRank stageRank;
    public PersonalActivityCurrentStepDetail detail;
    public UILabel title;
    public UILabel remainTime;
    public UIButtonBar bar;
    ActivityBaseData _data;
    public UILabel[] tabLabels;

    public void OnViewTotalRewards()
    {
        TimeLimitAllRewardPopup.Parameter param = new TimeLimitAllRewardPopup.Parameter();
        param.isTotalReward = true;
        // The subtitle key is passed through to the reward popup, which shows it above its list.
        param.subTitleString = Utils.XLAT("event_overall_rankings_name");
        param.data = _data;
        UIManager.inst.OpenPopup("Activity/TimeLimitAllRewardPopup", param);
    }

    public void OnViewRanking()
    {
        TimeLimitActivityRankPopup.Parameter param = new TimeLimitActivityRankPopup.Parameter();
        // false makes the rank popup load overall rankings instead of stage rankings.
        param.isStepRank = false;
        param.data = _data;
        UIManager.inst.OpenPopup("Activity/ActivityRankPopup", param);
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // The cast is not checked, so callers must pass a Parameter whose data is set. UpdateUI
        // reads _data right away.
        Parameter param = orgParam as Parameter;
        _data = param.data;
        bar.OnSelectedHandler += OnSelectedChange;
        UpdateUI();
        // Subscribed after UpdateUI has already written the first countdown, so the text is filled
        // before the first tick.
        Oscillator.Instance.secondEvent += Process;
    }

    void Process(int time)
    { 
        if (_data != null)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("1", Utils.FormatTime(_data.RemainTime,true, false));
            remainTime.text = ScriptLocalization.GetWithPara("event_finishes_num", para, true);
        }
    }

    void OnSelectedChange(int index)
    {
        // Only indices 0 and 1 show a panel. Any other index hides both.
        NGUITools.SetActive(detail.gameObject, index == 0);
        NGUITools.SetActive(stageRank.gameObject, index == 1);
    }

    void UpdateUI()
    {
        title.text = ScriptLocalization.Get("event_solo_event_title", true);
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("1", Utils.FormatTime(_data.RemainTime, true, false));
        remainTime.text = ScriptLocalization.GetWithPara("event_finishes_num", para, true);
        var subData = _data as PersonalActivityData;


        // Expects four tab labels. Labels 0 and 1 both get the stage name, a space and the
        // stronghold level, for example "<stage name> 7". Labels 2 and 3 both get the overall
        // ranking text.
        UILabel targetTaster = tabLabels[0];
        var str = Utils.XLAT("event_solo_event_stage_name");
        var spaceStr = " ";
        var level = PlayerData.inst.CityData.mStronghold.mLevel;
        var temp = str + spaceStr + level.ToString(); 
        tabLabels[1].text = temp; 
        targetTaster.text = temp;

        UILabel rankTasker = tabLabels[2];
        // _data must be a PersonalActivityData here. A rank of 0 or below shows "~" in place of a
        // number.
        temp = Utils.XLAT("event_overall_ranking_name") + " " + (subData.CurrentRank > 0 ? subData.CurrentRank.ToString() : "~"); 
        tabLabels[3].text = temp;
        rankTasker.text = temp;
        detail.UpdateUI(_data); 
        stageRank.UpdateUI(_data);  
        bar.SelectedIndex = 0;
    }

    public void OnViewHowToGetPoints()
    {
        AllianceActivityRequirementPopup.Parameter param = new AllianceActivityRequirementPopup.Parameter();
        param.data = _data;
        UIManager.inst.OpenPopup("Activity/AllianceEventHowToPopup", param);
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        bar.OnSelectedHandler -= OnSelectedChange;
        // Unsubscribes only when the Oscillator singleton is still available, since the dialog can
        // close during teardown.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= Process;

        _data = null;
    }
}
