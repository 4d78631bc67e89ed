/*
 * Shows the alliance's timer quests as a pooled list of row renderers, with a countdown to the
 * next quest refresh. StartLoadAllainceQuest requests the quests from the server. A successful
 * reply is stored in the local timer-quest database and then UpdateUI runs, which releases the old
 * rows, builds one row per quest and subscribes again. While it is subscribed, creating or
 * removing a quest rebuilds the whole list, and each second tick redraws the countdown. Clear
 * drops every row and all subscriptions.
 */
using UnityEngine;
using DB;
using UI;
using System.Collections.Generic;

public class AllianceQuestDlg : MonoBehaviour {
    public UILabel refreshTimeLabel;
    public UIButton refresh;
    public UIScrollView scroll;
    public UITable container;
	public AllianceQuestItemRenderer itemPrefab;

	public GameObject itemRoot;
    private bool init = false;
    /// <summary>
    /// Rows come from this pool and go back to it in Clear, so a rebuilt list reuses them; the pool
    /// is initialized on the first UpdateUI.
    /// </summary>
    private GameObjectPool pool = new GameObjectPool();
    private List<AllianceQuestItemRenderer> items = new List<AllianceQuestItemRenderer>();
    /// <summary>
    /// Each row is cleared before it is released, so it drops its own subscriptions and reward
    /// slots; the dialog's handlers are removed too, so nothing updates until the next UpdateUI.
    /// </summary>
    public void Clear()
    {
        foreach (var item in items)
        {
            item.Clear();
            pool.Release(item.gameObject);
        }
        items.Clear();
        RemoveEventHandler();
    }
   
    /// <summary>
    /// Opens the shared refresh popup with a fixed title and the shop item key for refreshing
    /// alliance quests.
    /// </summary>
    public void OnClickRefresh()
    {
        string titleText;
        string itemNeed;
        titleText = "Alliance";
        itemNeed = "shopitem_alliance_quest_refresh";
        UIManager.inst.OpenPopup("QuestRefreshPopup", new QuestRefreshDlg.Parameter
        {
            titleText = titleText,
            itemNeed = itemNeed,
        });
    }
    public void StartLoadAllainceQuest()
    {
        MessageHub.inst.GetPortByAction("Quest:loadAllianceQuest").SendRequest(null, OnReceivedAllianceQuests, true);
    }
    void OnReceivedAllianceQuests(bool success, object result)
    {
        // On failure nothing is stored, and the list keeps its previous rows.
        if (success)
        {
            DBManager.inst.DB_Local_TimerQuest.UpdateDatas(result, NetServerTime.inst.ServerTimestamp);
            UpdateUI();
        }
    }
	public void UpdateUI()
	{
        if (!init)
        {
            init = true;
            pool.Initialize(itemPrefab.gameObject, itemRoot);
        }
        // Clear runs before AddEventHandler, so repeated UpdateUI calls leave one subscription per
        // event instead of stacking them; this includes the calls made from the database event
        // handlers.
        Clear();
        AddEventHandler();
        long currentStarting = -1L;
        List<long> questIDS = DBManager.inst.DB_Local_TimerQuest.GetTotalQuests();
        // Adds one pooled row per quest id, in the order the database returns them; SetData makes
        // each row load its own state.
        for(int i = 0; i < questIDS.Count; ++i)
        {
            long questId = questIDS[i];
            TimerQuestData data = DBManager.inst.DB_Local_TimerQuest.Get(questId);
            if (data.jobId > 0)
            {
                currentStarting = questId;
            }
            GameObject go = pool.AddChild(container.gameObject);
            go.SetActive(true);
            AllianceQuestItemRenderer item = go.GetComponent<AllianceQuestItemRenderer>();
            item.SetData(questId);
            items.Add(item);
        }
        container.repositionNow = true;
        container.Reposition();
        scroll.ResetPosition();
        NGUITools.SetActive(scroll.gameObject, false);
        NGUITools.SetActive(scroll.gameObject, true);

        // Paints the countdown at once instead of waiting for the first second tick.
        Refresh();
    }
    void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += RefreshTime;
        DBManager.inst.DB_Local_TimerQuest.onDataRemoved += RefreshQuestDataOnRemove;
        DBManager.inst.DB_Local_TimerQuest.onDataCreated += RefreshQuestData;
    }

    /// <summary>
    /// Creating or removing a quest rebuilds the full list rather than patching a single row.
    /// </summary>
    void RefreshQuestDataOnRemove()
    {
        UpdateUI();
    }
    void RefreshQuestData(long id)
    {
        UpdateUI();
    }
    void RefreshTime(int time)
    {
        Refresh();
    }
    void Refresh()
    {
        // Refresh slots are 28800 s (8 h) long, offset by -14400 s (4 h). For example, at
        // timestamp 30000 the slot is 1, so the result is 57600 - 30000 - 14400 = 13200 s. Within
        // the second 4 h of a slot the count runs to the refresh 4 h into the next slot.
        int nextTime = 28800;
        int current = NetServerTime.inst.ServerTimestamp;
        int index = (current + 14400) / nextTime;
        int result = (index + 1) * nextTime - NetServerTime.inst.ServerTimestamp - 14400;
        refreshTimeLabel.text = Utils.FormatTime((int)result, false, false);
    }
    void RemoveEventHandler()
    {
        // The Oscillator handler is removed only while IsAvailable is true; the database handlers
        // are always removed.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= RefreshTime;
        }
        DBManager.inst.DB_Local_TimerQuest.onDataRemoved -= RefreshQuestDataOnRemove;
        DBManager.inst.DB_Local_TimerQuest.onDataCreated -= RefreshQuestData;
    }
}
