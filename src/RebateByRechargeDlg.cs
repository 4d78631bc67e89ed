/*
 * Shows the recharge rebate event: a countdown, the total recharged, a progress bar with chest
 * markers, and a scrollable row for each reward tier, all read from
 * RebateByRechargePayload.Instance. OnShow prepares the row pool, subscribes to the per-second
 * tick and the payload's data-changed event, then builds everything through UpdateUI. OnHide
 * unsubscribes and tears the content down. UpdateUI clears before it rebuilds, because rows are
 * keyed by tier index in itemDict and chests pile up in a list. When there are more than five
 * tiers, GetRebateStartIndex picks which window of five the bar and chests show, and a collect
 * from a row refreshes only the bar and chests.
 */
using System.Collections.Generic;

using UnityEngine;

using UI;

public class RebateByRechargeDlg : Dialog
{
    /// <summary>
    /// Most tiers the bar shows at once. The bar is split into sixths, so each shown node adds 1/6
    /// of fill.
    /// </summary>
    private const int ProgressSliderCount = 5;
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;
    public UILabel timeDur;
    public UILabel rechargedAmount;
    public UILabel progressStartValue;
    public UITexture rebateNpcTexture;
    public GameObject progressSliderContainer;
    public UIProgressBar progressSlider;
    public RebateChestInfo chestPrefab;
    /// <summary>
    /// Chest markers made on each refresh. ClearChestData destroys them, so they are not pooled.
    /// </summary>
    private List<RebateChestInfo> chests = new List<RebateChestInfo>();
    /// <summary>
    /// Rows keyed by their index in the Step-sorted tier list. Dictionary.Add throws on a key that
    /// is already there, so ClearData must run before the rows are rebuilt.
    /// </summary>
    private Dictionary<int, RebateRewardsSlotItemRenderer> itemDict = new Dictionary<int, RebateRewardsSlotItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    private void Start()
    {
        UIViewport viewport = GetComponentInChildren<UIViewport>();
        if (null != viewport)
        {
            // Points the child viewport, when there is one, at the shared 2D UI camera.
            viewport.sourceCamera = UIManager.inst.ui2DCamera;
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The pool has to be ready before UpdateUI, which takes its rows from it.
        itemPool.Initialize(itemPrefab, itemRoot);
        AddEventHandler();
        // Calling the tick handler by hand fills the countdown at once instead of after the first
        // tick, and closes the dialog right away if the event has already ended.
        OnSecondEventHandler(0);
        ShowNPC();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
        ClearData();
    }

    private void ShowNPC()
    {
        BuilderFactory.Instance.HandyBuild(rebateNpcTexture, "Texture/GUI_Textures/Recharge_NPC", null, true, false, string.Empty);
    }

    private void UpdateUI()
    {
        string amount = Utils.FormatThousands(RebateByRechargePayload.Instance.RechargedAmount.ToString());
        // The amount goes into the translated text wrapped in an NGUI gold colour tag,
        // [FFD700]...[-].
        rechargedAmount.text = string.Format(Utils.XLAT("event_topup_rewards_already_topup_num"), "[FFD700]" + amount + "[-]");

        ClearData();
        ShowProgressSlider();
        ShowProgressNodeContent();
        ShowRebateRewardContent();
    }

    private int GetStartRebateTargetAmount()
    {
        List<RebateByRechargeRewards> rrList = RebateByRechargePayload.Instance.RebateRewardsList;

        int startIndex = GetRebateStartIndex();
        // The label at the bar's left edge is the target of the tier just before the window, or 0
        // when the window starts at the first tier. For example, with start index 5 it shows
        // rrList[4].TargetRechargeAmount.
        int startAmount = 0 < startIndex? rrList[startIndex - 1].TargetRechargeAmount : 0;
        return startAmount;
    }

    private int GetRebateStartIndex()
    {
        List<RebateByRechargeRewards> rrList = RebateByRechargePayload.Instance.RebateRewardsList;
        int progressNodeCount = GetProgressNodeCount();
        // With five or fewer tiers, including none, the window always starts at 0 and shows every
        // tier.
        if (rrList.Count <= progressNodeCount)
        {
            return 0;
        }

        for (int i = 0; i < rrList.Count; i++)
        {
            RebateByRechargeRewards rr = rrList[i];
            if (!rr.Rebated)
            {
                int startIndex = i / progressNodeCount;
                // The first unclaimed tier picks the window. With 12 tiers and tier 7 unclaimed
                // first: 7/5 = 1, and 1 < 11/5 = 2, so it returns 5 and shows tiers 5 to 9. If
                // tier 11 is first: 11/5 = 2 is not below 2, so it falls to 12 - 5 = 7 and shows
                // tiers 7 to 11.
                if (0 == startIndex || i / ProgressSliderCount < (rrList.Count - 1) / ProgressSliderCount)
                {
                    return startIndex * ProgressSliderCount;
                }
                else
                {
                    return rrList.Count - ProgressSliderCount;
                }
            }
        }

        // When every tier is claimed, the last five are shown.
        return rrList.Count - ProgressSliderCount;
    }

    private int GetProgressNodeCount()
    {
        return Mathf.Min(RebateByRechargePayload.Instance.RebateRewardsList.Count, ProgressSliderCount);
    }

    private void ShowProgressNodeContent()
    {
        ClearChestData();

        // Needs the same start index that ShowProgressSlider and the chest loop use, so that all
        // three describe the same window.
        progressStartValue.text = Utils.FormatThousands(GetStartRebateTargetAmount().ToString());

        List<RebateByRechargeRewards> rrList = RebateByRechargePayload.Instance.RebateRewardsList;

        int progressSliderWidth = progressSlider.foregroundWidget.width;
        Vector3 foregroundWidgetPosition = progressSlider.foregroundWidget.transform.localPosition;
        int progressNodeCount = GetProgressNodeCount();
       
        // i counts node slots from 0. j walks the tier list from the window start.
        for (int i = 0, j = GetRebateStartIndex(); i < progressNodeCount; i++, j++)
        {
            GameObject chest = NGUITools.AddChild(progressSliderContainer, chestPrefab.gameObject);
            NGUITools.SetActive(chest, true);
            // Chest i sits i/6 of the bar width right of the foreground widget's position. With a
            // width of 600, the five chests land at offsets 0, 100, 200, 300 and 400.
            float x = foregroundWidgetPosition.x + i * progressSliderWidth / 6.0f; // 5.0f到6.0f，大概一个栅格宽
            chest.transform.localPosition = new Vector3(x,
                chestPrefab.transform.localPosition.y);
            RebateChestInfo info = chest.GetComponent<RebateChestInfo>();
            info.SetData(rrList[j]);
            chests.Add(info);
        }
    }

    private void ShowProgressSlider()
    {
        List<RebateByRechargeRewards> rrList = RebateByRechargePayload.Instance.RebateRewardsList;

        float progressValue = 0;
        int progressNodeCount = GetProgressNodeCount();

        long rechargedAmount = RebateByRechargePayload.Instance.RechargedAmount;

        // i indexes tiers from the window start and j counts node slots. The i >= 0 test and the
        // range check below keep out indexes that fall outside the list.
        for (int i = GetRebateStartIndex(), j = 0; j < progressNodeCount && i >= 0; i++, j++)
        {
            if (i >= rrList.Count)
            {
                continue;
            }
            RebateByRechargeRewards rr = rrList[i];

            // 未充值或未充值足够点的进度条
            if (rechargedAmount < rr.TargetRechargeAmount)
            {
                // Cost and progress inside the current tier, measured from the previous tier's
                // target. With targets 1000 and 2000 and 1500 recharged: totalCost 1000,
                // currentCost 500.
                int totalCost = i > 0 ? rr.TargetRechargeAmount - rrList[i - 1].TargetRechargeAmount : rr.TargetRechargeAmount;
                int currentCost = (int)(i > 0? rechargedAmount - rrList[i - 1].TargetRechargeAmount : rechargedAmount);
                // A tier whose target equals the previous one would divide by zero. The loop stops
                // instead, and the bar keeps the value set for earlier nodes.
                if (0 == totalCost)
                {
                    break;
                }
                
                // 前面已充值的进度
                float percent = (float) currentCost / (float)totalCost;
                
                // Partial fill: with the example above at node slot j = 1, (0.5 + 1) / 6 = 0.25.
                percent= 1.0f / 6.0f  * (percent + j);

                this.progressSlider.value = percent;
                break;
            }
            else
            {
                // A reached node j fills the bar to (j + 1)/6. The loop goes on, so the last
                // reached node before the first unreached one sets the final value.
                progressValue = (j + 1) /6.0f;
                this.progressSlider.value = progressValue;
            }
        }
    }

    private void ShowRebateRewardContent()
    {
        List<RebateByRechargeRewards> rrList = RebateByRechargePayload.Instance.RebateRewardsList;
        for (int i = 0; i < rrList.Count; i++)
        {
            RebateRewardsSlotItemRenderer comp = CreateItemRenderer(rrList[i]);
            // Keys are 0..n-1 in Step order.
            this.itemDict.Add(i, comp);
        }

        // Runs once, after every row exists, so the table lays them out together.
        Reposition();
    }

    private void OnRebateRewardsDataChanged()
    {
        UpdateUI();
    }

    private RebateRewardsSlotItemRenderer CreateItemRenderer(RebateByRechargeRewards rebateRewards)
    {
        GameObject go = itemPool.AddChild(table.gameObject);
        go.SetActive(true);
        RebateRewardsSlotItemRenderer comp = go.GetComponent<RebateRewardsSlotItemRenderer>();
        comp.SetData(rebateRewards);

        // Pooled rows may still hold this dialog's handlers from an earlier use. Removing before
        // adding keeps exactly one subscription.
        comp.OnCollectHandler -= OnCollectHandler;
        comp.OnCollectHandler += OnCollectHandler;

        comp.OnItemClickHandler -= OnRewardItemClickHandler;
        comp.OnItemClickHandler += OnRewardItemClickHandler;
        return comp;
    }

    /// <summary>
    /// Rows are not rebuilt here. The collecting row rebinds itself after calling this, so only the
    /// bar and chests are redrawn from the freshly decoded payload.
    /// </summary>
    private void OnCollectHandler()
    {
        // 充值数据下发到收集reward请求收到，有延时的
        ShowProgressSlider();
        ShowProgressNodeContent();
    }

    private void OnRewardItemClickHandler()
    {
        // 某个节点tips收起
        foreach (var pair in itemDict)
        {
            // Hides the tip panel (tipName's parent) on every row before the clicked row shows its
            // own tip.
            NGUITools.SetActive(pair.Value.tipName.transform.parent.gameObject, false);
        }
    }

    private void ClearData()
    {
        foreach (var pair in itemDict)
        {
            GameObject itemObj = pair.Value.gameObject;
            itemObj.SetActive(false);
            // Rows go back to the pool inactive, so CreateItemRenderer must activate them again.
            itemPool.Release(itemObj);
        }
        this.itemDict.Clear();
        this.itemPool.Clear();

        ClearChestData();
    }

    private void ClearChestData()
    {
        for (int i = 0; i < chests.Count; i++)
        {
            chests[i].gameObject.SetActive(false);
            // Destroy takes effect only at the end of the frame. Detaching first removes the chest
            // from the container at once, before new chests are added in the same frame.
            chests[i].transform.parent = null;
            GameObject.Destroy(chests[i].gameObject);
        }
        this.chests.Clear();
    }

    private void Reposition()
    {
        this.table.repositionNow = true;
        // Sets repositionNow and also calls Reposition directly, so the layout is done before the
        // scroll view is reset to its start.
        this.table.Reposition();
        this.scrollView.ResetPosition();
        // Turning the scroll view object off and on makes its components run their disable and
        // enable callbacks after the new layout.
        this.scrollView.gameObject.SetActive(false);
        this.scrollView.gameObject.SetActive(true);
    }

    private void AddEventHandler()
    {
        // The tick is added without a prior removal. The data event uses remove-then-add, so it
        // keeps a single subscription even if added twice.
        Oscillator.Instance.secondEvent += OnSecondEventHandler;
        RebateByRechargePayload.Instance.OnRebateDataChanged -= OnRebateRewardsDataChanged;
        RebateByRechargePayload.Instance.OnRebateDataChanged += OnRebateRewardsDataChanged;
    }
    private void RemoveEventHandler()
    {
        // Oscillator is touched only while IsAvailable reports it, as during teardown it may be
        // gone.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEventHandler;
        }

        RebateByRechargePayload.Instance.OnRebateDataChanged -= OnRebateRewardsDataChanged;
    }

    private void OnSecondEventHandler(int time)
    {
        // Seconds left, from the payload's end time against the server clock. Decode sets the end
        // time to -1 when no event is running, so this is then negative.
        int totalTimeLeft = RebateByRechargePayload.Instance.EndTime - NetServerTime.inst.ServerTimestamp;
        // Argument 0 is an empty string. The translated text receives the formatted time as
        // argument 1.
        string timeDuration = string.Format("{0}" + Utils.XLAT("event_finishes_num"),string.Empty,Utils.FormatTime(totalTimeLeft, true, false));
        timeDur.text = timeDuration;
        
        // Once time runs out, the dialog closes itself on the next tick.
        if (totalTimeLeft <= 0)
        {
            UIManager.inst.CloseDlg (null);
        }
    }
}
