/*
 * Holds the client's state for a dice event, decoded from server hashtables: times, group, score,
 * per-box status, the reward list, daily play and refresh counters, and gold-based and daily
 * free-item progress. Decode is the only method here that fills the private fields. Derived
 * properties combine them with the dice group, item and score-box config tables and the item
 * database, e.g. to count claimable boxes or to decide whether a free reward exists. Several
 * getters are virtual so a subclass can supply its own values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DB;
using UI;
using System;

public class DiceData
{
    /// <summary>
    /// These are the wire keys that Decode reads, and several differ from the field names: the
    /// score arrives as integral and the play count as today_crap.
    /// </summary>
    public struct Params
    {
        public const string START_TIME = "start_time";
        public const string END_TIME = "end_time";
        public const string GROUP_ID = "group_id";
        public const string SCORE = "integral";
        public const string SCORE_REWARD = "integral_reward";
        public const string REWARD_LIST = "reward_list";

        public const string DICE_PLAY_TIMES = "today_crap";
        public const string REWARD_REFRESH_TIMES = "today_refresh";

        public const string CURRENT_GOLD = "current_gold";
        public const string GOLD_CLAIM_NUMBER = "gold_claim_number";

        public const string GET_ITEM_DAILY_SCORE = "get_item_daily_score";
        public const string GET_ITEM_DAILY_NUMBER = "get_item_daily_number";
        public const string CURRENT_DAILY_SCORE = "current_daily_score";
        public const string DAILY_IS_CLAIM = "daily_is_claim";
    }

    /// <summary>
    /// Reads item_id, amount, type and multiple from one hashtable; a null table leaves all four at
    /// zero.
    /// </summary>
    public class RewardData
    {
        private int _itemId;
        private int _amount;
        private int _multiple;
        private int _type;
        public RewardData(Hashtable data)
        {
            if (null != data)
            {
                DatabaseTools.UpdateData(data, "item_id", ref _itemId);
                DatabaseTools.UpdateData(data, "amount", ref _amount);
                DatabaseTools.UpdateData(data, "type", ref _type);
                DatabaseTools.UpdateData(data, "multiple", ref _multiple);
            }
        }

        public int ItemId
        {
            get
            {
                return _itemId;
            }
        }

        public int Amount
        {
            get
            {
                return _amount;
            }
        }

        public int Multiple
        {
            get
            {
                return _multiple;
            }
        }

        public bool IsRewardScore
        {
            get
            {
                // Only type 1 counts as a score reward; any other value, including the default 0,
                // does not.
                return _type == 1;
            }
        }
    }

    private int _startTime;
    private int _endTime;
    private int _groupId;
    private long _score;
    /// <summary>
    /// Maps each score box's position in config order to its status; Decode fills positions 0 to
    /// n-1 from the server array.
    /// </summary>
    private Dictionary<int, int> _scoreStatusDict = new Dictionary<int, int>();
    private Dictionary<int, RewardData> _rewardsDict = new Dictionary<int, RewardData>();
    private int _dicePlayTimes;
    private int _diceRewardRefreshTimes;

    protected long _currentGold;

    protected long _getItemDailyScore;
    protected long _getItemDailyNumber;
    protected long _currentDailyScore;
    protected long _goldClaimNumber;
    /// <summary>
    /// Starts true, so before any Decode the daily part of HasFreeReward is false.
    /// </summary>
    protected bool _dailyIsClaim = true;

    public int StartTime
    {
        get
        {
            return _startTime;
        }
    }

    public int EndTime
    {
        get
        {
            return _endTime;
        }
    }

    public int GroupId
    {
        get
        {
            return _groupId;
        }
    }

    /// <summary>
    /// Looked up through the dice group config on every read, giving 0 for an unknown group;
    /// PropsName, PropsImagePath and PropsCount all depend on it.
    /// </summary>
    public int PropsId
    {
        get
        {
            DiceGroupInfo diceGroupInfo = ConfigManager.inst.DB_DiceGroup.Get(_groupId);
            if (diceGroupInfo != null)
            {
                return diceGroupInfo.propsId;
            }
            return 0;
        }
    }

    public string PropsName
    {
        get
        {
            ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(PropsId);
            if (null != itemStaticInfo)
            {
                return itemStaticInfo.LocName;
            }
            return string.Empty;
        }
    }

    public string PropsImagePath
    {
        get
        {
            ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(PropsId);
            if (null != itemStaticInfo)
            {
                return itemStaticInfo.ImagePath;
            }
            return string.Empty;
        }
    }

    public long PropsCount
    {
        get
        {
            ConsumableItemData data = DBManager.inst.DB_Item.Get(PropsId);
            if (null != data)
            {
                return data.quantity;
            }
            return 0;
        }
    }

    public virtual long CurrentGold
    {
        get
        {
            return _currentGold;
        }
    }

    public long Score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
        }
    }

    public virtual long GetItemDailyScore
    {
        get
        {
            return _getItemDailyScore;
        }
    }

    public virtual long GetItemDailyNumber
    {
        get
        {
            return _getItemDailyNumber;
        }
    }

    public virtual long CurrentDailyScore
    {
        get
        {
            return _currentDailyScore;
        }
    }

    public virtual bool DailyIsClaim
    {
        get
        {
            return _dailyIsClaim;
        }
    }

    public Dictionary<int, int> ScoreStatusDict
    {
        get
        {
            return _scoreStatusDict;
        }
    }

    public int CanExchangeRewardCount
    {
        get
        {
            int result = 0;
            List<DiceScoreBoxInfo> diceScoreBoxInfoList = ConfigManager.inst.DB_DiceScoreBox.DiceScoreBoxList;
            if (null != diceScoreBoxInfoList)
            {
                for (int i = 0; i < diceScoreBoxInfoList.Count; i++)
                {
                    // A box counts when its status is 0 or less and its score threshold is
                    // reached; boxes past the end of the status array never count. E.g. thresholds
                    // 100, 200 and 300, statuses 1, 0 and 0, and score 250: box 0 fails on status,
                    // box 1 counts and box 2 fails on score, so the result is 1.
                    if (ScoreStatusDict.ContainsKey(i) && ScoreStatusDict[i] <= 0 && diceScoreBoxInfoList[i].score <= Score)
                    {
                        result++;
                    }
                }
            }
            return result;
        }
    }

    public Dictionary<int, RewardData> RewardsDict
    {
        get
        {
            return _rewardsDict;
        }
    }

    public int DicePlayTimes
    {
        get
        {
            return _dicePlayTimes;
        }
        set
        {
            _dicePlayTimes = value;
        }
    }

    public int DiceRewardRefreshTimes
    {
        get
        {
            return _diceRewardRefreshTimes;
        }
    }

    public virtual long GoldClaimNumber
    {
        get
        {
            return _goldClaimNumber;
        }
    }

    public int GetTargetItemGold
    {
        get
        {
            DiceGroupInfo diceGroupInfo = ConfigManager.inst.DB_DiceGroup.Get(_groupId);
            if (null != diceGroupInfo)
            {
                return diceGroupInfo.getPropsNeedGold;
            }
            return 0;
        }
    }

    public int GetTargetItemGoldNumber
    {
        get
        {
            DiceGroupInfo diceGroupInfo = ConfigManager.inst.DB_DiceGroup.Get(_groupId);
            if (null != diceGroupInfo)
            {
                return diceGroupInfo.getPropsCount;
            }
            return 0;
        }
    }

    public long RemainedGoldClaim
    {
        get
        {
            long result = 0;
            if (GetTargetItemGold != 0)
            {
                // Integer division: with 2500 gold, 1000 gold and 2 items per step, (2500/1000)*2
                // = 4, and minus 1 already claimed gives 3. The fields are read directly, not the
                // virtual getters, and the result goes negative if claims exceed what was earned.
                result = (_currentGold / GetTargetItemGold) * GetTargetItemGoldNumber - _goldClaimNumber;
            }
            return result;
        }
    }

    public bool HasFreeReward
    {
        get
        {
            bool result = true;
            // Starting from true, &= leaves the daily part as "not yet claimed and daily score at
            // or above the target", and |= then adds the gold path. E.g. claimed today with
            // RemainedGoldClaim 3 gives true, while unclaimed at 40 of 50 points with no gold
            // claims left gives false.
            result &= !_dailyIsClaim && _currentDailyScore >= _getItemDailyScore;
            result |= RemainedGoldClaim > 0;
            return result;
        }
    }

    public void Decode(Hashtable data)
    {
        // A null table leaves all state as it was.
        if (null == data)
        {
            return;
        }
        DatabaseTools.UpdateData(data, Params.START_TIME, ref _startTime);
        DatabaseTools.UpdateData(data, Params.END_TIME, ref _endTime);
        DatabaseTools.UpdateData(data, Params.GROUP_ID, ref _groupId);
        DatabaseTools.UpdateData(data, Params.SCORE, ref _score);
        DatabaseTools.UpdateData(data, Params.DICE_PLAY_TIMES, ref _dicePlayTimes);
        DatabaseTools.UpdateData(data, Params.REWARD_REFRESH_TIMES, ref _diceRewardRefreshTimes);
        DatabaseTools.UpdateData(data, Params.GET_ITEM_DAILY_SCORE, ref _getItemDailyScore);
        DatabaseTools.UpdateData(data, Params.GET_ITEM_DAILY_NUMBER, ref _getItemDailyNumber);
        DatabaseTools.UpdateData(data, Params.CURRENT_DAILY_SCORE, ref _currentDailyScore);
        DatabaseTools.UpdateData(data, Params.DAILY_IS_CLAIM, ref _dailyIsClaim);
        DatabaseTools.UpdateData(data, Params.CURRENT_GOLD, ref _currentGold);
        DatabaseTools.UpdateData(data, Params.GOLD_CLAIM_NUMBER, ref _goldClaimNumber);
        if (data.ContainsKey(Params.SCORE_REWARD))
        {
            ArrayList _statusArray = data[Params.SCORE_REWARD] as ArrayList;
            // A missing or empty array keeps the previous statuses; a non-empty one replaces them
            // all, indexed by position.
            if (_statusArray != null && _statusArray.Count > 0)
            {
                _scoreStatusDict.Clear();
                for (int i = 0; i < _statusArray.Count; ++i)
                {
                    int status = 0;
                    // Each element is parsed from its text form. One that fails to parse is stored
                    // as 0, which CanExchangeRewardCount treats as an unclaimed status.
                    Int32.TryParse(_statusArray[i].ToString(), out status);
                    _scoreStatusDict.Add(i, status);
                }
            }
        }

        if (data.ContainsKey(Params.REWARD_LIST))
        {
            // The literal equals Params.REWARD_LIST.
            ArrayList rewards = data["reward_list"] as ArrayList;
            if (null != rewards && rewards.Count > 0)
            {
                _rewardsDict.Clear();
                for (int i = 0; i < rewards.Count; ++i)
                {
                    // An element that is not a hashtable becomes null here, which gives a
                    // RewardData with every value at zero.
                    _rewardsDict.Add(i, new RewardData(rewards[i] as Hashtable));
                }
            }
        }
    }
}
