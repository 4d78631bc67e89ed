/*
 * Shows one score-title reward tier: the reward item icons, the minimum score for the tier, and a
 * claim button or a status text. SetData builds the icons once from the tier's configured rewards,
 * then picks the state from the player's score and claimed flag. Claiming sends the tier id to the
 * server; on success the row switches to "collected", tells its owner through OnRefreshDelegate
 * and animates the reward items. Icon click, press and release show or hide the item tip using the
 * item id stored in each icon's data.
 */
using System;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class DKArenaScoreRewardItem : MonoBehaviour
{
    private int _rewardId;
    public Icon icon;
    public UIGrid grid;
    public UIButton claim;
    public GameObject claimState;
    public UILabel stateLabel;
    public UILabel targetScore;
    public UISprite normalBg;
    public UISprite claimBg;
    /// <summary>
    /// Set by the owning list so it can refresh after a successful claim.
    /// </summary>
    public Action OnRefreshDelegate;

    /// <summary>
    /// Icons spawned by GetIcon; Dispose releases them, and SetData builds icons only while this
    /// list is empty.
    /// </summary>
    private List<Icon> totals = new List<Icon>();

    public void Dispose()
    {
        for (int i = 0; i < totals.Count; i++)
        {
            totals[i].Dispose();
        }
        totals.Clear();
    }

    private void OnClaimHandler(bool success, object result)
    {
        if (success)
        {
            stateLabel.text = Utils.XLAT("id_uppercase_collected");
            // Every toggle uses success, which is true here, so the row shows the collected state
            // and the claimed background.
            NGUITools.SetActive(claimState, success);
            NGUITools.SetActive(claim.gameObject, !success);
            NGUITools.SetActive(normalBg.gameObject, !success);
            NGUITools.SetActive(claimBg.gameObject, success);
            if(OnRefreshDelegate != null)
            {
                OnRefreshDelegate();
            }
            RewardsCollectionAnimator.Instance.Clear();
            // The animation replays the tier's configured rewards, not items read from the reply.
            var config = ConfigManager.inst.DB_DKArenaTitleReward.GetItem(_rewardId);
            var rewards = config.Rewards.GetRewards();
            for (int i = 0; i < rewards.Count; i++)
            {
                var data = rewards[i];
                var item = ConfigManager.inst.DB_Items.GetItem(data.internalID);
                ItemRewardInfo.Data d = new ItemRewardInfo.Data();
                d.icon = item.ImagePath;
                d.count = data.value;
                RewardsCollectionAnimator.Instance.items.Add(d);
            }
            RewardsCollectionAnimator.Instance.CollectItems(false);
        }
    }

    private void OnIconClick(Icon icon)
    {
        var data = icon.data as IconData;
        if (data != null && data.Data != null)
        {
            // The item id was stored in IconData.Data by SetData, so it is unboxed here for the
            // tip.
            int itemID = (int)data.Data;
            Utils.ShowItemTip(itemID, icon.mBorder, 0, 0, 0);
        }
    }

    private void OnIconPress(Icon icon)
    {
        var data = icon.data as IconData;
        if (data != null && data.Data != null)
        {
            int itemID = (int)data.Data;
            // Pressing starts a delayed tip, and release stops it through OnIconRelease.
            Utils.DelayShowTip(itemID, icon.mBorder, 0, 0, 0);
        }
    }

    private void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }

    public void ClaimHandler()
    {
        var config = ConfigManager.inst.DB_DKArenaTitleReward.GetItem(_rewardId);
        // The tier's config ID is sent as "step_id" along with the player's uid.
        RequestManager.inst.SendRequest("dragonKnight:receiveTitleRewards", Utils.Hash(
            "uid", PlayerData.inst.uid,
            "step_id", config.ID), OnClaimHandler, true);
    }

    public void SetData(int rewardId, long score)
    {
        _rewardId = rewardId;
        var config = ConfigManager.inst.DB_DKArenaTitleReward.GetItem(_rewardId);
        // The icons are built only the first time, so calling SetData again on the same row
        // updates the state without adding icons again.
        if (totals.Count == 0 && config.Rewards != null)
        {
            var rewards = config.Rewards.GetRewards();
            for (int i = 0; i < rewards.Count; i++)
            {
                var data = rewards[i];
                var item = ConfigManager.inst.DB_Items.GetItem(data.internalID);
                IconData d = new IconData(item.ImagePath, new string[] { data.value.ToString() });
                d.Data = data.internalID;
                var icon = GetIcon();
                icon.OnIconClickDelegate = OnIconClick;
                icon.OnIconPressDelegate = OnIconPress;
                icon.OnIconRelaseDelegate = OnIconRelease;
                icon.StopAutoFillName();
                icon.FeedData(d);
            }
        }
        this.targetScore.text = config.ScoreMin.ToString();
        stateLabel.text = Utils.XLAT("id_uppercase_collected");
        // Both the status and the claim button start hidden; the branch below turns on the one
        // that fits.
        NGUITools.SetActive(claimState, false);
        NGUITools.SetActive(claim.gameObject, false);
        var state = DBManager.inst.DB_DKArenaDB.GetCurrentData().IsClaim(config.ID);
        NGUITools.SetActive(normalBg.gameObject, !state);
        NGUITools.SetActive(claimBg.gameObject, state);
        // This holds whenever the score is at least ScoreMin (given ScoreMin ≤ ScoreMax). Example:
        // ScoreMin 1200 and score 1500 allow a claim, while score 1000 shows "target not reached".
        if ((score >= config.ScoreMin && score <= config.ScoreMax) || score > config.ScoreMax)
        {
            // Once the tier is reachable, a claimed tier shows "collected" and an unclaimed one
            // shows the claim button.
            NGUITools.SetActive(claimState, state);
            NGUITools.SetActive(claim.gameObject, !state);
        }
        else
        {
            stateLabel.text = Utils.XLAT("id_target_not_reached");
            NGUITools.SetActive(claimState, true);
        }
    }

    private Icon GetIcon()
    {
        // The serialized icon is the template; each clone is activated and tracked for Dispose.
        var go = NGUITools.AddChild(grid.gameObject, icon.gameObject);
        var item = go.GetComponent<Icon>();
        NGUITools.SetActive(go, true);
        this.totals.Add(item);
        return item;
    }
}
