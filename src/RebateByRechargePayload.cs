/*
 * Holds the client copy of the recharge rebate event: its time window, the player's total
 * recharge, and one RebateByRechargeRewards per tier with target amount, step, reward items and a
 * claimed flag. Decode rebuilds this state from a server Hashtable, both for requests through
 * RequestServerData and for pushes on the payment_return port, which also raise
 * OnRebateDataChanged. Tiers are kept one per Step and handed out sorted by Step. Claim flags and
 * the recharge total are reset on every Decode, then reapplied from the user section. One lazily
 * created instance is shared by the dialog, HUD, chests and rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DB;

/// <summary>
/// One reward tier: the recharge total needed, the items given, whether it has been claimed, and
/// its Step.
/// </summary>
public class RebateByRechargeRewards
{
    private int targetRechargeAmount;
    public int TargetRechargeAmount
    {
        get { return targetRechargeAmount; }
        set { targetRechargeAmount = value; }
    }

    public List<RewardItemInfo> rewardItemInfoList = new List<RewardItemInfo>();
    public class RewardItemInfo
    {
        public string rewardItemId;
        public int rewardItemCount;
        public bool hasSpecialEffect;
    }

    private bool rebated;
    public bool Rebated
    { get { return rebated; } set { rebated = value; } }

    /// <summary>
    /// The tier's key from the server data. It is used to sort, to remove duplicates, to match
    /// claimed entries and as the step parameter of a claim request.
    /// </summary>
    private int step;
    public int Step
    { get { return step; } set { step = value; } }
}

public class RebateByRechargePayload
{
    private int startTime;
    public int StartTime
    { get { return startTime; } }

    private int endTime;
    public int EndTime
    { get { return endTime; } }

    private long rechargedAmount;
    public long RechargedAmount
    { get { return rechargedAmount; } }

    private List<RebateByRechargeRewards> rebateRewardsList = new List<RebateByRechargeRewards>();
    public List<RebateByRechargeRewards> RebateRewardsList
    {
        get
        {
            // Sorts the stored list in place on every read and returns that same list. The
            // dialog's index-based windowing relies on this Step order.
            rebateRewardsList.Sort(SortByStep);
            return rebateRewardsList;
        }
    }
    private void AddRebateReward(RebateByRechargeRewards rrr)
    {
        // Replaces any tier with the same Step, so the list holds at most one entry per Step.
        RebateByRechargeRewards find = rebateRewardsList.Find(x => x.Step == rrr.Step);
        if (find != null)
        {
            rebateRewardsList.Remove(find);
        }

        rebateRewardsList.Add(rrr);
    }

    /// <summary>
    /// Counts tiers that are reached (total at or above target) but not yet claimed. Order does not
    /// matter, so it reads the field without sorting.
    /// </summary>
    public int CanCollectTotalCount
    {
        get
        {
            int count = 0;
            for (int index = 0; index < rebateRewardsList.Count; index++)
            {
                RebateByRechargeRewards rr = rebateRewardsList[index];
                if (rechargedAmount >= rr.TargetRechargeAmount && !rr.Rebated)
                {
                    count++;
                }
            }

            return count;
        }
    }

    #region Event
    public event Action OnRebateDataChanged;
    #endregion

    private static RebateByRechargePayload instance;
    public static RebateByRechargePayload Instance
    {
        get
        {
            // Created on first access and kept for the rest of the run.
            if (instance == null)
            {
                instance = new RebateByRechargePayload();
            }

            return instance;
        }
    }

    public bool CanShowRebateHUD
    {
        get
        {
            // True only within [start, end) on the server clock. After an end time of -1 it is
            // false.
            return NetServerTime.inst.ServerTimestamp >= this.startTime && (NetServerTime.inst.ServerTimestamp < this.endTime);
        }
    }

    public void Decode(Hashtable data)
    {
        Hashtable rewardDataTable = new Hashtable();
        Hashtable rechargeDataTable = new Hashtable();
        Hashtable paymentReturnInfoTable = new Hashtable();
        ArrayList hasGainRewardData = new ArrayList();
        // 处于无活动状态，重置结束时间
        if ((null == data) ||
            ((data["ret"] == null)
            && (data["user_payment_return_info"] == null)))
        {
            // No event data at all marks the event as not running by setting endTime to -1.
            this.endTime = -1;
        }

        // Runs before parsing, so a payload without the user section leaves the total at 0 and
        // every tier unclaimed.
        ResetRewardsData();

        if (null != data && data.Contains("payment_return_info"))
        {
            DatabaseTools.CheckAndParseOrgData(data["payment_return_info"], out paymentReturnInfoTable);
            if (null != paymentReturnInfoTable)
            {
                DatabaseTools.UpdateData(paymentReturnInfoTable, "start", ref this.startTime);
                // start and end are updated only when the event section is present. Otherwise the
                // earlier values stay.
                DatabaseTools.UpdateData(paymentReturnInfoTable, "end", ref this.endTime);
                DatabaseTools.CheckAndParseOrgData(paymentReturnInfoTable["rewards"], out rewardDataTable);
                
                // 所有节点信息
                if (null != rewardDataTable && rewardDataTable.Count > 0)
                {
                    Hashtable table = new Hashtable();
                    ArrayList list = new ArrayList();
                    int recharged = 0;
                    int step;
                    int itemCount = 0;
                    int hasSpecialEffectVal = 0;
                    string itemId = string.Empty;
                    // Each key is a tier Step written as a string. Its value holds payment_amount
                    // and a rewards list.
                    foreach (object key in rewardDataTable.Keys)
                    {
                        table.Clear();
                        DatabaseTools.CheckAndParseOrgData(rewardDataTable[key.ToString()], out table);
                        if (null != table && table.Count > 0)
                        {
                            list.Clear();
                            DatabaseTools.UpdateData(table, "payment_amount", ref recharged);
                            DatabaseTools.CheckAndParseOrgData(table["rewards"], out list);
                            RebateByRechargeRewards rr = new RebateByRechargeRewards();
                            // A negative amount is not stored, so the new tier keeps the default
                            // target of 0.
                            if (recharged >= 0)
                            {
                                rr.TargetRechargeAmount = recharged;
                            }

                            // A key that does not parse becomes Step 0, since TryParse writes 0
                            // when it fails.
                            int.TryParse(key.ToString(), out step);
                            rr.Step = step;
                            if (null != list)
                            {
                                // 解析节点内的物品信息
                                for (int i = 0; i < list.Count; i++)
                                {
                                    // Each list element maps item ids to a table with item_amount
                                    // and shine.
                                    Hashtable subItems = list[i] as Hashtable;
                                    if (subItems != null)
                                    {
                                        foreach (object item in subItems.Keys)
                                        {
                                            RebateByRechargeRewards.RewardItemInfo info = new RebateByRechargeRewards.RewardItemInfo();
                                            itemId = item.ToString();
                                            DatabaseTools.UpdateData(subItems[itemId] as Hashtable, "item_amount", ref itemCount);
                                            DatabaseTools.UpdateData(subItems[itemId] as Hashtable, "shine", ref hasSpecialEffectVal);
                                            info.rewardItemId = itemId;
                                            info.rewardItemCount = itemCount;
                                            // Only a shine value of exactly 1 turns on the special
                                            // effect.
                                            info.hasSpecialEffect = hasSpecialEffectVal == 1;
                                            rr.rewardItemInfoList.Add(info);
                                        }
                                    }

                                }
                            }
                            // A tier parsed again replaces the stored one, so tier objects held
                            // elsewhere go stale after a Decode.
                            AddRebateReward(rr);
                        }
                    }
                }

            }
        }

        if (null != data && data.Contains("user_payment_return_info"))
        {
            DatabaseTools.CheckAndParseOrgData(data["user_payment_return_info"], out rechargeDataTable);
            if (null != rechargeDataTable)
            {
                // Parsed total recharge, compared against tier targets by the UI.
                DatabaseTools.UpdateData(rechargeDataTable, "total_payment", ref this.rechargedAmount);
                // 已领取的节点，无数据时是"[]"
                DatabaseTools.CheckAndParseOrgData(rechargeDataTable["has_gain_rewards"], out hasGainRewardData);
                // The steps of claimed tiers are marked after the reset above, so claimed state
                // always comes from the latest payload.
                UpdateRewardsData(hasGainRewardData);
            }
        }
    }

    /// <summary>
    /// Each listed Step that matches a stored tier is flagged as claimed. Steps with no matching
    /// tier are ignored.
    /// </summary>
    private void UpdateRewardsData(ArrayList collectedRewards)
    {
        if (null != collectedRewards)
        {
            for (var i = 0; i < collectedRewards.Count; i++)
            {
                int step = 0;
                int.TryParse(collectedRewards[i].ToString(), out step);
                RebateByRechargeRewards rr = rebateRewardsList.Find(x => x.Step == step);
                if (rr != null)
                {
                    rr.Rebated = true;
                    // Re-adding the same object removes it and appends it at the end. The sorting
                    // getter puts it back in Step order.
                    AddRebateReward(rr);
                }
            }
        }
    }

    /// <summary>
    /// Clears only the claim flags and the total. Tiers stay in place until the next event section
    /// replaces them.
    /// </summary>
    private void ResetRewardsData()
    {
        this.rechargedAmount = 0;
        if (null != rebateRewardsList)
        {
            for (int i = 0; i < rebateRewardsList.Count; i++)
            {
                rebateRewardsList[i].Rebated = false;
            }
        }
    }

    /// <summary>
    /// Inits and starts to listen.
    /// </summary>
    public void Initialize()
    {
        // Fetches the current state once, then listens for pushes on the payment_return port.
        RequestServerData(null);
        MessageHub.inst.GetPortByAction("payment_return").AddEvent(OnPushRebateSuccess);
    }

    /// <summary>
    /// Dispose.
    /// </summary>
    public void Dispose()
    {
        MessageHub.inst.GetPortByAction("payment_return").RemoveEvent(OnPushRebateSuccess);
    }

    /// <summary>
    /// Requests the rebate data from the server.
    /// </summary>
    public void RequestServerData(Action<bool, object> callback)
    {
        // Decodes only on success, but passes the raw result to the callback either way. This path
        // does not raise OnRebateDataChanged.
        MessageHub.inst.GetPortByAction("PaymentReturn:getPaymentReturnInfo").SendLoader(null,
            (ret, data) =>
            {
                if (ret)
                {
                    Decode(data as Hashtable);
                }
                if (null != callback)
                {
                    callback(ret, data);
                }
            },false,false);
    }
    private void OnPushRebateSuccess(object result)
    {
        Decode(result as Hashtable);
        // Pushes decode first, then notify subscribers such as the open dialog, which rebuilds
        // from the new state.
        if (OnRebateDataChanged != null)
        {
            OnRebateDataChanged();
        }
    }

    public int SortByStep(RebateByRechargeRewards a, RebateByRechargeRewards b)
    {
        // Ascending by Step.
        return a.Step.CompareTo(b.Step);
    }
}
