/*
 * Activity center dialog. It builds a list of current activities from ActivityManager state,
 * sorted by configured priority and then by end time, and feeds it to an icon list and a looping
 * banner. It also hosts the festival entrance and festival shop panels, showing one of them in
 * place of the icon list. Handlers on the banner and ActivityManager are attached once per opening
 * and removed in OnClose; refresh events reload time-limit data and rebuild everything through
 * UpdateUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class ActivityMainDlg : Dialog
{
    public IconGroup group;
    public UIScrollView scrollView;
    public LoopAD loop;
    public UILabel title;
    /// <summary>
    /// Every banner item seen by OnAdItemInit, kept so OnClose can clear each one.
    /// </summary>
    List<ActivityADItem> totalAdItems = new List<ActivityADItem>();

    /// <summary>
    /// Feeds the icon list; _adActivityData is the subset shown in the banner, so kingdom war
    /// appears only in the list.
    /// </summary>
    private List<ActivityBaseUIData> activityData = new List<ActivityBaseUIData>();

    private List<ActivityBaseUIData> _adActivityData = new List<ActivityBaseUIData>();

    public ActivityFestivalShopPopup festivalShop;
    public ActivityFestivalShopEntrancePopup festivalEntrance;

    /// <summary>
    /// Each source is added only when it has data; personal and knight activities are also skipped
    /// once finished, and each festival gets its own entry.
    /// </summary>
    private void CreateUIData()
    {
        activityData.Clear();

        _adActivityData.Clear();
        ActivityBaseUIData uiData = null;

        

        if (!ActivityManager.Intance.kingdomWarData.IsEmpty())
        {
            uiData = new KingdomWarActivityUIData();
            uiData.Data = ActivityManager.Intance.kingdomWarData;
            activityData.Add(uiData);
        }

        //火盾城
        if (ActivityManager.Intance.pitData.IsActivityShouldOpen)
        {
            uiData = new PitActivityUIData();
            uiData.Data = ActivityManager.Intance.pitData;
            activityData.Add(uiData);
            _adActivityData.Add(uiData);
        }
        if (!ActivityManager.Intance.dkArenaActivity.IsEmpty())
        {
            uiData = new DKArenaActivityUIData();
            uiData.Data = ActivityManager.Intance.dkArenaActivity;
            activityData.Add(uiData);
            _adActivityData.Add(uiData);
        }
        if (!ActivityManager.Intance.worldBoss.IsEmpty())
        {
            uiData = new WorldBossActivityUIData();
            uiData.Data = ActivityManager.Intance.worldBoss;
            activityData.Add(uiData);
            _adActivityData.Add(uiData);
        }

        if (!ActivityManager.Intance.personalData.IsEmpty())
        {
            uiData = new PersonalActivityUIData();
            uiData.Data = ActivityManager.Intance.personalData;
            if (!uiData.IsFinish())
            {
                activityData.Add(uiData);
                _adActivityData.Add(uiData);
            }
        }

        //4.活动中心-联盟战神像
        if (ActivityManager.Intance.isPortalExist)
        {
            // The alliance boss entry is added without Data.
            uiData = new AllianceBossActivityUIData();
            activityData.Add(uiData);
            _adActivityData.Add(uiData);
        }

        if (ActivityManager.Intance.HadAllianceActivity())
        {
            uiData = new AllianceActivityUIData();
            uiData.Data = ActivityManager.Intance.GetRoundData(ActivityBaseData.ActivityType.AllianceActivity);
            activityData.Add(uiData);
            _adActivityData.Add(uiData);
        }

        if (ActivityManager.Intance.HadTimeLimitActivity())
        {
            uiData = new TimeLimtActivityUIData();
            uiData.Data = ActivityManager.Intance.GetRoundData(ActivityBaseData.ActivityType.TimeLimit);
            activityData.Add(uiData);
            _adActivityData.Add(uiData);
        }
        for (int i = 0; i < ActivityManager.Intance.festivals.Count; i++)
        {
            uiData = new FestivalActivityUIData();
            uiData.Data = ActivityManager.Intance.festivals[i];
            activityData.Add(uiData);
            _adActivityData.Add(uiData);
        }
        if (ActivityManager.Intance.knightData.isContainActivity)
        {
            uiData = new KnightActivityUIData();
            uiData.Data = ActivityManager.Intance.knightData;
            if (!uiData.IsFinish())
            {
                activityData.Add(uiData);
                _adActivityData.Add(uiData);
            }
        }
        activityData.Sort(Compare);
        _adActivityData.Sort(Compare);
    }

    /// <summary>
    /// Lower priority values sort first, and equal priorities fall back to the earlier end time.
    /// Example: two priority-1 activities ending at 500 and 300 put the one ending at 300 first.
    /// </summary>
    int Compare(ActivityBaseUIData a, ActivityBaseUIData b)
    {
        int aPriority = ConfigManager.inst.DB_ActivityPriority.GetPriority(a.EventKey);
        int bPriority = ConfigManager.inst.DB_ActivityPriority.GetPriority(b.EventKey);
        if(aPriority != bPriority)
        {
            return aPriority.CompareTo(bPriority);
        }
        return a.EndTime.CompareTo(b.EndTime);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        UpdateUI();
        // The dialog was just rebuilt, so a pending world boss refresh flag is dropped.
        WorldBossActivityPayload.Instance.NeedToRefreshActivityMainDlg = false;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // An empty banner list hides the loop, which also covers maxIndex being -1 after UpdateUI.
        if(_adActivityData.Count > 0)
        {
            NGUITools.SetActive(loop.gameObject, true);
            loop.StartPlay();
        } else
        {
            NGUITools.SetActive(loop.gameObject, false);
        }

        // A world boss refresh that was flagged while the dialog was hidden triggers a reload when
        // the dialog shows again.
        if(WorldBossActivityPayload.Instance.NeedToRefreshActivityMainDlg)
        {
            OnRefreshHandler();
            WorldBossActivityPayload.Instance.NeedToRefreshActivityMainDlg = false;
        }

        Utils.ExecuteInSecs(0.001f, () => { scrollView.ResetPosition(); });
    }

    void UpdateUI()
    {
        // With no activity at all, the dialog closes instead of showing an empty list.
        if (!ActivityManager.Intance.isActivityExist)
        {
            UIManager.inst.CloseDlg();
            return;
        }
        CreateUIData();
        title.text = I2.Loc.ScriptLocalization.Get("event_center_name", true);

        loop.minIndex = 0;
        loop.maxIndex = _adActivityData.Count - 1;
        group.CreateIcon(GetIconData());
        Utils.ExecuteInSecs(0.001f, () => {
            scrollView.ResetPosition();
            scrollView.gameObject.SetActive(false);
            scrollView.gameObject.SetActive(true);
        });
        // Rebuilding always returns to the icon list, with both festival panels hidden.
        AddEventHandler();
        group.gameObject.SetActive(true);
        festivalEntrance.Hide();
        festivalShop.Hide();
    }


    public void ShowFestivalEntrance(int activityId)
    {
        // index stays -1 when the activity has no banner entry, and it is passed to SetSelected as
        // it is.
        int index = -1;
        for (int i = 0; i < _adActivityData.Count; i++)
        {
            if (_adActivityData[i].ActivityID == activityId)
            {
                index = i;
                break;
            }
        }
        festivalEntrance.Show(activityId);
        loop.SetSelected(index);
        festivalShop.Hide();
        group.gameObject.SetActive(false);
    }

    public void ShowFestvialShop(int activityId)
    {
        festivalShop.Show(activityId);
        festivalEntrance.Hide();
        group.gameObject.SetActive(false);
    }

    /// <summary>
    /// Banner item handler; indexes past the banner data leave the item untouched.
    /// </summary>
    void OnAdItemInit(GameObject go, int index)
    {
        ActivityADItem item = go.GetComponent<ActivityADItem>();
        if (!totalAdItems.Contains(item))
        {
            totalAdItems.Add(item);
        }
        if (index < _adActivityData.Count)
        {
            item.SetData(_adActivityData[index]);
        }
    }

    List<IconData> GetIconData()
    {
        List<IconData> list = new List<IconData>();
        for (int i = 0; i < activityData.Count; i++)
        {
            // Activities that return no icon data are left out of the list.
            IconData iconData = activityData[i].GetNormalIconData();
            if(iconData != null)
            {
                list.Add(activityData[i].GetNormalIconData());
            }
        }
        return list;
    }

    bool init = false;
    private void AddEventHandler()
    {
        // Keeps repeated UpdateUI calls from attaching the handlers again; RemoveEventHandler
        // clears the guard.
        if (!init)
        {
            loop.OnItemInHandler += OnAdItemInit;
            ActivityManager.Intance.OnTimeLimitActivityFinish += OnFinishHandler;
            // Attached while open and detached on close, so activity refreshes reach this
            // handler only while the dialog is open.
            ActivityManager.Intance.OnActivtyRefresh += OnRefreshHandler;
            init = true;
        }
        
    }

    private void OnFinishHandler()
    {
        // When a time-limit activity ends, its data is reloaded and the dialog is rebuilt.
        ActivityManager.Intance.LoadTimeLimitActivityData(UpdateUI);
    }

    private void OnNewRoundHandler()
    {
    }

    private void OnRefreshHandler()
    {
        // If no activity remains, the dialog goes back to the previous one instead of rebuilding.
        if (!ActivityManager.Intance.isActivityExist)
        {
            UIManager.inst.BackToPreDlg();
            return;
        }
        ActivityManager.Intance.LoadTimeLimitActivityData(UpdateUI);
    }

    private void RemoveEventHandler()
    {
        init = false;
        loop.OnItemInHandler -= OnAdItemInit;
        ActivityManager.Intance.OnTimeLimitActivityFinish -= OnFinishHandler;
        ActivityManager.Intance.OnActivtyRefresh -= OnRefreshHandler;
    }

    public void OnCloseHandler()
    {
        UIManager.inst.CloseDlg();
    }

    private void Clear()
    {
        group.Dispose();
        loop.Stop();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        RemoveEventHandler();
        Clear();
        for (int i = 0; i < totalAdItems.Count; i++)
        {
            totalAdItems[i].Clear();
        }
        totalAdItems.Clear();
        // Closing in dragon knight mode with a finished battle covers the screen with clouds and
        // switches to city mode in the cloud callback.
        if(GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.DragonKnight &&
           BattleManager.Instance.IsFinish)
        {
            UIManager.inst.Cloud.CoverCloud(() =>
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
            });
        }
    }

    static System.Action apm;
}
