using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DB;

/// <summary>
/// The state of one special login event ({"start_time", "end_time", "rewards": {"&lt;day&gt;":
/// state}}): when it runs and the state of each day's reward (a SuperLoginPayload.DailyRewardState
/// value). Days the server does not list are worked out from the start time.
/// </summary>
public class SuperLoginBaseData
{
    public struct Params
    {
        public const string START_TIME = "start_time";
        public const string END_TIME = "end_time";
        public const string REWARDS = "rewards";
    }

    protected int _startTime;
    protected int _endTime;
    protected Dictionary<int, int> _rewardStateDict = new Dictionary<int, int>();

    public int StartTime { get { return _startTime; } }
    public int EndTime { get { return _endTime; } }

    /// <summary>
    /// The state of each listed day's reward, by day from 1.
    /// </summary>
    public Dictionary<int, int> RewardStateDict { get { return _rewardStateDict; } }

    public virtual void Decode(Hashtable data)
    {
        if (data == null)
            return;
        DatabaseTools.UpdateData(data, Params.START_TIME, ref _startTime);
        DatabaseTools.UpdateData(data, Params.END_TIME, ref _endTime);
        Hashtable rewards = data[Params.REWARDS] as Hashtable;
        if (rewards == null)
            return;
        _rewardStateDict.Clear();
        foreach (DictionaryEntry entry in rewards)
        {
            int day;
            double state;
            if (int.TryParse(entry.Key.ToString(), out day) && entry.Value != null
                && double.TryParse(System.Convert.ToString(entry.Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out state))
                _rewardStateDict[day] = (int)state;
        }
    }
}
