/*
 * Renders one reward-tier row: its description, up to rewardsInfo.Length reward slots, and one of
 * three buttons (recharge, collect, collected) chosen from the tier's state and the payload's
 * total. Collect sends the tier's Step to the server, decodes the reply into the payload, tells
 * the dialog through OnCollectHandler, plays the collect animation and then rebinds to the tier's
 * new object. Item presses show a delayed or immediate tip anchored at the slot's border, and
 * special-effect particles are scaled for screens narrower than 16:9.
 */
using System.Collections;

using UnityEngine;

public class RebateRewardsSlotItemRenderer : MonoBehaviour
{
    /// <summary>
    /// Design aspect ratio, 16:9 ≈ 1.778, that AdjustResolution compares against.
    /// </summary>
    private const float DEFAULT_DESIGN_RATIO = 16.0f / 9.0f;
    public UILabel slotItemDesc;

    public UIButton rechargeBtn;
    public UIButton collectBtn;
    public UIButton collectedBtn;

    public UILabel tipName;
    public UILabel tipDetails;

    [System.Serializable]
    public class ItemInfo
    {
        public UITexture backgroud;
        public Transform border;
        public UITexture itemTexture;
        public UILabel itemCount;
        public GameObject itemEffect;
    }

    public ItemInfo[] rewardsInfo;

    /// <summary>
    /// Set by the dialog so that a successful collect refreshes its bar and chests.
    /// </summary>
    public System.Action OnCollectHandler;
    public System.Action OnItemClickHandler;

    private RebateByRechargeRewards rebateRewards;

    /// <summary>
    /// Horizontal distance of the tip panel from the pressed slot, used by ShowItemTips.
    /// </summary>
    private const float tipPositionOffset = 282.0f;

    public void SetData(RebateByRechargeRewards rebateRewards)
    {
        this.rebateRewards = rebateRewards;

        UpdateUI();
    }

