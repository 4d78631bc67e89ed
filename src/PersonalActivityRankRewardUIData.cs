/*
 * Turns a PersonalActivityRankReward held in Data into the rank-reward row. The record has a
 * single Rank, so MinRank equals MaxRank and the base Title always uses the single-rank text. The
 * six fixed ID/value slots pass through AddDict and AddList. These drop entries that are not
 * positive and keep only the first occurrence of a repeated item ID.
 */
using System.Collections.Generic;

public class PersonalActivityRankRewardUIData : RoundActivityRankRewardUIBaseData
{
    private PersonalActivityRankReward _rewardInfo;
    public PersonalActivityRankRewardUIData()
    {
    }

    /// <summary>
    /// Caches the record after the first successful cast, so a later change to Data is not seen. A
    /// failed cast is retried on the next read.
    /// </summary>
    private PersonalActivityRankReward RewardInfo
    {
        get
        {
            if (_rewardInfo == null)
            {
                _rewardInfo = Data as PersonalActivityRankReward;
            }
            return _rewardInfo;
        }
    }

    public override int MinRank
    {
        get
        {
            return RewardInfo.Rank;
        }
    }
    public override int MaxRank
    {
        get
        {
            return RewardInfo.Rank;
        }
    }

    /// <summary>
    /// Builds a new dictionary on every read. Example: slots (7,2), (7,9), (3,0) give {7:2},
    /// because the second 7 is a duplicate and the value 0 is dropped.
    /// </summary>
    public override Dictionary<int, int> CurrentRewardItems
    {
        get
        {
            Dictionary<int, int> tmp = new Dictionary<int, int>();
            AddDict(tmp, RewardInfo.ItemRewardID_1, RewardInfo.ItemRewardValue_1);
            AddDict(tmp, RewardInfo.ItemRewardID_2, RewardInfo.ItemRewardValue_2);
            AddDict(tmp, RewardInfo.ItemRewardID_3, RewardInfo.ItemRewardValue_3);
            AddDict(tmp, RewardInfo.ItemRewardID_4, RewardInfo.ItemRewardValue_4);
            AddDict(tmp, RewardInfo.ItemRewardID_5, RewardInfo.ItemRewardValue_5);
            AddDict(tmp, RewardInfo.ItemRewardID_6, RewardInfo.ItemRewardValue_6);

            return tmp;
        }
    }

    /// <summary>
    /// Only the IDs are filtered, so ID 3 from that example would appear here even though its value
    /// is 0.
    /// </summary>
    public override List<int> CurrentItems
    {
        get
        {
            List<int> tmp = new List<int>();
            AddList(tmp, RewardInfo.ItemRewardID_1);
            AddList(tmp, RewardInfo.ItemRewardID_2);
            AddList(tmp, RewardInfo.ItemRewardID_3);
            AddList(tmp, RewardInfo.ItemRewardID_4);
            AddList(tmp, RewardInfo.ItemRewardID_5);
            AddList(tmp, RewardInfo.ItemRewardID_6);
            return tmp;
        }
    }
}
