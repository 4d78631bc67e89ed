/*
 * Rebate target plus reward list. The target starts at −1, which IapRebatePayload treats as
 * nothing collectable.
 */
using System.Collections.Generic;

public class IapRebateRewards
{
    private int targetRechargeAmount = -1;

    public List<RewardItemInfo> rewardItemInfoList = new List<RewardItemInfo>();

    public int TargetRechargeAmount
    {
        get { return targetRechargeAmount; }
        set { targetRechargeAmount = value; }
    }

    public class RewardItemInfo
    {
        public int rewardItemId;
        public int rewardItemCount;
        public bool hasSpecialEffect;
    }
}