    private void UpdateUI()
    {
        if (null == this.rebateRewards)
        {
            return;
        }

        // Claimed shows collected. A reached total shows collect. Anything else shows recharge.
        if (this.rebateRewards.Rebated)
        {
            NGUITools.SetActive(this.rechargeBtn.gameObject, false);
            NGUITools.SetActive(this.collectBtn.gameObject, false);
            NGUITools.SetActive(this.collectedBtn.gameObject, true);
        }
        else if (RebateByRechargePayload.Instance.RechargedAmount >= this.rebateRewards.TargetRechargeAmount)
        {
            NGUITools.SetActive(this.rechargeBtn.gameObject, false);
            NGUITools.SetActive(this.collectBtn.gameObject, true);
            NGUITools.SetActive(this.collectedBtn.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(this.rechargeBtn.gameObject, true);
            NGUITools.SetActive(this.collectBtn.gameObject, false);
            NGUITools.SetActive(this.collectedBtn.gameObject, false);
        }

        for (int i = 0; i < rewardsInfo.Length; i++)
        {
            // Every slot is hidden first. Only slots with a matching reward item are shown again,
            // so slots past the item count stay hidden.
            NGUITools.SetActive(rewardsInfo[i].itemTexture.transform.parent.gameObject, false);
            if (i < rebateRewards.rewardItemInfoList.Count)
            {
                RebateByRechargeRewards.RewardItemInfo itemInfo = this.rebateRewards.rewardItemInfoList[i];
                if (null != itemInfo)
                {
                    rewardsInfo[i].itemCount.text = itemInfo.rewardItemCount.ToString();
                    ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(itemInfo.rewardItemId);
                    if (staticInfo != null)
                    {
                        BuilderFactory.Instance.HandyBuild(rewardsInfo[i].itemTexture, staticInfo.ImagePath, null, true, false, string.Empty);
                        Utils.SetItemBackground(rewardsInfo[i].backgroud, staticInfo.internalId);
                    }
                    else
                    {
                        // An item id missing from the item table keeps its count but gets the
                        // plain background and no icon.
                        Utils.SetItemNormalBackground(rewardsInfo[i].backgroud, 0);
                    }

                    NGUITools.SetActive(rewardsInfo[i].itemTexture.transform.parent.gameObject, true);
                    if (itemInfo.hasSpecialEffect)
                    {
                        NGUITools.SetActive(rewardsInfo[i].itemEffect, true);
                        UpdateParticleScale(rewardsInfo[i].itemEffect, rewardsInfo[i].itemTexture);
                    }
                }
            }
        }
        // Argument 0 is the Step and argument 1 the target amount.
        this.slotItemDesc.text =string.Format(Utils.XLAT("event_topup_rewards_reward_description"),rebateRewards.Step, rebateRewards.TargetRechargeAmount);
    }

    public void OnCollectBtnPressed()
    {
        Hashtable paramData = new Hashtable();
        if (null != this.rebateRewards)
        {
            // With no tier bound, the request is sent without a step.
            paramData.Add("step", this.rebateRewards.Step);
        }

        MessageHub.inst.GetPortByAction("PaymentReturn:gainPaymentReturnRewards").SendRequest(paramData,
            (arg1, arg2) =>
            {
                if (arg1)
                {
                    // The reply is decoded as a full payload, which replaces the tier objects and
                    // reapplies claim flags.
                    RebateByRechargePayload.Instance.Decode(arg2 as Hashtable);

                     if (null != OnCollectHandler)
                     {
                         OnCollectHandler();
                     }

                     // Runs before the SetData below, while this.rebateRewards still holds the old
                     // tier's item list.
                     ShowCollectEffect();

                     // The decode made the tiers anew: the row shows its own tier's new state.
                     SetData(RebateByRechargePayload.Instance.RebateRewardsList.Find(x => x.Step == this.rebateRewards.Step));
                }
            }, true
            );
    }

    public void OnRechargeBtnPressed()
    {
        Utils.ShowIAPStore(null);
    }

    public void OnRewardItemPressDown(int clickedIndex)
    {
        if (null != this.rebateRewards && null != this.rebateRewards.rewardItemInfoList)
        {
            // clickedIndex selects both the reward item and the slot whose border anchors the tip.
            RebateByRechargeRewards.RewardItemInfo itemInfo = this.rebateRewards.rewardItemInfoList[clickedIndex];
            if (null != itemInfo)
            {
                ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemInfo.rewardItemId);
                if (null != info)
                {
                    Utils.DelayShowTip(info.internalId, rewardsInfo[clickedIndex].border, 0, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Stops the delayed tip started on press-down.
    /// </summary>
    public void OnRewardItemRelese()
    {
        Utils.StopShowItemTip();
    }

    public void OnRewardItemPressed(int clickedIndex)
    {
        // The dialog first closes every row's tip panel, then this row shows the item tip at once.
        if (null != OnItemClickHandler)
        {
            OnItemClickHandler();
        }

        if (null != this.rebateRewards && null != this.rebateRewards.rewardItemInfoList)
        {
            RebateByRechargeRewards.RewardItemInfo itemInfo = this.rebateRewards.rewardItemInfoList[clickedIndex];
            if (null != itemInfo)
            {
                ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemInfo.rewardItemId);
                if (null != info)
                {
                    Utils.ShowItemTip(info.internalId, rewardsInfo[clickedIndex].border, 0, 0, 0);
                }
            }
        }
    }

    private void ShowItemTips(int index)
    {
        Vector3 loc = rewardsInfo[index].itemTexture.transform.parent.localPosition;
        this.tipName.transform.parent.localPosition = new Vector3(loc.x + tipPositionOffset, loc.y, loc.z);
        NGUITools.SetActive(this.tipName.transform.parent.gameObject, true);

        // StopCoroutine by name stops the earlier hide started by name, so the 3-second timer
        // restarts on each call.
        StopCoroutine("HideItemTips");
        StartCoroutine("HideItemTips");
    }

    private IEnumerator HideItemTips()
    {
        yield return new WaitForSeconds(3.0f);

        NGUITools.SetActive(this.tipName.transform.parent.gameObject, false);
    }

    private float AdjustResolution()
    {
        // Example: on 4:3, 1.333 / 1.778 = 0.75. At 16:9 or wider the result is capped at 1.
        float deviceRatio = Screen.width * 1.0f / Screen.height;
        float scaleRatio = deviceRatio / DEFAULT_DESIGN_RATIO;
        if (deviceRatio >= DEFAULT_DESIGN_RATIO)
        {
            scaleRatio = 1;
        }

        return scaleRatio;
    }

    private void UpdateParticleScale(GameObject obj, UIWidget refer)
    {  
        float accommodationRatio = AdjustResolution();
        // Shifts the effect left on narrow screens. With a width of 100 and a ratio of 0.75: 100 ×
        // -0.25 / 1.778 ≈ -14.1. At a ratio of 1 the shift is 0.
        obj.transform.localPosition = new Vector3((refer.width * (accommodationRatio - 1.0f)) / DEFAULT_DESIGN_RATIO, obj.transform.localPosition.y, obj.transform.localPosition.z);
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = new Vector3(accommodationRatio, accommodationRatio, accommodationRatio);
        var scaler = obj.GetComponent<ParticleScaler>();
        if (scaler != null)
        {
            // The scaler, when there is one, gets the same ratio and also scales the object.
            scaler.particleScale = accommodationRatio;
            scaler.alsoScaleGameobject = true;
        }
    }

    private void ShowCollectEffect()
    {
        if (null == this.rebateRewards)
        {
            return;
        }

        // Clears the shared animator's earlier items before queueing this tier's rewards.
        RewardsCollectionAnimator.Instance.Clear();
        for (int i = 0; i < rebateRewards.rewardItemInfoList.Count; i++)
        {
            RebateByRechargeRewards.RewardItemInfo itemInfo = this.rebateRewards.rewardItemInfoList[i];
            if (null != itemInfo)
            {
                ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(itemInfo.rewardItemId);
                ItemRewardInfo.Data data = new ItemRewardInfo.Data();
                data.count = itemInfo.rewardItemCount;
                data.icon = staticInfo.ImagePath;

                RewardsCollectionAnimator.Instance.items.Add(data);
            }
        }
        RewardsCollectionAnimator.Instance.CollectItems(true);
    }
}
