/*
 * Turns an AllianceActivityRankRewardInfo record held in Data into the rank band and reward
 * collections that the rank-reward UI reads. The six fixed ID/value slots pass through the base
 * AddDict and AddList helpers. These helpers drop entries that are not positive and keep only the
 * first occurrence of a repeated item ID. Data must hold the record before any property is read,
 * or the null cast fails on the first member access.
 */
using System.Collections.Generic;

public class AllianceActivityRankRewardUIData : RoundActivityRankRewardUIBaseData
{
    private AllianceActivityRankRewardInfo _rewardInfo;
    public AllianceActivityRankRewardUIData()
    {
    }

    /// <summary>
    /// Caches the record after the first successful cast, so a later change to Data is not seen. A
    /// failed cast returns null and is tried again on the next read.
    /// </summary>
    private AllianceActivityRankRewardInfo RewardInfo
    {
        get
        {
            if (_rewardInfo == null)
            {
                _rewardInfo = Data as AllianceActivityRankRewardInfo;
            }
            return _rewardInfo;
        }
    }

    public override int MinRank
    {
        get
        {
            return RewardInfo.MinRank;
        }
    }
    public override int MaxRank
    {
        get
        {
            return RewardInfo.MaxRank;
        }
    }

    /// <summary>
    /// Builds a new dictionary on every read, in slot order. Example: slots (5,10), (0,3), (5,20)
    /// give {5:10}.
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
    /// Checks only the IDs, not the values. An ID whose value is 0 therefore appears here but is
    /// missing from CurrentRewardItems.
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
