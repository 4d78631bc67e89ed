/*
 * Shows the tournament king slots with a live countdown text. Show activates the object, which
 * runs OnEnable and subscribes to OnDataUpdate and the per-second tick. The first Refresh asks
 * AnniversaryManager to fetch data, and the resulting OnDataUpdate reaches UpdateUI. UpdateUI then
 * fills each king item from slot data and config. Later refreshes redraw directly. Hide, OnDisable
 * and Dispose remove both subscriptions and clear every king item.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AnniversaryKingArena : MonoBehaviour
{
    public AnniversaryKingItem[] kings;

    /// <summary>
    /// Set in OnDestroy so that a late OnDataUpdate does not touch destroyed UI.
    /// </summary>
    bool _isDesroy;
    public UILabel desc;
    /// <summary>
    /// Becomes true after the first UpdateUI. Later Refresh calls then redraw from cached manager
    /// data without fetching.
    /// </summary>
    bool _isInit;

    void Refresh()
    {
        if (!_isInit)
        {
            AnniversaryManager.Instance.FetchKingsData();
        }
        else
        {
            UpdateUI();
        }
    }

    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
        if (AnniversaryManager.Instance.KickOut)
        {
            AnniversaryManager.Instance.KickOut = false;
            // The KickOut flag is consumed once here. It is reset before RemovePoint(1) is called.
            AnniversaryManager.Instance.RemovePoint(1);
        }
        Refresh();
    }

    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
        RemoveEventHandler();
    }

    void UpdateUI()
    {
        if (_isDesroy)
        {
            return;
        }
        _isInit = true;
        RefreshTime();
        // Handlers are removed and then re-added so each one is subscribed once. Removing them
        // also clears every king item before it is refilled.
        RemoveEventHandler();
        AddEventHandler();
        // Slots and config rows are 1-based, so kings[i] shows slot i+1. With no config row, the
        // item stays cleared. With config but no slot data, it shows the config-only view.
        for (int i = 0; i < kings.Length; ++i)
        {
            int index = i + 1;
            AnniversaryManager.AnniversarySlotData slotData = AnniversaryManager.Instance.GetSlotData(index);
            AnniversaryChampionMainInfo mainInfo = ConfigManager.inst.DB_AnniversaryChampionMain.GetData((i + 1).ToString());
            if (slotData != null && mainInfo != null)
            {
                kings[i].SetData(slotData, mainInfo);
            }
            else if (mainInfo != null)
            {
                kings[i].SetData(mainInfo, index);
            }
        }
    }

    public void OnShowWorkshipLeaderBorad()
    {
        LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer param = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
        param.method = "anniversary:getLeaderboard";
        Hashtable param1 = new Hashtable();
        param1.Add("name", "worship");
        // Both leaderboards request ranks 1 to 100 through the same server method. They differ
        // only in the board name and text keys.
        param1.Add("from", 1);
        param1.Add("to", 100);
        param.param = param1;
        param.title = ScriptLocalization.Get("leaderboards_uppercase_worship_title",true);
        param.headerTitle = "leaderboards_uppercase_worship";
        param.tip = "leaderboards_uppercase_worship_self";
        param.isShowKingdom = true;
        string path = "LeaderBoard/WorldLeaderBoardDetailDlg";
        UIManager.inst.OpenDlg(path, param, true, true, true); 
    }

    public void OnShowChallengeLeaderBorad()
    {
        LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer param = new LeaderBoardDetailDlg.LeaderBoardDetailDlgParamer();
        param.method = "anniversary:getLeaderboard";
        Hashtable param1 = new Hashtable();
        param1.Add("name", "challenge");
        param1.Add("from", 1);
        param1.Add("to", 100);
        param.param = param1;
        param.isShowKingdom = true;
        param.title = ScriptLocalization.Get("leaderboards_uppercase_challenge_title", true);
        param.headerTitle = "leaderboards_uppercase_challenge";
        param.tip = "leaderboards_uppercase_challenge_self";
        string path = "LeaderBoard/WorldLeaderBoardDetailDlg";
        UIManager.inst.OpenDlg(path, param, true, true, true); 
    }

    void OnDestroy()
    {
        _isDesroy = true;
    }

    public void Dispose()
    {
        RemoveEventHandler();
    }

    void OnDisable()
    {
        RemoveEventHandler();
    }

    void OnEnable()
    {
        AddEventHandler();
    }

    void RefreshTime()
    {
        if (!AnniversaryManager.Instance.IsStart())
        {
            desc.text = ScriptLocalization.Get("event_1_year_tournament_open_spot_description", true);
            return;
        }
        // The remaining seconds until the event ends drive the description text. When the end time
        // has passed, the text is left as it was.
        int theTime = AnniversaryManager.Instance.EndTime - NetServerTime.inst.ServerTimestamp;
        if (theTime > 0)
        {
            string timestr = Utils.FormatTime(theTime, true, true);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            int changeTime = 30;
            int delayTime = 60;
            var dbc = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_end_unchange_time");
            if (dbc != null)
            {
                // Config values are read as seconds and shown as minutes. For example, 1800
                // becomes 30. The defaults of 30 and 60 apply only when a row is missing.
                changeTime = dbc.ValueInt / 60;
            }
            dbc = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_end_delay_time");
            if (dbc != null)
            {
                delayTime = dbc.ValueInt / 60;
            }
            dict.Add("1", timestr);
            dict.Add("2", changeTime.ToString());
            dict.Add("3", delayTime.ToString());
            desc.text = ScriptLocalization.GetWithPara("event_1_year_tournament_description", dict,true);
        }
    }

    /// <summary>
    /// Called every second through Oscillator.secondEvent, so the countdown text updates each tick.
    /// </summary>
    void OnProcess(int time)
    {
        RefreshTime();
    }

    void AddEventHandler()
    {
        AnniversaryManager.Instance.OnDataUpdate += UpdateUI;
        Oscillator.Instance.secondEvent += OnProcess;
    }

    void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= OnProcess;
        AnniversaryManager.Instance.OnDataUpdate -= UpdateUI;
        for (int i = 0; i < kings.Length; ++i)
        {
            kings[i].Clear();
        }
    }
}
