/*
 * Popup for two free lottery rewards: one earned by topping up gold and one earned by reaching a
 * daily score. UpdateUI reads the shared LotteryDiyPayload data to fill the labels, pick the
 * visible buttons and work out how many top-up draws are unclaimed. Claim buttons send
 * casino:claim with a type, decode the reply into the shared data, redraw, animate and then call
 * the handler from the show parameter. The goto and top-up buttons close the popup and lead to the
 * daily activities popup or the store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

public class LotteryDiyFreeRewardPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public Action freeClaimedHandler;
    }

    public UILabel freeRewardHint;
    public UILabel totalTopupGoldAmount;
    public UILabel collectedItemCount;
    public UILabel remainedItemCount;
    public UILabel dailyRequiredHint;
    public UILabel dailyRewardItemCount;
    public UIButton topupButton;
    public UIButton topupClaimButton;
    public UIButton dailyRewardClaimButton;
    public UIButton dailyRewardGotoButton;
    public UITexture topupRewardItemTexture;
    public UITexture dailyRewardItemTexture;

    /// <summary>
    /// Unclaimed top-up draws as last computed by UpdateUI; also used as the animated count for a
    /// top-up claim.
    /// </summary>
    private long _remainedClaim = 0;
    private System.Action _freeClaimedHandler;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter param = orgParam as Parameter;
        // Without a Parameter, the handler from an earlier show stays in place.
        if (param != null)
        {
            _freeClaimedHandler = param.freeClaimedHandler;
        }

        UpdateUI();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnTopupBtnPressed()
    {
        OnCloseBtnPressed();
        Utils.ShowIAPStore();
    }

    public void OnTopupClaimBtnPressed()
    {
        CollectReward(0);
    }

    public void OnDailyGotoBtnPressed()
    {
        // The popup closes and the daily activities popup opens only after the refresh request
        // succeeds; on failure nothing changes.
        RequestManager.inst.SendRequest("Quest:refreshDailyQuest", null, (bool ret, object data) =>
        {
            if (ret)
            {
                OnCloseBtnPressed();
                UIManager.inst.OpenPopup("DailyActivy/DailyActiviesPopup", null);
            }
        }, true);
    }

    public void OnDailyClaimBtnPressed()
    {
        CollectReward(1);
    }

    /// <summary>
    /// type 0 is the top-up claim and type 1 the daily claim, matching the two claim buttons.
    /// </summary>
    private void CollectReward(int type)
    {
        Hashtable _params = new Hashtable();
        _params.Add("uid", PlayerData.inst.uid);
        _params.Add("type", type);

        RequestManager.inst.SendRequest("casino:claim", _params, (bool result, object orgData) =>
        {
            if (result)
            {
                // The reply replaces the shared lottery data before the redraw and the animation,
                // so both read the post-claim values.
                LotteryDiyPayload.Instance.LotteryData.Decode(orgData as Hashtable);
                UpdateUI();
                ShowCollectedEffect(type);

                if (_freeClaimedHandler != null)
                {
                    _freeClaimedHandler();
                }
            }
        }, true);
    }

    private void ShowCollectedEffect(int type)
    {
        // Clears earlier entries so only this claim's item is animated; if the spend item is not
        // in the item config, the list stays empty.
        RewardsCollectionAnimator.Instance.Clear();

        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(LotteryDiyPayload.Instance.LotteryData.SpendItem);
        if (itemInfo != null)
        {
            ItemRewardInfo.Data data = new ItemRewardInfo.Data();
            data.icon = itemInfo.ImagePath;
            
            if (type == 0)
            {
                data.count = _remainedClaim;
            }
            else
            {
                data.count = LotteryDiyPayload.Instance.LotteryData.GetItemDailyNumber;
            }

            RewardsCollectionAnimator.Instance.items.Add(data);
        }

        RewardsCollectionAnimator.Instance.CollectItems(false);
    }

    private void UpdateUI()
    {
        // Nothing is drawn until lottery data exists.
        if (LotteryDiyPayload.Instance.LotteryData == null)
        {
            return;
        }

        Dictionary<string, string> tempDict = new Dictionary<string, string>();
        
        long getItemGold = LotteryDiyPayload.Instance.LotteryData.GetItemGold;
        long getItemGoldNumber = LotteryDiyPayload.Instance.LotteryData.GetItemGoldNumber;
        // Localized texts take their parameters by the keys "0" and "1"; the dictionary is cleared
        // between texts so the keys can be reused.
        tempDict.Add("0", getItemGold.ToString());
        tempDict.Add("1", getItemGoldNumber.ToString());
        freeRewardHint.text = ScriptLocalization.GetWithPara("event_lucky_draw_gold_topup_subtitle", tempDict);
        tempDict.Clear();

        tempDict.Add("0", Utils.FormatThousands(LotteryDiyPayload.Instance.LotteryData.CurrentGold.ToString()));
        totalTopupGoldAmount.text = ScriptLocalization.GetWithPara("event_lucky_draw_gold_topup_num", tempDict);
        tempDict.Clear();

        tempDict.Add("0", LotteryDiyPayload.Instance.LotteryData.GoldClaimNumber.ToString());
        collectedItemCount.text = ScriptLocalization.GetWithPara("event_lucky_draw_draws_taken", tempDict);

        if (getItemGold > 0)
        {
            // Long integer division counts only full gold steps. With CurrentGold 2500,
            // GetItemGold 1000, GetItemGoldNumber 2 and GoldClaimNumber 3: 2500/1000 = 2, times 2
            // is 4, minus 3 leaves 1 draw. When GetItemGold is zero or less, the previous value is
            // kept.
            _remainedClaim = LotteryDiyPayload.Instance.LotteryData.CurrentGold / getItemGold * getItemGoldNumber - LotteryDiyPayload.Instance.LotteryData.GoldClaimNumber;
        }
        tempDict.Clear();
        // A negative result is shown as 0.
        tempDict.Add("0", (_remainedClaim > 0 ? _remainedClaim : 0).ToString());
        remainedItemCount.text = ScriptLocalization.GetWithPara("event_lucky_draw_draws_remaining", tempDict);

        string daliyScore = LotteryDiyPayload.Instance.LotteryData.CurrentDailyScore.ToString() + "/" + LotteryDiyPayload.Instance.LotteryData.GetItemDailyScore.ToString();
        tempDict.Clear();
        tempDict.Add("0", daliyScore);
        dailyRequiredHint.text = ScriptLocalization.GetWithPara("event_lucky_draw_daily_reward_tip", tempDict);
        dailyRewardItemCount.text = LotteryDiyPayload.Instance.LotteryData.GetItemDailyNumber.ToString();

        // Below the required daily score, the goto button replaces the claim button.
        if (LotteryDiyPayload.Instance.LotteryData.CurrentDailyScore < LotteryDiyPayload.Instance.LotteryData.GetItemDailyScore)
        {
            NGUITools.SetActive(dailyRewardClaimButton.gameObject, false);
            NGUITools.SetActive(dailyRewardGotoButton.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(dailyRewardClaimButton.gameObject, true);
            NGUITools.SetActive(dailyRewardGotoButton.gameObject, false);

            // The claim button is enabled again when the daily reward is unclaimed, so a reused
            // popup follows the current state.
            dailyRewardClaimButton.isEnabled = !LotteryDiyPayload.Instance.LotteryData.DailyIsClaim;
        }

        // With draws left, the claim button replaces the top-up store button.
        if (_remainedClaim > 0)
        {
            NGUITools.SetActive(topupButton.gameObject, false);
            NGUITools.SetActive(topupClaimButton.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(topupButton.gameObject, true);
            NGUITools.SetActive(topupClaimButton.gameObject, false);
        }

        // Both reward icons show the lottery's spend item.
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(LotteryDiyPayload.Instance.LotteryData.SpendItem);
        if (itemInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(topupRewardItemTexture, itemInfo.ImagePath, null);
            BuilderFactory.Instance.HandyBuild(dailyRewardItemTexture, itemInfo.ImagePath, null);
        }
    }
}
