/*
 * Draws one score-requirement reward tier of the fallen knight event. It compares the player's and
 * the alliance's scores with the tier's required points and lists the tier's rewards. SetData
 * stores the tier and both scores, and UpdateUI does all the drawing. Each requirement gets a
 * green tick or a red cross, and the overall result is achieved only when both are met. Rewards
 * come from a FallenKnightScoreReqInfo whose item counts are strings, and they are packed into the
 * icon slots in the order fund, honor, then six items.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallenKnightScoreReqItemRenderer : MonoBehaviour {
    
    public UILabel rankRewardNum;
    public UILabel individualPointsReq;
    public UILabel alliancePointsReq;
    public UILabel resultAchieved;
    public UILabel resultUnachieved;
    public GameObject tickIcon1;
    public GameObject tickIcon2;
    public GameObject crossIcon1;
    public GameObject crossIcon2;
    
    public IconInfo[] itemIconInfos;

    /// <summary>
    /// Candidate rewards keyed 0 to 7; counts are kept as text because the item reward values
    /// arrive as strings.
    /// </summary>
    private Dictionary<int, RankRewardPair> dicScoreReqInfo = new Dictionary<int, RankRewardPair>();
    private FallenKnightScoreReqInfo scoreReqInfo;
    private long individualScore;
    private long allianceScore;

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
        public string rankRewardCount;
    }

    /// <summary>
    /// Stores the tier and both scores, then redraws right away.
    /// </summary>
    public void SetData(FallenKnightScoreReqInfo info , long selfScore , long allianceScore) {
        scoreReqInfo = info;
        individualScore = selfScore;
        this.allianceScore = allianceScore;
        UpdateUI();   
    }

    public void UpdateUI() {
        // The tier number shown is the id that the score-requirement config gives for this info.
        rankRewardNum.text = string.Format(Utils.XLAT("event_fallen_knight_points_reward"), ConfigManager.inst._DB_FallenKnightScoreReq.GetScoreInfoId(scoreReqInfo));
        individualPointsReq.text = string.Format(Utils.XLAT("event_fallen_knight_required_player_points"), scoreReqInfo.IndividualReqScore);
        alliancePointsReq.text = string.Format(Utils.XLAT("event_fallen_knight_required_alliance_points"), scoreReqInfo.AllianceReqScore);
        
        // A score equal to the requirement counts as met. For example, 400 against 400 turns the
        // label green and shows the tick.
        if (individualScore >= scoreReqInfo.IndividualReqScore)
        {
            individualPointsReq.color = Color.green;
            tickIcon1.gameObject.SetActive(true);
        }
        else
        {
            individualPointsReq.color = Color.red;
            crossIcon1.SetActive(true);
        }
        if (allianceScore >= scoreReqInfo.AllianceReqScore)
        {
            alliancePointsReq.color = Color.green;
            tickIcon2.SetActive(true);
        }
        else
        {
            alliancePointsReq.color = Color.red;
            crossIcon2.SetActive(true);
        }
        // Either shortfall shows the unachieved result. For example, individual 500 against 400
        // passes, but alliance 900 against 1000 fails, so unachieved is shown.
        if (individualScore < scoreReqInfo.IndividualReqScore || allianceScore < scoreReqInfo.AllianceReqScore)
        {
            resultUnachieved.gameObject.SetActive(true);
        }
        else {
            resultAchieved.gameObject.SetActive(true);
        }

        // Cleared before refilling, so a second UpdateUI does not throw on duplicate keys.
        dicScoreReqInfo.Clear();
        // Fund and honor are numbers in the info and are turned into text to match the item reward
        // counts.
        dicScoreReqInfo.Add(0, new RankRewardPair() { rankRewardName = "alliance_fund", rankRewardCount = scoreReqInfo.RewardFund.ToString() });
        dicScoreReqInfo.Add(1, new RankRewardPair() { rankRewardName = "alliance_honor", rankRewardCount = scoreReqInfo.RewardHonor.ToString() });
        dicScoreReqInfo.Add(2, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_1, rankRewardCount = scoreReqInfo.RankRewardValue_1 });
        dicScoreReqInfo.Add(3, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_2, rankRewardCount = scoreReqInfo.RankRewardValue_2 });
        dicScoreReqInfo.Add(4, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_3, rankRewardCount = scoreReqInfo.RankRewardValue_3 });
        dicScoreReqInfo.Add(5, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_4, rankRewardCount = scoreReqInfo.RankRewardValue_4 });
        dicScoreReqInfo.Add(6, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_5, rankRewardCount = scoreReqInfo.RankRewardValue_5 });
        dicScoreReqInfo.Add(7, new RankRewardPair() { rankRewardName = scoreReqInfo.RankReward_6, rankRewardCount = scoreReqInfo.RankRewardValue_6 });

        int item = 0;
        for (int i = 0; i < dicScoreReqInfo.Count; i++)
        {
            // The || stops before long.Parse when the name is empty. A named reward therefore
            // needs a count that parses as a long, and one of 0 or less is skipped.
            if (string.IsNullOrEmpty(dicScoreReqInfo[i].rankRewardName) || long.Parse(dicScoreReqInfo[i].rankRewardCount) <= 0)
            {
                continue;
            }
            
            IconData itemData = GetIconData(dicScoreReqInfo[i].rankRewardName, dicScoreReqInfo[i].rankRewardCount);
            // Handlers are attached before FeedData, so they are set when the slot's data is set.
            itemIconInfos[item].itemIcon.OnIconClickDelegate = OnIconClick;
            itemIconInfos[item].itemIcon.OnIconPressDelegate = OnIconPress;
            itemIconInfos[item].itemIcon.OnIconRelaseDelegate = OnIconRelease;
            
            itemIconInfos[item].itemIcon.FeedData(itemData);
            itemIconInfos[item].itemName.text = itemData.contents[0];
            // Shows the count with thousands separators.
            itemIconInfos[item].itemNumber.text = Utils.FormatThousands(dicScoreReqInfo[i].rankRewardCount.ToString());
            itemIconInfos[item].itemName.transform.parent.gameObject.SetActive(true);

            // Fund and honor have no item id, so they use the default icon background.
            if (itemData.Data == null)
            {
                itemIconInfos[item].itemIcon.LoadDefaultBackgroud();
            }
            
            item++;
        }
    }

    /// <summary>
    /// Opens the tip for the clicked item id at once; icons with no id are ignored.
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
    /// Pressing schedules a delayed tip, which release cancels.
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
    /// Same lookup as the rank reward renderer, except that the count is already text and is copied
    /// straight into contents[1]. Non-fund, non-honor names must parse as int item ids.
    /// </summary>
    private IconData GetIconData(string item_id, string count)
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
        data.contents[1] = count;
        return data;
    }
    



}
