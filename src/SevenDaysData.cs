using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One day of the seven-day event (a row {"uid", "day", "start_time", "end_time", "status",
/// "buy": {"&lt;item id&gt;": bought}}): when the day runs, whether its reward is earned (status 1)
/// or taken (status 2), and how many of each of its sale items were bought.
/// </summary>
public class SevenDaysData : DB.BaseData
{
    public struct Params
    {
        public const string KEY = "user_seven_days";
        public const string UID = "uid";
        public const string DAY = "day";
        public const string START_TIME = "start_time";
        public const string END_TIME = "end_time";
        public const string STATUS = "status";
        public const string BUY = "buy";
    }

    private int _day;
    private int _startTime;
    private int _endTime;
    private int _status;
    private readonly Dictionary<int, int> _bought = new Dictionary<int, int>();

    public int Day
    {
        get { return _day; }
    }

    public int StartTime
    {
        get { return _startTime; }
    }

    public int EndTime
    {
        get { return _endTime; }
    }

    public bool IsStart
    {
        get { return NetServerTime.inst.ServerTimestamp >= _startTime; }
    }

    public bool IsExpired
    {
        get { return NetServerTime.inst.ServerTimestamp >= _endTime; }
    }

    /// <summary>
    /// Seconds until the day ends (negative once it has).
    /// </summary>
    public int RemainTime
    {
        get { return _endTime - NetServerTime.inst.ServerTimestamp; }
    }

    /// <summary>
    /// The day's reward is earned and not taken yet.
    /// </summary>
    public bool IsFinish
    {
        get { return _status == (int)QuestStatus.Finish; }
    }

    public bool IsClaim
    {
        get { return _status == (int)QuestStatus.Claimed; }
    }

    public int GetBoughtCount(int itemId)
    {
        int count;
        _bought.TryGetValue(itemId, out count);
        return count;
    }

    public static int GetDay(Hashtable data)
    {
        int day = 0;
        DB.DatabaseTools.UpdateData(data, Params.DAY, ref day);
        return day;
    }

    public bool Decode(Hashtable data, long updateTime)
    {
        if (data == null || !CheckAndResetUpdateTime(updateTime))
            return false;
        bool changed = false;
        changed |= DB.DatabaseTools.UpdateData(data, Params.DAY, ref _day);
        changed |= DB.DatabaseTools.UpdateData(data, Params.START_TIME, ref _startTime);
        changed |= DB.DatabaseTools.UpdateData(data, Params.END_TIME, ref _endTime);
        changed |= DB.DatabaseTools.UpdateData(data, Params.STATUS, ref _status);
        Hashtable bought = data[Params.BUY] as Hashtable;
        if (bought != null)
        {
            foreach (DictionaryEntry entry in bought)
            {
                int itemId;
                int count = 0;
                if (!int.TryParse(entry.Key.ToString(), out itemId))
                    continue;
                DB.DatabaseTools.UpdateData(bought, entry.Key.ToString(), ref count);
                if (GetBoughtCount(itemId) != count)
                {
                    _bought[itemId] = count;
                    changed = true;
                }
            }
        }
        return changed;
    }
}
