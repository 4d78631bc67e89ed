/*
 * Popup that shows the rebate's title, description, progress, countdown and reward rows, all read
 * from IapRebatePayload. OnShow prepares the item pool, subscribes to the per-second tick and the
 * data-changed event, fills the countdown at once and builds the UI. OnHide unsubscribes and
 * returns every row to the pool. UpdateUI clears before rebuilding, so a data-change refresh never
 * duplicates rows.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

public class IapRebatePopup : Popup
{
    public UILabel panelTitle;
    public UILabel iapRebateDesc;
    public UILabel timeTip;
    public UILabel timeDur;
    public UILabel buttonTip;
    public UILabel progressDetail;
    public UIProgressBar progressBar;
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private Dictionary<int, IapRebateRewardItemRenderer> itemDict = new Dictionary<int, IapRebateRewardItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The pool has to be ready before UpdateUI creates rows from it.
        itemPool.Initialize(itemPrefab, itemRoot);
        AddEventHandler();
        // Fills the countdown before the first tick arrives. The argument is not used.
        OnSecondEventHandler(0);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
        ClearData();
    }

    public override string Type
    {
        get { return "IAP/LimitedTimeRebatePopup"; }
    }

    public void OnRechargeBtnPressed()
    {
        Utils.ShowIAPStore();
        UIManager.inst.ClosePopup(ID);
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Each row is hidden and released to the pool before the dictionary and the pool are emptied.
    /// </summary>
    private void ClearData()
    {
        foreach (KeyValuePair<int, IapRebateRewardItemRenderer> pair in itemDict)
        {
            GameObject item = pair.Value.gameObject;
            item.SetActive(false);
            itemPool.Release(item);
        }
        itemDict.Clear();
        itemPool.Clear();
    }

    /// <summary>
    /// Lays the table out, scrolls back to the start, and then turns the scroll view off and on so
    /// that its disable and enable handling runs again.
    /// </summary>
    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private IapRebateRewardItemRenderer CreateItemRenderer(IapRebateRewards.RewardItemInfo rewardItemInfo)
    {
        var itemTemp = itemPool.AddChild(table.gameObject);
        itemTemp.SetActive(true);
        var itemRenderer = itemTemp.GetComponent<IapRebateRewardItemRenderer>();
        itemRenderer.SetData(rewardItemInfo);
        return itemRenderer;
    }

    private void ShowIapRebateRewardContent()
    {
        //Fill with rewarditem
        var rewardInfo = IapRebatePayload.Instance.IapRebateReward;
        if (rewardInfo != null && rewardInfo.rewardItemInfoList != null)
        {
            for (int index = 0; index < rewardInfo.rewardItemInfoList.Count; ++index)
            {
                IapRebateRewardItemRenderer item = CreateItemRenderer(rewardInfo.rewardItemInfoList[index]);
                // Rows are keyed by list index. Add throws on a duplicate key, which is why
                // UpdateUI calls ClearData first.
                itemDict.Add(index, item);
            }
        }
        Reposition();
    }

    private void ShowHintInfo()
    {
        buttonTip.text = Utils.XLAT("id_uppercase_topup");
        // The format arguments are empty strings, so any {0} or {1} in the translated text becomes
        // empty.
        timeTip.text = string.Format("{0}" + Utils.XLAT("event_finishes_num"), string.Empty, string.Empty);
        panelTitle.text = ScriptLocalization.Get(IapRebatePayload.Instance.Title, true);
        iapRebateDesc.text = ScriptLocalization.Get(IapRebatePayload.Instance.Description,true);
    }

    private void ShowProgressSlider()
    {
        IapRebateRewards rebateRewards = IapRebatePayload.Instance.IapRebateReward;
        if (rebateRewards != null)
        {
            progressDetail.text = $"{IapRebatePayload.Instance.RechargedAmount}/{rebateRewards.TargetRechargeAmount}";
            // Example: 250 of 1000 gives 0.25. A target of 0 or −1 shows a full bar.
            if (rebateRewards.TargetRechargeAmount > 0)
            {
                progressBar.value = (float) IapRebatePayload.Instance.RechargedAmount/rebateRewards.TargetRechargeAmount;
            }
            else
            {
                progressBar.value = 1;
            }
        }
    }

    private void OnSecondEventHandler(int time)
    {
        var timeRemain = IapRebatePayload.Instance.EndTime - NetServerTime.inst.ServerTimestamp;
        var formatTime = Utils.FormatTime(timeRemain, true, false);
        timeDur.text = formatTime;
        // Once EndTime has been zeroed, the remaining time is negative and the popup closes on the
        // next tick.
        if (timeRemain <= 0)
        {
            UIManager.inst.ClosePopup(ID);
        }
    }

    private void UpdateUI()
    {
        ClearData();
        ShowHintInfo();
        ShowProgressSlider();
        ShowIapRebateRewardContent();
    }

    private void OnIapRebateDataChanged()
    {
        UpdateUI();
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecondEventHandler;
        // Removing before adding keeps one subscription even if OnShow runs twice without OnHide.
        IapRebatePayload.Instance.OnIapRebateDataChanged -= OnIapRebateDataChanged;
        IapRebatePayload.Instance.OnIapRebateDataChanged += OnIapRebateDataChanged;
    }

    private void RemoveEventHandler()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEventHandler;
        }
        IapRebatePayload.Instance.OnIapRebateDataChanged -= OnIapRebateDataChanged;
    }
}
