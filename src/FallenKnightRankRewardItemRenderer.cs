/*
 * Draws one reward tier of the fallen knight ranking from a FallenKnightRankRewardInfo. SetData
 * stores the info and UpdateUI redraws. It sets a title for alliance or individual ranking and a
 * subtitle for a single rank or a range. It then packs each reward that exists into the icon slots
 * in a fixed order: fund, honor, then six item rewards. Icon click, press and release handlers
 * show, delay or hide an item tip for item rewards; the fund and honor rewards have no item id, so
 * they show no tip.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallenKnightRankRewardItemRenderer : MonoBehaviour {

    public UILabel title;
    public UILabel subtitle;
    public IconInfo[] itemIconInfos;

    /// <summary>
    /// Candidate rewards keyed 0 to 7, rebuilt on every UpdateUI; the keys give the order in which
    /// slots are filled.
    /// </summary>
    private Dictionary<int, RankRewardPair> dicRankReward = new Dictionary<int, RankRewardPair>();
    private FallenKnightRankRewardInfo rankRewardInfo;

    [System.Serializable]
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



    public void SetData(FallenKnightRankRewardInfo info)
    {
        rankRewardInfo = info;
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Type 0 picks the alliance ranking title; any other value picks the individual one.
        if (rankRewardInfo.Type == 0)
        {
            title.text = Utils.XLAT("event_fallen_knight_alliance_points_ranking_subtitle");
        }
        else
        {
            title.text = Utils.XLAT("event_fallen_knight_individual_ranking_subtitle");
        }

        if (rankRewardInfo.RankMin == rankRewardInfo.RankMax)
        {
            subtitle.text = string.Format(Utils.XLAT("event_rank_num"), rankRewardInfo.RankMin);
        }
        else
        {
            // The empty first argument fills the prepended {0}, so the placeholders of the
            // localized text from {1} on receive RankMin and RankMax.
            subtitle.text = string.Format("{0}" + Utils.XLAT("event_ranks_between_num"), string.Empty, rankRewardInfo.RankMin, rankRewardInfo.RankMax);
        }

        // Clearing first keeps the Add calls below from throwing on keys already present when
        // UpdateUI runs again.
        dicRankReward.Clear();
        dicRankReward.Add(0, new RankRewardPair() { rankRewardName = "alliance_fund", rankRewardCount = rankRewardInfo.Fund });
        dicRankReward.Add(1, new RankRewardPair() { rankRewardName = "alliance_honor", rankRewardCount = rankRewardInfo.Honor });
        dicRankReward.Add(2, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_1, rankRewardCount = rankRewardInfo.RankRewardValue_1 });
        dicRankReward.Add(3, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_2, rankRewardCount = rankRewardInfo.RankRewardValue_2 });
        dicRankReward.Add(4, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_3, rankRewardCount = rankRewardInfo.RankRewardValue_3 });
        dicRankReward.Add(5, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_4, rankRewardCount = rankRewardInfo.RankRewardValue_4 });
        dicRankReward.Add(6, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_5, rankRewardCount = rankRewardInfo.RankRewardValue_5 });
        dicRankReward.Add(7, new RankRewardPair() { rankRewardName = rankRewardInfo.RankReward_6, rankRewardCount = rankRewardInfo.RankRewardValue_6 });
        
        int item = 0;
        // Rewards with no name or a count of 0 or less are skipped, and the rest fill slots from
        // index 0. For example, if only honor and RankReward_2 are valid, they take slots 0 and 1.
        // itemIconInfos needs at least as many entries as there are valid rewards, and slots after
        // the last filled one are left as they were.
        for (int i = 0; i < dicRankReward.Count; i++)
        {
            if (string.IsNullOrEmpty(dicRankReward[i].rankRewardName) || dicRankReward[i].rankRewardCount <= 0)
            {
                continue;
            }
            
            IconData itemData = GetIconData(dicRankReward[i].rankRewardName, dicRankReward[i].rankRewardCount);
            itemIconInfos[item].itemIcon.FeedData(itemData);
            itemIconInfos[item].itemIcon.OnIconClickDelegate = OnIconClick;
            itemIconInfos[item].itemIcon.OnIconPressDelegate = OnIconPress;
            itemIconInfos[item].itemIcon.OnIconRelaseDelegate = OnIconRelease;

            itemIconInfos[item].itemName.text = itemData.contents[0];
            itemIconInfos[item].itemNumber.text = Utils.FormatThousands(dicRankReward[i].rankRewardCount.ToString());
            itemIconInfos[item].itemName.transform.parent.gameObject.SetActive(true);

            // Fund and honor icons carry no item id in Data, so they get the default background
            // instead.
            if (itemData.Data == null)
            {
                itemIconInfos[item].itemIcon.LoadDefaultBackgroud();
            }

            item++;
        }
    }

    /// <summary>
    /// Shows the item tip right away for the clicked icon's item id; icons with no id do nothing.
    /// </summary>
    private void OnIconClick(Icon icon)
    {
        IconData data = icon.data as IconData;
        if (data != null && data.Data != null)
        {
            int internalID = (int)data.Data;
            Utils.ShowItemTip(internalID, icon.mBorder, 0, 0, 0);
        }
    }

    /// <summary>
    /// Pressing starts a delayed item tip, which OnIconRelease stops.
    /// </summary>
    private void OnIconPress(Icon icon)
    {
        IconData data = icon.data as IconData;
        if (data != null && data.Data != null)
        {
            int internalID = (int)data.Data;
            Utils.DelayShowTip(internalID, icon.mBorder, 0, 0, 0);
        }
    }
    private void OnIconRelease(Icon icon)
    {
        Utils.StopShowItemTip();
    }

    /// <summary>
    /// Names that contain "alliance_fund" or "alliance_honor" get an alliance texture and a
    /// localized label. Any other name must parse as an int item id, which is looked up in the item
    /// table for its image, name and internal id. contents[1] holds the count.
    /// </summary>
    private IconData GetIconData(string item_id, long count)
    {
        IconData data = new IconData();
        data.contents = new string[2];
        if (item_id.Contains("alliance_fund") || item_id.Contains("alliance_honor"))
        {
            data.image = "Texture/Alliance/" + item_id;
            data.contents[0] = Utils.XLAT(item_id.Contains("alliance_fund") ? "id_fund" : "id_honor");
        }
        else
        {
            ItemStaticInfo iteminfo = ConfigManager.inst.DB_Items.GetItem(int.Parse(item_id));
            data.image = iteminfo.ImagePath;
            data.contents[0] = iteminfo.LocName;
            data.Data = iteminfo.internalId;
        }
        data.contents[1] = count.ToString();
        return data;
    }

}
