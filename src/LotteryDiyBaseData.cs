using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DB;

/// <summary>
/// The state of the player's lucky draw ("casino:getDiyInfo", "casino:getOptionalList" and the
/// replies of picking, opening and claiming): the event's time and look, the prizes to pick from
/// by tier, the nine picked cards (by card index from 1) with those already opened, the props a
/// card costs at each step, and the free props from gold topped up and from the daily score. Only
/// the keys a reply holds are changed.
/// </summary>
public class LotteryDiyBaseData
{
    public struct Params
    {
        public const string START_TIME = "start_time";
        public const string END_TIME = "end_time";
        public const string TITLE = "title";
        public const string THEME_EFFECT = "theme_effect";
        public const string SPEND_ITEM = "spend_item_id";
        public const string SPEND_NUMBER = "spend_number";
        public const string OPTIONAL_LIST = "optional_list";
        public const string SELECTED = "selected";

        public const string GET_ITEM_GOLD = "get_item_gold";
        public const string GET_ITEM_GOLD_NUMBER = "get_item_gold_number";
        public const string CURRENT_GOLD = "current_gold";
        public const string GOLD_CLAIM_NUMBER = "gold_claim_number";

        public const string GET_ITEM_DAILY_SCORE = "get_item_daily_score";
        public const string GET_ITEM_DAILY_NUMBER = "get_item_daily_number";
        public const string CURRENT_DAILY_SCORE = "current_daily_score";
        public const string DAILY_IS_CLAIM = "daily_is_claim";
    }

    /// <summary>
    /// A prize: {"id", "item_id", "number"}, and for a picked card also "index" (its place from
    /// 1), "is_open" and "step" (the draw that opened it).
    /// </summary>
    public class RewardData
    {
        public int id;
        public int itemId;
        public int number;
        public int index;
        public bool isOpen;
        public int step;

        public RewardData(Hashtable data)
        {
            DatabaseTools.UpdateData(data, "id", ref id);
            DatabaseTools.UpdateData(data, "item_id", ref itemId);
            DatabaseTools.UpdateData(data, "number", ref number);
            DatabaseTools.UpdateData(data, "index", ref index);
            DatabaseTools.UpdateData(data, "is_open", ref isOpen);
            DatabaseTools.UpdateData(data, "step", ref step);
        }
    }

    /// <summary>
    /// A tier of prizes ({"level", "limit", "rewards": [...]}): how many of them may be picked.
    /// </summary>
    public class LotteryDiyReward
    {
        public int LimitCount;
        public List<RewardData> RewardData = new List<RewardData>();
    }

    private int _startTime;
    private int _endTime;
    private string _title = string.Empty;
    private string _themeEffect = string.Empty;
    private int _spendItem;
    private long _getItemGold;
    private long _getItemGoldNumber;
    private long _currentGold;
    private long _goldClaimNumber;
    private long _getItemDailyScore;
    private long _getItemDailyNumber;
    private long _currentDailyScore;
    /// <summary>
    /// Until a reply says otherwise the daily props count as taken.
    /// </summary>
    private bool _dailyIsClaim = true;
    private readonly Dictionary<int, int> _spendNumber = new Dictionary<int, int>();
    private readonly Dictionary<int, LotteryDiyReward> _lotteryRewards = new Dictionary<int, LotteryDiyReward>();
    private readonly Dictionary<int, RewardData> _prevItems = new Dictionary<int, RewardData>();

    public int StartTime { get { return _startTime; } }
    public int EndTime { get { return _endTime; } }
    public string Title { get { return _title; } }
    public string ThemeEffect { get { return _themeEffect; } }
    public int SpendItem { get { return _spendItem; } }
    public long GetItemGold { get { return _getItemGold; } }
    public long GetItemGoldNumber { get { return _getItemGoldNumber; } }
    public long CurrentGold { get { return _currentGold; } }
    public long GoldClaimNumber { get { return _goldClaimNumber; } }
    public long GetItemDailyScore { get { return _getItemDailyScore; } }
    public long GetItemDailyNumber { get { return _getItemDailyNumber; } }
    public long CurrentDailyScore { get { return _currentDailyScore; } }
    public bool DailyIsClaim { get { return _dailyIsClaim; } }

    /// <summary>
    /// The props a card costs, by draw step from 1.
    /// </summary>
    public Dictionary<int, int> LotterySpendNumber { get { return _spendNumber; } }

    /// <summary>
    /// The prizes to pick from, by tier from 1.
    /// </summary>
    public Dictionary<int, LotteryDiyReward> LotteryRewards { get { return _lotteryRewards; } }

