/*
 * Draws one alliance timer quest row: its name, icon and duration, pooled reward slots, and start,
 * claim and speed-up buttons whose visibility follows the quest status. SetData is the entry
 * point. It clears the previous quest's slots and subscriptions, then UpdateUI reloads the state,
 * rebuilds the rewards and subscribes again. A database update for this quest id re-runs the state
 * step, and quest-manager start and end events re-check which start button is enabled. While the
 * quest is active, a per-second tick refreshes the progress bar and the remaining time.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using DB;
using UI;

public class AllianceQuestItemRenderer : MonoBehaviour
{
    public QuestIconRenderer render;
    public UILabel questName;
    public UITable rewardContainer;

    public UIButton start;
    public UIButton claim;
    public UIButton speedUp;
    public UIProgressBar progressBar;
    public UILabel remainTime;
    public UILabel totalTime;
    public QuestRewardSlotEmpire rewardItemPrefab;

    private long questId;
    public GameObject normalContent;
    public GameObject openCopntent;
    /// <summary>
    /// 0 shows normalContent and any other value shows openCopntent; the value starts at 0.
    /// </summary>
    private int _selectedIndex;
    public UIScrollView scroll;
    public UITable tabel;

    public GameObject itemRoot;
    private bool init = false;
    private GameObjectPool pool = new GameObjectPool();
    private List<QuestRewardSlotEmpire> rewards = new List<QuestRewardSlotEmpire>();

    public int SelectedIndex
    {
        get
        {
            return _selectedIndex; 
        }
        set
        {
            // ResetView runs only when the value actually changes, so assigning the current index
            // leaves the content as it is.
            if (_selectedIndex != value)
            {
                _selectedIndex = value;
                ResetView();
            }
        }
    }


    public void SetData(long questId)
    {
        this.questId = questId;
        // Clear must run before UpdateUI. It returns the old reward slots and removes the
        // handlers, and UpdateUI then adds the handlers again, so a pooled row that is reused
        // never doubles its subscriptions.
        Clear();
        UpdateUI();
    }
    void ResetView()
    {
        NGUITools.SetActive(normalContent, false);
        NGUITools.SetActive(openCopntent, false);
        if (SelectedIndex == 0)
        {
            NGUITools.SetActive(normalContent, true);
        }
        else
        {
            NGUITools.SetActive(openCopntent, true);
        }
    }
    void UpdateUI()
    {
        if (!init)
        {
            init = true;
            pool.Initialize(rewardItemPrefab.gameObject, itemRoot);
        }
        UpdateUIState();
        RefreshNormal();
        AddEventHandler();
        // Fills in the remaining time and bar value at once; the per-second tick, when subscribed,
        // continues from here.
        RefreshProgressBar(0);
    }
    void UpdateUIState()
    {   
        TimerQuestData currentQuest = DBManager.inst.DB_Local_TimerQuest.Get(questId);
        // Present must be an AllianceQuestUIPresent. It is refreshed before its NeedUpgardeBar
        // flag is read.
        AllianceQuestUIPresent uiPresent = currentQuest.Present as AllianceQuestUIPresent;
        uiPresent.Refresh();
        if(currentQuest.status == TimerQuestData.QuestStatus.STATUS_COLLECTED)
        {
            NGUITools.SetActive(start.gameObject, false);  
            NGUITools.SetActive(speedUp.gameObject, false);
            NGUITools.SetActive(totalTime.gameObject, false);
            NGUITools.SetActive(progressBar.gameObject, false);
            NGUITools.SetActive(claim.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(start.gameObject, !uiPresent.NeedUpgardeBar);  
            // The speed-up button and progress bar follow NeedUpgardeBar; claim shows only for
            // STATUS_COMPLETED.
            NGUITools.SetActive(speedUp.gameObject, uiPresent.NeedUpgardeBar);
            NGUITools.SetActive(progressBar.gameObject, uiPresent.NeedUpgardeBar);
            NGUITools.SetActive(claim.gameObject, currentQuest.status == TimerQuestData.QuestStatus.STATUS_COMPLETED);
            // This later call decides whether start is visible: it shows only while the quest is
            // STATUS_INACTIVE, together with the total duration.
            NGUITools.SetActive(start.gameObject, currentQuest.status == TimerQuestData.QuestStatus.STATUS_INACTIVE);
            NGUITools.SetActive(totalTime.gameObject, currentQuest.status == TimerQuestData.QuestStatus.STATUS_INACTIVE);
        }
        // The tick handler is removed first and added back only for STATUS_ACTIVE. Repeated state
        // updates therefore keep at most one subscription, and a quest that leaves the active
        // state stops ticking.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= RefreshProgressBar;
        }
        if(currentQuest.status == TimerQuestData.QuestStatus.STATUS_ACTIVE)
        {
            Oscillator.Instance.secondEvent += RefreshProgressBar;
        }   
        ResetStartButton(PlayerData.inst.QuestManager.GetStartingAllianceQuest());
    }
    /// <summary>
    /// -1 means no alliance quest is starting, so this row's start button is enabled; otherwise the
    /// button is enabled only on the row showing that quest. Example: starting quest 12 enables it
    /// on row 12 and disables it on row 15.
    /// </summary>
    void ResetStartButton(long startQuestId)
    {
        if (startQuestId == -1)
        {
            start.isEnabled = true;
            return;
        }
        start.isEnabled = startQuestId == questId;
    }

    void RefreshNormal()
    {
        TimerQuestData quest = DBManager.inst.DB_Local_TimerQuest.Get(questId);
        AllianceQuestInfo info = ConfigManager.inst.DB_AllianceQuest.Get(quest.internalId);
        QuestRewardAgent agent = quest.RewardAgent;
        questName.text = info.Name;
        render.SetData(questId);
        totalTime.text = Utils.FormatTime(info.Duration_Time,false,false);
        CreateRewardItems();
    }
    /// <summary>
    /// Builds one pooled slot per reward from the agent given by Utils.GetRewardAgent. It then
    /// repositions the table and resets the scroll view so the new slots are laid out from the
    /// start.
    /// </summary>
    private void CreateRewardItems()
    {
        QuestRewardAgent agent = Utils.GetRewardAgent(questId);
        for (int i = 0; i < agent.Rewards.Count; i++)
        {
            QuestReward rewardData = agent.Rewards[i];
            GameObject go = pool.AddChild(rewardContainer.gameObject);
            go.SetActive(true);
            QuestRewardSlotEmpire rewardRenderer = go.GetComponent<QuestRewardSlotEmpire>();
            rewardRenderer.Setup(rewardData);
            rewards.Add(rewardRenderer);

        }
        rewardContainer.repositionNow = true;
        rewardContainer.Reposition();
        scroll.ResetPosition();
    } 
    /// <summary>
    /// Toggles SelectedIndex between 0 and 1; the setter swaps the visible content, and both tables
    /// are then asked to reposition for the new size.
    /// </summary>
    public void OpenOrCloseItem()
    {
        int index = 0;
        if (SelectedIndex == 0)
            index = 1;
        else
            index = 0;
        SelectedIndex = index;
        rewardContainer.Reposition();
        tabel.repositionNow = true;
    }
    public void StartQuest()
    {
        // The quest is marked as started locally only in StartCallBack, after the server reports
        // success.
        MessageHub.inst.GetPortByAction("Quest:startTimerQuest").SendRequest(Utils.Hash("quest_id", questId), StartCallBack, true);
    }
    void StartCallBack(bool success, object result)
    {
        if (success)
        {
            PlayerData.inst.QuestManager.Public_StartAllianceQuest(questId);
        }
    }

    /// <summary>
    /// 完成任务按钮 
    /// </summary>
    public void ClaimQuest()
    {
        PlayerData.inst.QuestManager.ClaimQuest(questId);
    }
    /// <summary>
    /// 加速
    /// </summary>
    public void SpeedUpQuest()
    {
        TimerQuestData quest = DBManager.inst.DB_Local_TimerQuest.Get(questId);
        UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter { jobId = quest.jobId, speedupType = ItemBag.ItemType.speedup });
    }

    void AddEventHandler()
    {
        DBManager.inst.DB_Local_TimerQuest.onDataUpdated += UpdateHandler;
        PlayerData.inst.QuestManager.OnAllianceQuestStart += ResetStartButton;
        PlayerData.inst.QuestManager.OnAllianceQuestEnd += ResetStartButton;
    }
    void UpdateHandler(long questId)
    {
        // The update event fires for every timer quest, so only a change to this row's quest
        // redraws it.
        if (questId == this.questId)
        {
            UpdateUIState();
        }
    }
    void RefreshProgressBar(int time)
    {
        TimerQuestData quest = DBManager.inst.DB_Local_TimerQuest.Get(questId);
        // The quest may already be gone from the database when a tick arrives; in that case the
        // row keeps its last values.
        if (quest != null)
        {
            AllianceQuestUIPresent uiPresent = quest.Present as AllianceQuestUIPresent;
            uiPresent.Refresh();     
            remainTime.text = uiPresent.GetProgressContent();
            progressBar.value = uiPresent.GetProgressBarValue();
        }

    }


    void RemoveEventHandler()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= RefreshProgressBar;
        }
        DBManager.inst.DB_Local_TimerQuest.onDataUpdated -= UpdateHandler;
        PlayerData.inst.QuestManager.OnAllianceQuestStart -= ResetStartButton;
        PlayerData.inst.QuestManager.OnAllianceQuestEnd -= ResetStartButton;
    }

    /// <summary>
    /// Returns each reward slot to the pool, clears the icon renderer and drops all subscriptions;
    /// AllianceQuestDlg.Clear calls this before releasing the row.
    /// </summary>
    public void Clear()
    {
        for(int i =0;i< rewards.Count;++i)
        {
            QuestRewardSlotEmpire reward = rewards[i];
            pool.Release(reward.gameObject);
        }
        rewards.Clear();
        render.Clear();
        RemoveEventHandler();
    }
}
