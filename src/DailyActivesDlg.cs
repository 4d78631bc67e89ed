/*
 * Shows the daily activity popup: a points progress bar with reward chests at their score
 * thresholds, a sorted grid of activity rows, and a countdown to the end of the server day. OnShow
 * subscribes to the daily-actives data events and the per-second tick, and then UpdateUI builds
 * everything. OnHide's Clear destroys the spawned rows and chests and unsubscribes again, so show
 * and hide must stay paired. Point changes refresh the chests and the bar in place, and data
 * changes reuse the existing rows. When the countdown reaches zero, the dialog reloads activity
 * data and rebuilds itself from scratch.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DB;
using UI;
using I2.Loc;

public class DailyActivesDlg : UI.Popup
{
    /// <summary>
    /// Upper bound for the current-point label's local x, applied in UpdateUI.
    /// </summary>
    private const float MAX_X = 1881;

    public UIProgressBar progressBar;

    public DailyActivyChest chestPrefab;

    public DailyActivyItem activyItemPrefab;

    public UISprite borderPrefab;

    public GameObject progressBarContainer;

    public UILabel pointLabelPrefab;

    public UILabel title;
    public UILabel currentPoint;
    public UIScrollView scrollView;
    public UIGrid grid;
    /// <summary>
    /// Seconds left until the server day rolls over. OnSecondEventHandler counts it down and
    /// UpdateUI resets it.
    /// </summary>
    private int remainTimeValue;
    public UILabel remainTime;

    /// <summary>
    /// Chests and rows spawned by CreateReward and CreateAcity. Clear destroys them and empties
    /// these lists, and the point and data handlers walk them.
    /// </summary>
    List<DailyActivyChest> chests = new List<DailyActivyChest>();
    List<DailyActivyItem> items = new List<DailyActivyItem>();
    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// A chest calls this just before it opens the reward list popup, and it hides every chest's
    /// glow effect while the popup is up.
    /// </summary>
    public void OnRewardListShow()
    {
        for (int i = 0; i < chests.Count; i++)
        {
            chests[i].HideChestEffect();
        }
    }

    /// <summary>
    /// Given to the reward popup as its close callback. It restores each chest's effect to whatever
    /// that chest's last SetData chose.
    /// </summary>
    public void OnRewardListClose()
    {
        for (int i = 0; i < chests.Count; i++)
        {
            chests[i].ShowChestEffect();
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        AddEventHandler();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Clear();
    }

    void UpdateUI()
    {
        title.text = ScriptLocalization.Get("tavern_daily_activity_title", true);

        // Fill fraction of the bar. The float casts avoid integer division, so 40 points of 100
        // gives 0.4 rather than 0.
        float value = (float)DBManager.inst.DB_DailyActives.CurrentPoint / (float)ConfigManager.inst.DB_DailyActivies.MaxPoint;

        progressBar.value = value;
        currentPoint.text = DBManager.inst.DB_DailyActives.CurrentPoint.ToString();
        Vector3 position = currentPoint.transform.localPosition;
        // Places the point label at the end of the fill. With a foreground at x 0 and width 1000,
        // a value of 0.4 puts it at x 400.
        position.x = progressBar.foregroundWidget.transform.localPosition.x + progressBar.foregroundWidget.width * value;

        if(position.x > MAX_X)
        {
            position.x = MAX_X;
        }

        currentPoint.transform.localPosition = position;

        // Seconds to the next multiple of 86400 on the server timestamp, which is the next day
        // boundary. A timestamp 3600 seconds into the day leaves 82800.
        remainTimeValue = 86400 - NetServerTime.inst.ServerTimestamp % 86400;

        remainTime.text = Utils.FormatTime(remainTimeValue, false, false);

        CreateAcity();

        CreateReward();
    }

    void Clear()
    {

        // Each row and chest first drops its own references (the icon resources, or the popup
        // callbacks), and then its GameObject is destroyed.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Clear();
            NGUITools.Destroy(items[i].gameObject);
        }
        items.Clear();

        for (int i = 0; i < chests.Count; i++)
        {
            chests[i].Clear();
            NGUITools.Destroy(chests[i].gameObject);
        }
        chests.Clear();

        // Unsubscribing here means every path that tears down the UI also stops the data and tick
        // events. Removing a handler that is not attached does nothing for C# events.
        RemoveEventHandler();
    }

    void AddEventHandler()
    {
        DBManager.inst.DB_DailyActives.onDataSetChanged += OnDataChange;
        DBManager.inst.DB_DailyActives.onPointChanged += OnPointChange;

        // Drives OnSecondEventHandler, which takes one off remainTimeValue per call.
        Oscillator.Instance.secondEvent += OnSecondEventHandler;
    }


    public void OnHelpBtClick()
    {
        HelpPopup.Parameter data = new HelpPopup.Parameter();
        data.id = "help_dragon_skill";
        UIManager.inst.OpenPopup("HelpPopup", data);
    }

    /// <summary>
    /// The time argument is ignored; each call subtracts one second from the stored countdown.
    /// </summary>
    void OnSecondEventHandler(int time)
    {
        remainTimeValue--;

        // At the day boundary the countdown stops at zero and unsubscribes, so it cannot go
        // negative or fire again while fresh data loads.
        if (remainTimeValue <= 0)
        {
            remainTimeValue = 0;
            RemoveEventHandler();
            GetNewData();

        }

        remainTime.text = Utils.FormatTime(remainTimeValue, false, false);
        
    }

    void GetNewData()
    {

        ActivityManager.Intance.LoadTimeLimitActivityData(GetDataCallBack);
    }

    /// <summary>
    /// Rebuilds after the reload. Clear unsubscribes and destroys the old rows and chests, so
    /// AddEventHandler must come after it, and then UpdateUI recomputes the countdown and spawns
    /// the new UI.
    /// </summary>
    void GetDataCallBack()
    {
        Clear();
        AddEventHandler();
        UpdateUI();
    }


    /// <summary>
    /// Updates everything that depends on the point total without rebuilding. Chests re-evaluate
    /// their state, the bar and label move, and the remaining-time label is recomputed from the
    /// server clock.
    /// </summary>
    void OnPointChange()
    {
        for (int i = 0; i < chests.Count; i++)
        {
            chests[i].Refresh();
        }

        float value = (float)DBManager.inst.DB_DailyActives.CurrentPoint / (float)ConfigManager.inst.DB_DailyActivies.MaxPoint;

        progressBar.value = value;
        currentPoint.text = DBManager.inst.DB_DailyActives.CurrentPoint.ToString();
        Vector3 position = currentPoint.transform.localPosition;
        position.x = progressBar.foregroundWidget.transform.localPosition.x + progressBar.foregroundWidget.width * value;
        currentPoint.transform.localPosition = position;

        int time = 86400 - NetServerTime.inst.ServerTimestamp % 86400;
        remainTime.text = Utils.FormatTime(time, false, false);
    }

    /// <summary>
    /// Rows are reused by position, so items must already hold one row for each entry GetData
    /// returns, as CreateAcity made them. The new sort order may put a different activity in each
    /// row.
    /// </summary>
    void OnDataChange()
    {
        List<DailyActivyInfo> tmpData = GetData();
        for (int i = 0; i < tmpData.Count; i++)
        {

            DailyActivyInfo value = tmpData[i];
            DailyActivyItem item = items[i];
            
            item.SetData(value);

        }

    }

    void RemoveEventHandler()
    {
        DBManager.inst.DB_DailyActives.onDataSetChanged -= OnDataChange;
        DBManager.inst.DB_DailyActives.onPointChanged -= OnPointChange;

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEventHandler;
        }
    }

    /// <summary>
    /// Spawns one row per activity under the grid in GetData's order, then lays out the grid and
    /// scrolls back to the start.
    /// </summary>
    void CreateAcity()
    {
        List<DailyActivyInfo> tmpData = GetData();
        for (int i = 0; i < tmpData.Count; i++)
        {

            DailyActivyInfo value = tmpData[i];

            GameObject go = NGUITools.AddChild(grid.gameObject, activyItemPrefab.gameObject);
            DailyActivyItem item = go.GetComponent<DailyActivyItem>();

            NGUITools.SetActive(go, true);
            item.SetData(value);
            items.Add(item);

        }

        grid.repositionNow = true;
        grid.Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Places one chest per reward threshold along the bar. The last entry in the list gets no
    /// divider border.
    /// </summary>
    void CreateReward()
    {
        List<DailyActiveRewardInfo> infos = ConfigManager.inst.DB_DailyActivies.GetTotalRewardList();


        int maxValue = infos[infos.Count - 1].RequrieScore;

        int width = progressBar.foregroundWidget.width;

        Vector3 origin = progressBar.foregroundWidget.transform.localPosition;

        for (int i = 0; i < infos.Count; i++)
        {
            CreateRewardUI(infos[i], origin, width, i != infos.Count - 1);
        }
    }

    /// <summary>
    /// Spawns the score label, an optional border and the chest at x = origin + width × Ratio, each
    /// keeping its prefab's y. For example, width 1000 and Ratio 0.25 put them 250 units right of
    /// the fill's origin.
    /// </summary>
    void CreateRewardUI(DailyActiveRewardInfo data, Vector3 orgin, int width, bool needBorder = true)
    {
        Vector3 p = orgin;
        p.x += width * data.Ratio;

        GameObject go = NGUITools.AddChild(progressBarContainer, pointLabelPrefab.gameObject);
        UILabel label = go.GetComponent<UILabel>();
        label.text = data.RequrieScore.ToString();
        NGUITools.SetActive(go, true);
        go.transform.localPosition = new Vector3(p.x, pointLabelPrefab.transform.localPosition.y);

        if (needBorder)
        {
            go = NGUITools.AddChild(progressBarContainer, borderPrefab.gameObject);
            NGUITools.SetActive(go, true);
            go.transform.localPosition = new Vector3(p.x, borderPrefab.transform.localPosition.y);
        }

        go = NGUITools.AddChild(progressBarContainer, chestPrefab.gameObject);
        NGUITools.SetActive(go, true);

        DailyActivyChest item = go.GetComponent<DailyActivyChest>();
        // Wires the chest to this dialog, so opening its reward popup hides all chest effects and
        // closing the popup restores them.
        item.onCloseHandler = this.OnRewardListClose;
        item.onShowHandler = this.OnRewardListShow;
        item.SetData(data);
        chests.Add(item);


        go.transform.localPosition = new Vector3(p.x, chestPrefab.transform.localPosition.y);
    }

    public List<DailyActiveRewardInfo> GetRewardInfos()
    {
        return ConfigManager.inst.DB_DailyActivies.GetTotalRewardList();
    }

    /// <summary>
    /// Orders the activities for display. In-progress ones come first, most recently updated first,
    /// then unstarted ones, highest MaxScore first. Finished ones follow, and locked ones come
    /// last, both by ascending unlock level.
    /// </summary>
    List<DailyActivyInfo> GetData()
    {

        List<DailyActivyInfo> allInfo = ConfigManager.inst.DB_DailyActivies.GetTotalActivyInfos();
        List<DailyActivyInfo> resultInfo = new List<DailyActivyInfo>();

        List<DailyActivyInfo> lockStateOnes = new List<DailyActivyInfo>();
        List<DailyActivyInfo> unStartOns = new List<DailyActivyInfo>();
        List<DailyActivyInfo> finishOnes = new List<DailyActivyInfo>();
        List<DailyActivyInfo> unFinishOnes = new List<DailyActivyInfo>();

        for (int i = 0; i < allInfo.Count; i++)
        {

            DailyActivyInfo info = allInfo[i];

            // Locking depends only on stronghold level, so a locked activity goes to the locked
            // group even if it has progress data.
            if (IsLock(info))
            {
                lockStateOnes.Add(info);
                continue;
            }


            DailyActivyData data = DBManager.inst.DB_DailyActives.Get(info.internalId);

            if (data != null)
            {
                if (data.IsFinish)
                {
                    finishOnes.Add(info);
                    continue;

                }
            }

            // No record or zero progress counts as unstarted. Any entry that reaches the else
            // branch has data with progress, which CompareItemWithUpdateTime relies on when it
            // dereferences that data.
            if (data == null || data.Progress == 0)
            {
                unStartOns.Add(info);
            }
            else
            {
                unFinishOnes.Add(info);
            }
        }

        finishOnes.Sort(CompareItemWithUnLockLevel);
        lockStateOnes.Sort(CompareItemWithUnLockLevel);
        unStartOns.Sort(CompareItemWithScore);
        unFinishOnes.Sort(CompareItemWithUpdateTime);

        // These two groups are walked backwards through their ascending sorts, which gives
        // newest-first and highest-score-first order.
        for (int i = unFinishOnes.Count - 1; i >= 0; i--)
        {
            resultInfo.Add(unFinishOnes[i]);
        }

        for (int i = unStartOns.Count - 1; i >= 0; i--)
        {
            resultInfo.Add(unStartOns[i]);
        }

        for (int i = 0; i < finishOnes.Count; i++)
        {
            resultInfo.Add(finishOnes[i]);
        }

        for (int i = 0; i < lockStateOnes.Count; i++)
        {
            resultInfo.Add(lockStateOnes[i]);
        }

        unFinishOnes.Clear();
        unStartOns.Clear();
        lockStateOnes.Clear();
        finishOnes.Clear();
        return resultInfo;
    }

    int CompareItemWithUnLockLevel(DailyActivyInfo a, DailyActivyInfo b)
    {
        return a.UnlockLevel.CompareTo(b.UnlockLevel);
    }

    /// <summary>
    /// Only used on unfinished entries, whose data records exist. Equal update times fall back to
    /// MaxScore and then internalId.
    /// </summary>
    int CompareItemWithUpdateTime(DailyActivyInfo a, DailyActivyInfo b)
    {
        DailyActivyData dataA = DBManager.inst.DB_DailyActives.Get(a.internalId);
        DailyActivyData dataB = DBManager.inst.DB_DailyActives.Get(b.internalId);

        if (dataA.UpdateTime == dataB.UpdateTime)
        {
            return CompareItemWithScore(a, b);
        }

        return dataA.UpdateTime.CompareTo(dataB.UpdateTime);
    }

    int CompareItemWithScore(DailyActivyInfo a, DailyActivyInfo b)
    {
        if (a.MaxScore == b.MaxScore)
        {
            return CompareItemWithScoreId(a, b);
        }

        return a.MaxScore.CompareTo(b.MaxScore);
    }

    int CompareItemWithScoreId(DailyActivyInfo a, DailyActivyInfo b)
    {
        return a.internalId.CompareTo(b.internalId);
    }

    /// <summary>
    /// The same test that DailyActivyItem.SetData uses: an activity is locked while the stronghold
    /// level is below its UnlockLevel.
    /// </summary>
    bool IsLock(DailyActivyInfo data)
    {
        return CityManager.inst.mStronghold.mLevel < data.UnlockLevel;
    }
}
