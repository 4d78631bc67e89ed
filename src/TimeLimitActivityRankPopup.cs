/*
 * Popup listing the ranking history for an activity. OnOpen reads whether stage or overall ranking
 * is wanted, then asks ActivityManager to load the matching rank data for timed, alliance or
 * personal activities, with UpdateUI as the callback. UpdateUI gets the ranking times for the mode
 * and shows an empty-state tip when there are none. It then adds one container per time that has
 * rows, going from the last time to the first in stage mode. Containers are kept so OnClose can
 * clear their rows.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class TimeLimitActivityRankPopup : UI.Popup
{
    public UIGrid grid;
    public UIScrollView scroll;
    public TimeLimitActivityRankContainer containerPrefab;
    public UILabel titleLabel;
    public UILabel stepTip;
    public UILabel rankTip;

    ActivityBaseData data;
    /// <summary>
    /// True means stage ranking. It comes from Parameter.isStepRank.
    /// </summary>
    bool isNormal = true;
 
    List<TimeLimitActivityRankContainer> containers = new List<TimeLimitActivityRankContainer>();

    public class Parameter : UI.Popup.PopupParameter
    {
        public ActivityBaseData data;
        public bool isStepRank = true;
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            // Keeps the default of true when no Parameter is given. param.data is still read below
            // without a check, so callers must pass a Parameter.
            isNormal = param.isStepRank;
        }
        // Set here so the popup has a title before loading finishes. UpdateUI sets the same titles
        // again.
        titleLabel.text = ScriptLocalization.Get("event_view_strongest_lord_history", true);
        if (isNormal)
        {
            titleLabel.text = ScriptLocalization.Get("event_view_ranking_history", true);
        }
        data = param.data;
        switch (data.Type)
        {
            case ActivityBaseData.ActivityType.TimeLimit:
                if (isNormal)
                {
                    ActivityManager.Intance.LoadStepRankData(UpdateUI);
                }
                else
                {
                    ActivityManager.Intance.LoadTotalRankData(UpdateUI);
                }
                break;
            case ActivityBaseData.ActivityType.AllianceActivity:
                if (isNormal)
                {
                    ActivityManager.Intance.LoadAllianceStepRankData(UpdateUI);
                }
                else
                {
                    ActivityManager.Intance.LoadAllianceTotalRankData(UpdateUI);
                }
                break;
            // Personal activities always load the overall ranking, whatever isNormal says.
            case ActivityBaseData.ActivityType.Personal:
                ActivityManager.Intance.LoadPersonalTotalRankData(UpdateUI);
                break;
            // Other types load nothing, so UpdateUI is never called and the grid stays empty.
            default:
                break;
        }      
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

    void CreateFakeData()
    {
        List<int> times = new List<int>();
        times.Add(NetServerTime.inst.ServerTimestamp);
        times.Add(NetServerTime.inst.ServerTimestamp - 604800);
        int totalRoundCount = 5;
        for (int i = 0; i < times.Count; i++)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, containerPrefab.gameObject);
            NGUITools.SetActive(go, true);
            TimeLimitActivityRankContainer container = go.GetComponent<TimeLimitActivityRankContainer>();

            var title = ScriptLocalization.Get("event_view_ranking_history", true);

            if (isNormal)
            {
                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("0", (i + 1).ToString());
                para.Add("1", totalRoundCount.ToString());
                title = ScriptLocalization.GetWithPara("event_view_strongest_lord_history", para, true);
            }
            
            container.SetData(times[i], title, isNormal);
            containers.Add(container);
        }
        grid.Reposition();
        Utils.ExecuteInSecs(0.01f, () => {
            scroll.ResetPosition();
        });
    }

    void UpdateUI()
    {
        List<int> times = ActivityManager.Intance.GetRankTime(isNormal);
        var totalRoundCount = 1;
        titleLabel.text = ScriptLocalization.Get("event_view_strongest_lord_history", true);
        NGUITools.SetActive(stepTip.gameObject, false);
        NGUITools.SetActive(rankTip.gameObject, false);
        if (isNormal)
        {
            RoundActivityData roundData = data as RoundActivityData;
            if (data is RoundActivityData)
            {  
                totalRoundCount = roundData.TotalRounds;
            }        
            titleLabel.text = ScriptLocalization.Get("event_view_ranking_history", true);
        }

        // With no times, the stage tip or the ranking tip is shown and the loops below add
        // nothing.
        if (times.Count == 0)
        {
            if (isNormal)
                NGUITools.SetActive(stepTip.gameObject, true);
            else
                NGUITools.SetActive(rankTip.gameObject, true);
            
        }

        int count = times.Count;
        var totalTimeCount = 0;
        RoundActivityData typeData = data as RoundActivityData;
        // sub is the denominator in stage titles. It is the activity's total rounds when the data
        // is a RoundActivityData, otherwise the number of times. For example, three times in a
        // five-round activity give titles 3/5, 2/5 and 1/5, in that order.
        int sub = count;
        if (typeData != null)
            sub = typeData.TotalRounds;


        if (isNormal)
        {
            // Stage mode walks the times backwards, numbering each by its position, so containers
            // are created from the highest stage number down.
            for (int i = count - 1; i > -1; i--)
                SetItemData(times[i], sub, i + 1);
        }      
        else
        for (int i = 0; i < count; i++) 
        {
            SetItemData(times[i], sub, i+1);
        }

        grid.Reposition();
        scroll.ResetPosition();
    }

    void SetItemData(int time, int totalCount, int index)
    {
        // Times without rank rows add no container but still keep their index, so stage numbers
        // stay tied to the position in the times list.
        List<ActivityRankData> datas = ActivityManager.Intance.GetCurrentRankData(time, isNormal);
        if (datas.Count == 0)
            return;
        GameObject go = NGUITools.AddChild(grid.gameObject, containerPrefab.gameObject);
        NGUITools.SetActive(go, true);
        TimeLimitActivityRankContainer container = go.GetComponent<TimeLimitActivityRankContainer>();
        string title = ScriptLocalization.Get("event_strongest_lords_subtitle", true);
        // Alliance activities use the alliance subtitle, and other types use the lords subtitle.
        if (data.Type == ActivityBaseData.ActivityType.AllianceActivity)
        {
            title = ScriptLocalization.Get("event_strongest_alliances_subtitle", true);
        }
        if (isNormal)
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            // Stage mode replaces the subtitle with "index/total" as parameter "1", for example
            // "2/5".
            para.Add("1", index+"/"+totalCount);
            title = ScriptLocalization.GetWithPara("event_stage_num_rankings", para, true);
        }
        container.SetData(time, title, isNormal);
        containers.Add(container);
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // Each Clear releases the row icons and destroys the rows of one container.
        for (int i = 0; i < containers.Count; i++)
        {
            containers[i].Clear();
        }
        containers.Clear();
    }
}    
