/*
 * Fills one reward-tier row for the alliance boss. SetData stores the boss config and the tier's
 * ratios, then UpdateUI builds an index-ordered list of rewards. Fund sits at 0, honor at 1, and
 * each item reward follows from index 2, with count = base value × tier ratio, truncated to long.
 * Entries with an empty name or a count of 0 or less are skipped, so the visible icon slots stay
 * contiguous. The icon handlers show or hide item tips using the item id stored in IconData.Data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllianceBossRewardItemRenderer : MonoBehaviour
{
    [Serializable]
    public class IconInfo
    {
        public Icon itemIcon;
        public UILabel itemName;
        public UILabel itemNumber;
    }
    public class RankRewardPair
    {
        public string rankRewardName;
        public long rankRewardCount;
    }
    public UILabel title;
    public UILabel subtitle;
    public IconInfo[] itemIconInfos;

    AllianceBossInfo rankRewardInfo;
    AllianceBossRankRewardInfo rankRewardRatioInfo;

    /// <summary>
    /// Keys run from 0 to Count−1 with no gaps, which lets the display loop read them by index.
    /// </summary>
    Dictionary<int, RankRewardPair> dicRankReward = new Dictionary<int, RankRewardPair>();

    public void SetData(AllianceBossInfo info, AllianceBossRankRewardInfo rankRewardRatioInfo)
    {
        // If either argument is null, the earlier display is left unchanged.
        if (info == null || rankRewardRatioInfo == null)
        {
            return;
        }
        rankRewardInfo = info;
        this.rankRewardRatioInfo = rankRewardRatioInfo;
        UpdateUI();
    }

    public void UpdateUI()
    {
        title.text = Utils.XLAT("event_ranking_rewards_name");
        // Casting to long truncates; e.g. fund 1000 × fundRatio 0.25 gives 250, while a product of
        // 0.6 becomes 0 and is skipped later.
        subtitle.text = string.Format(Utils.XLAT("event_rank_num"), rankRewardRatioInfo.rank);

        dicRankReward.Clear();
        dicRankReward.Add(0, new RankRewardPair
        {
            rankRewardName = "alliance_fund",
            rankRewardCount = (long)(rankRewardInfo.fund * rankRewardRatioInfo.fundRatio)
        });
        dicRankReward.Add(1, new RankRewardPair
        {
            rankRewardName = "alliance_honor",
            rankRewardCount = (long)(rankRewardInfo.honor * rankRewardRatioInfo.honorRatio)
        });

        var rewardList = rankRewardInfo.AllRewards;
        var rewardRatioDic = rankRewardRatioInfo.GetRewardRatioDic();
        // index starts at 2 so items follow fund and honor, while the ratio for each item is
        // looked up by its own list position i.
        for (int i = 0, index = 2; i < rewardList.Count; i++, index++)
        {
            Reward.RewardsValuePair reward = rewardList[i];
            dicRankReward.Add(index, new RankRewardPair
            {
                rankRewardName = reward.internalID.ToString(),
                rankRewardCount = (long)(reward.value * rewardRatioDic[i])
            });
        }

        // Every slot is hidden through its label's parent first; only filled slots are shown
        // again, so surplus slots stay hidden.
        foreach (var slot in itemIconInfos)
        {
            slot.itemName.transform.parent.gameObject.SetActive(false);
        }

        // cnt moves on only for shown rewards; e.g. with an honor count of 0, fund takes slot 0
        // and the first item takes slot 1.
        for (int i = 0, cnt = 0; i < dicRankReward.Count; i++)
        {
            if (string.IsNullOrEmpty(dicRankReward[i].rankRewardName) || dicRankReward[i].rankRewardCount <= 0)
            {
                continue;
            }

            IconData data = GetIconData(dicRankReward[i].rankRewardName, dicRankReward[i].rankRewardCount);
            itemIconInfos[cnt].itemIcon.OnIconClickDelegate = OnIconClick;
            itemIconInfos[cnt].itemIcon.OnIconPressDelegate = OnIconPress;
            itemIconInfos[cnt].itemIcon.OnIconRelaseDelegate = OnIconRelease;
            itemIconInfos[cnt].itemIcon.FeedData(data);
            itemIconInfos[cnt].itemName.text = data.contents[0];
            itemIconInfos[cnt].itemNumber.text = Utils.FormatThousands(dicRankReward[i].rankRewardCount.ToString());
            itemIconInfos[cnt].itemName.transform.parent.gameObject.SetActive(true);

            cnt++;
        }
    }

    /// <summary>
    /// When the icon is clicked, a tip window will appear
    /// </summary>
    void OnIconClick(Icon icon)
    {
        var data = icon.data as IconData;
        if (data != null && data.Data != null)
        {
            // Data is set only for item rewards, so fund and honor icons never open a tip.
            var internalId = (int)data.Data;
            Utils.ShowItemTip(internalId, icon.mBorder.transform);
        }
    }

    void OnIconPress(Icon icon)
    {
        var data = icon.data as IconData;
        if (data != null && data.Data != null)
        {
            var internalId = (int)data.Data;
            // A press schedules a delayed tip, and the release handler stops it.
            Utils.DelayShowTip(internalId, icon.mBorder.transform);
        }
    }

    void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }

    IconData GetIconData(string item_id, long count)
    {
        IconData iconData = new IconData();
        iconData.contents = new string[2];

        // Fund and honor use textures under Texture/Alliance and the localized id_fund / id_honor
        // names; any other name is parsed as an int item id and looked up in the item config.
        if (item_id.Contains("alliance_fund") || item_id.Contains("alliance_honor"))
        {
            iconData.image = "Texture/Alliance/" + item_id;
            iconData.contents[0] = Utils.XLAT(item_id.Contains("alliance_fund") ? "id_fund" : "id_honor");
        }
        else
        {
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(int.Parse(item_id));
            iconData.Data = itemInfo.internalId;
            iconData.image = itemInfo.ImagePath;
            iconData.contents[0] = itemInfo.LocName;
        }
        // contents[1] holds the raw count, while the row label shows it with thousands separators.
        iconData.contents[1] = count.ToString();
        return iconData;
    }
}