    /// <summary>
    /// The picked cards, by card index from 1.
    /// </summary>
    public Dictionary<int, RewardData> LotteryPrevItemDict { get { return _prevItems; } }

    /// <summary>
    /// How many of the props the player holds.
    /// </summary>
    public int SpendItemCount
    {
        get { return ItemBag.Instance.GetItemCount(_spendItem); }
    }

    public string SpendItemName
    {
        get
        {
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_spendItem);
            return info != null ? info.LocName : string.Empty;
        }
    }

    /// <summary>
    /// True when no cards are picked or all of them are open, so new prizes are to be picked.
    /// </summary>
    public bool IsPrevLotteryFinished
    {
        get
        {
            foreach (RewardData item in _prevItems.Values)
            {
                if (!item.isOpen)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The daily props are earned and not taken, or gold topped up still owes props: with 2500
    /// gold at 1000 a step and 2 props a step, 4 props, less those already taken.
    /// </summary>
    public bool HasFreeReward
    {
        get
        {
            bool daily = !_dailyIsClaim && _currentDailyScore >= _getItemDailyScore;
            long remainedGoldClaim = _getItemGold > 0 ? _currentGold / _getItemGold * _getItemGoldNumber - _goldClaimNumber : 0;
            return daily || remainedGoldClaim > 0;
        }
    }

    public void Decode(Hashtable data)
    {
        if (data == null)
            return;
        DatabaseTools.UpdateData(data, Params.START_TIME, ref _startTime);
        DatabaseTools.UpdateData(data, Params.END_TIME, ref _endTime);
        DatabaseTools.UpdateData(data, Params.TITLE, ref _title);
        DatabaseTools.UpdateData(data, Params.THEME_EFFECT, ref _themeEffect);
        DatabaseTools.UpdateData(data, Params.SPEND_ITEM, ref _spendItem);
        DatabaseTools.UpdateData(data, Params.GET_ITEM_GOLD, ref _getItemGold);
        DatabaseTools.UpdateData(data, Params.GET_ITEM_GOLD_NUMBER, ref _getItemGoldNumber);
        DatabaseTools.UpdateData(data, Params.CURRENT_GOLD, ref _currentGold);
        DatabaseTools.UpdateData(data, Params.GOLD_CLAIM_NUMBER, ref _goldClaimNumber);
        DatabaseTools.UpdateData(data, Params.GET_ITEM_DAILY_SCORE, ref _getItemDailyScore);
        DatabaseTools.UpdateData(data, Params.GET_ITEM_DAILY_NUMBER, ref _getItemDailyNumber);
        DatabaseTools.UpdateData(data, Params.CURRENT_DAILY_SCORE, ref _currentDailyScore);
        DatabaseTools.UpdateData(data, Params.DAILY_IS_CLAIM, ref _dailyIsClaim);

        Hashtable spend = data[Params.SPEND_NUMBER] as Hashtable;
        if (spend != null)
        {
            _spendNumber.Clear();
            foreach (DictionaryEntry entry in spend)
            {
                int step;
                double count;
                if (int.TryParse(entry.Key.ToString(), out step) && entry.Value != null
                    && double.TryParse(System.Convert.ToString(entry.Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out count))
                    _spendNumber[step] = (int)count;
            }
        }

        ArrayList tiers = data[Params.OPTIONAL_LIST] as ArrayList;
        if (tiers != null)
        {
            _lotteryRewards.Clear();
            for (int i = 0; i < tiers.Count; i++)
            {
                Hashtable tier = tiers[i] as Hashtable;
                if (tier == null)
                    continue;
                int level = i + 1;
                DatabaseTools.UpdateData(tier, "level", ref level);
                LotteryDiyReward reward = new LotteryDiyReward();
                DatabaseTools.UpdateData(tier, "limit", ref reward.LimitCount);
                ArrayList rewards = tier["rewards"] as ArrayList;
                if (rewards != null)
                {
                    for (int j = 0; j < rewards.Count; j++)
                        reward.RewardData.Add(new RewardData(rewards[j] as Hashtable));
                }
                _lotteryRewards[level] = reward;
            }
        }

        ArrayList selected = data[Params.SELECTED] as ArrayList;
        if (selected != null)
        {
            _prevItems.Clear();
            for (int i = 0; i < selected.Count; i++)
            {
                RewardData item = new RewardData(selected[i] as Hashtable);
                if (item.index <= 0)
                    item.index = i + 1;
                _prevItems[item.index] = item;
            }
        }
    }
}
