/*
 * Lazily created singleton that holds the current limited-time top-up rebate: its window, the
 * amount topped up so far, the target and rewards, and a localized title and description.
 * RequestServerData asks "player:paymentPackage", and Decode writes a successful reply into these
 * fields. With a callback it uses SendRequest and forwards the result; without one it uses
 * SendLoader. Initialize performs the first fetch and listens for the "open_payment_return" push,
 * and Dispose removes that listener.
 */
using System;
using System.Collections;
using I2.Loc;
using DB;
using UI;

public class IapRebatePayload
{
    private int startTime;
    private int endTime;
    private long rechargedAmount;
    private string title;
    private string description;
    private IapRebateRewards iapRebateReward = new IapRebateRewards();
    private static IapRebatePayload instance;

    public event Action OnIapRebateDataChanged;

    public int StartTime
    {
        get            { return startTime; }
    }

    public int EndTime
    {
        get { return endTime; }
    }

    public long RechargedAmount
    {
        get { return rechargedAmount; }
    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    public string Description
    {
        get { return description; }
        set { description = value; }
    }

    public string CurrentLanguage
    {
        get { return LocalizationManager.CurrentLanguageCode; }
    }

    public IapRebateRewards IapRebateReward
    {
        get { return iapRebateReward; }
    }

    /// <summary>
    /// Yields only 1 or 0. With target 500 and 600 recharged it gives 1. A target still at its
    /// initial −1 (nothing decoded yet) gives 0.
    /// </summary>
    public int CanCollectTotalCount
    {
        get
        {
            if (iapRebateReward != null && iapRebateReward.TargetRechargeAmount != -1 && rechargedAmount >= iapRebateReward.TargetRechargeAmount)
            {
                return 1;
            }
            return 0;
        }
    }

    public static IapRebatePayload Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IapRebatePayload();
            }
            return instance;
        }
    }

    /// <summary>
    /// Half-open window: true from startTime up to, but not including, endTime. Decode setting
    /// endTime to 0 closes it.
    /// </summary>
    public bool CanShowIapRebateHUD
    {
        get { return NetServerTime.inst.ServerTimestamp >= startTime && NetServerTime.inst.ServerTimestamp < endTime; }
    }

    public void Decode(Hashtable data)
    {
        // A missing payload or a missing "target_gold" closes the window by zeroing endTime. Every
        // other field keeps its previous value.
        if (data == null || (data != null && data["target_gold"] == null))
        {
            endTime = 0;
            return;
        }
        Hashtable titleData = new Hashtable();
        Hashtable descriptionData = new Hashtable();
        ArrayList rewardListData = new ArrayList();
        int targetRechargeAmount = 0;
        int targetInputCoinsAmount = 0;
        if (iapRebateReward == null)
        {
            iapRebateReward = new IapRebateRewards();
        }
        DatabaseTools.CheckAndParseOrgData(data["title"], out titleData);
        DatabaseTools.CheckAndParseOrgData(data["content"], out descriptionData);
        DatabaseTools.CheckAndParseOrgData(data["reward"], out rewardListData);
        // The target is read into a local and applied below. The recharged amount and end time go
        // straight into the fields.
        DatabaseTools.UpdateData(data, "target_gold", ref targetInputCoinsAmount);
        DatabaseTools.UpdateData(data, "current_gold", ref rechargedAmount);
        DatabaseTools.UpdateData(data, "end_time", ref endTime);
        // The title comes from the current language code, falling back to "en" and then to empty.
        // If the title data did not parse, the old title stays.
        if (titleData != null)
        {
            if (titleData.ContainsKey(CurrentLanguage))
            {
                DatabaseTools.UpdateData(titleData, CurrentLanguage, ref title);
            }
            else if (titleData.ContainsKey("en"))
            {
                DatabaseTools.UpdateData(titleData, "en", ref title);
            }
            else
            {
                title = string.Empty;
            }
        }
        if (descriptionData != null)
        {
            if (descriptionData.ContainsKey(CurrentLanguage))
            {
                DatabaseTools.UpdateData(descriptionData, CurrentLanguage, ref description);
            }
            else if (descriptionData.ContainsKey("en"))
            {
                DatabaseTools.UpdateData(descriptionData, "en", ref description);
            }
            else
            {
                description = string.Empty;
            }
        }
        // The target is updated even when the reward list is missing.
        iapRebateReward.TargetRechargeAmount = targetInputCoinsAmount;
        if (rewardListData != null)
        {
            // The list is cleared only when reward data parsed, so a missing list keeps the
            // previous rewards.
            iapRebateReward.rewardItemInfoList.Clear();
            for (int index = 0; index < rewardListData.Count; ++index)
            {
                var itemCount = 0;
                var itemId = 0;
                DatabaseTools.UpdateData(rewardListData[index] as Hashtable, "id", ref itemId);
                DatabaseTools.UpdateData(rewardListData[index] as Hashtable, "amount", ref itemCount);
                var rewardItemInfo = new IapRebateRewards.RewardItemInfo();
                rewardItemInfo.rewardItemId = itemId;
                rewardItemInfo.rewardItemCount = itemCount;
                iapRebateReward.rewardItemInfoList.Add(rewardItemInfo);
            }
        }
        // Reaching the target ends the event early. For example, target 500 with 500 recharged
        // sets endTime to 0, which hides the HUD and closes the popup on its next tick.
        if (rechargedAmount >= iapRebateReward.TargetRechargeAmount)
        {
            endTime = 0;
        }
    }

    public void Initialize()
    {
        RequestServerData();
        MessageHub.inst.GetPortByAction("open_payment_return").AddEvent(OnPushIapRebateSuccess);
    }

    public void Dispose()
    {
        MessageHub.inst.GetPortByAction("open_payment_return").RemoveEvent(OnPushIapRebateSuccess);
    }

    /// <summary>
    /// When the popup is closed, a silent refetch is enough. When it is open, the fetch uses a
    /// callback so the popup rebuilds after a successful decode.
    /// </summary>
    private void OnPushIapRebateSuccess(object result)
    {
        if (!UIManager.inst.IsPopupExist("IAP/LimitedTimeRebatePopup"))
        {
            RequestServerData();
        }
        else
        {
            RequestServerData((arg1, arg2) =>
            {
                if (arg1 && OnIapRebateDataChanged != null)
                {
                    OnIapRebateDataChanged();
                }
            });
        }
    }

    public void RequestServerData(Action<bool, object> callback = null)
    {
        if (callback != null)
        {
            MessageHub.inst.GetPortByAction("player:paymentPackage").SendRequest(null, (ret, data) =>
            {
                if (ret)
                {
                    Decode(data as Hashtable);
                }
                if (callback != null)
                {
                    callback(ret, data);
                }
            });
        }
        else
        {
            MessageHub.inst.GetPortByAction("player:paymentPackage").SendLoader(null, ((ret, data) =>
            {
                if (ret)
                {
                    Decode(data as Hashtable);
                }
            }), false);
        }
    }
}
