/*
 * Base state for activities split into consecutive rounds. Decode reads the round count, current
 * round, score, ranks and flags. It then builds one RoundData per "stepN" entry and gives each an
 * end time by adding its duration to a running clock that starts at the activity start. Reward,
 * target and rank lookups are virtual hooks returning null here; subclasses fill them from their
 * config tables, and ProgressValue and the rank-one accessors build on those hooks using the
 * current round.
 */
using System.Collections;
using System.Collections.Generic;
using DB;

public class RoundActivityData : ActivityBaseData, IRankUIRewardData
{
    public const long INVALID_ID = 0;

    struct Params
    {
        public const string KEY = "integral_config";
        public const string UID = "uid";
        public const string START_TIME = "start_time";
        public const string END_TIME = "end_time";
        public const string TOTAL_ROUND = "count";
        public const string CURRENT_ROUND = "current_step"; 
        public const string CURRENT_ROUND_RANK = "step_rank";
        public const string CURRENT_ROUND_SCORE = "current_integral";
        public const string ACTIVITY_RANK = "total_rank";
        public const string ROUDN_PRE = "step";
        public const string ACTIVITY_MAIN_ID = "activity_id";
        public const string DURATION = "duration";
        public const string INTERNAL_ID = "internal_id";
        public const string STRONGHOLD_LEVEL = "stronghold_level";
        public const string IS_OPEN_RANKING = "is_open_ranking";
    }

    #region inner struct
    /// <summary>
    /// One round's config: main activity id, duration, and the internal sub-config id that reward
    /// lookups key on.
    /// </summary>
    public class RoundData
    {
        public int index;
        public int activityId;
        public int duration;
        public int configId;
        public int EndTime { get; set; }
        public RoundData()
        {
        }
        public int ActivitySubConfigID
        {
            get { return configId; }
        }
        /// <summary>
        /// Returns false for a non-Hashtable, and otherwise only when no UpdateData call reports
        /// true, so Decode drops such a round.
        /// </summary>
        public bool Decode(object orgData)
        {
            bool haveChange = false;
            Hashtable data = orgData as Hashtable;
            if (data == null)
                return false;
            haveChange |= DatabaseTools.UpdateData(data, Params.ACTIVITY_MAIN_ID, ref activityId);
            haveChange |= DatabaseTools.UpdateData(data, Params.DURATION, ref duration);
            haveChange |= DatabaseTools.UpdateData(data, Params.INTERNAL_ID, ref configId);
            return haveChange;
        }
    }
    #endregion

    int _stronghold_level = 0;
    /// <summary>
    /// Round numbers are 1-based and match the keys of Rounds.
    /// </summary>
    int _currentRound = 1;
    int _totalRounds = 0;
    public Dictionary<int, RoundData> Rounds = new Dictionary<int, RoundData>();
    long _currentRoundScore = 0;
    int _currentRoundRank = 0;
    int _activityRank = 0;
    bool _isOpenRanking = false;
    public RoundActivityData()
    {

    }

    public override void Decode(Hashtable source)
    {
        if (source == null)
            return;
        base.Decode(source);
        bool haveChange = false;
        haveChange |= DatabaseTools.UpdateData(source, Params.TOTAL_ROUND, ref _totalRounds);
        haveChange |= DatabaseTools.UpdateData(source, Params.CURRENT_ROUND, ref _currentRound);
        haveChange |= DatabaseTools.UpdateData(source, Params.CURRENT_ROUND_SCORE, ref _currentRoundScore);
        haveChange |= DatabaseTools.UpdateData(source, Params.CURRENT_ROUND_RANK, ref _currentRoundRank);
        haveChange |= DatabaseTools.UpdateData(source, Params.ACTIVITY_RANK, ref _activityRank);
        haveChange |= DatabaseTools.UpdateData(source, Params.STRONGHOLD_LEVEL, ref _stronghold_level);
        haveChange |= DatabaseTools.UpdateData(source, Params.IS_OPEN_RANKING, ref _isOpenRanking);

        // The round table is rebuilt only when a positive round count is known, and a current
        // round of 0 is treated as round 1.
        if (_totalRounds > 0)
        {
            if(_currentRound == 0)
            {
                _currentRound = 1;
            }
            Rounds.Clear();
            int _time = StartTime;
            // E.g. start 1000 with durations 3600 and 7200 gives round 1 ending at 4600 and round
            // 2 at 11800. A round whose entry is absent or rejected adds no duration, so later
            // rounds end earlier by that amount.
            for (int i = 0; i < _totalRounds; ++i)
            {
                string key = Params.ROUDN_PRE + (i + 1);
                if (source.ContainsKey(key))
                {
                    RoundData roundData = new RoundData();
                    if (roundData.Decode(source[key]))
                    {
                        _time += roundData.duration;
                        roundData.EndTime = _time;
                        roundData.index = i + 1;
                        Rounds.Add(i + 1, roundData);
                    }
                }
            }
        }
    }
    /// <summary>
    /// A stored level of 0 means none was sent, and the city's current stronghold level is used
    /// instead.
    /// </summary>
    public int StrongholdLevel
    {
        get
        {
            if (_stronghold_level == 0)
            {
                return CityManager.inst.mStronghold.mLevel;
            }
            return _stronghold_level;
        }
    }
    /// <summary>
    /// Advances only if the next round exists, then clears the round score and rank; otherwise it
    /// restores the index and returns false.
    /// </summary>
    public bool NextRound()
    {
        _currentRound++;
        if (!Rounds.ContainsKey(_currentRound))
        {
            _currentRound--;
            return false;
        }
        _currentRoundScore = 0;
        _currentRoundRank = 0;
        return true;
    }

    /// <summary>
    /// Returns null when the current index has no decoded round, e.g. before the first Decode.
    /// </summary>
    public RoundData CurrentRound
    {
        get 
        {
            if (Rounds.Count > 0 && Rounds.ContainsKey(_currentRound))
            {
                return Rounds[_currentRound];
            }
            return null;
        }
    }

    public int TotalRounds
    {
        get { return _totalRounds; }
    }

    public long CurrentRoundScore
    {
        get { return _currentRoundScore; }
    }

    public int CurrentRoundRank
    {
        get { return _currentRoundRank; }
    }
    public int ActivityRank
    {
        get { return _activityRank; }
    }

    public bool IsOpenRanking
    {
        get { return _isOpenRanking; }
    }

    /// <summary>
    /// Uses the same piecewise scale as the personal progress, over round score with a base of 0.
    /// E.g. targets 100, 300, 600 and score 200: pre becomes 100, coaf is (200-100)/(300-100) =
    /// 0.5, and p = (1 + 0.5) / 3 = 0.5. A score at or above the last target returns 1. The targets
    /// must come from a subclass override.
    /// </summary>
    public float ProgressValue
    {
        get
        {
            float p = 0;
            float stepCoaf = 1f / CurrentRoundTargetScores.Count;
            float coaf = 0f;
            int pre = 0;
            if(CurrentRoundScore >= CurrentRoundTargetScores[CurrentRoundTargetScores.Count - 1])
            {
                return 1f;
            }
            for (int i = 0; i < CurrentRoundTargetScores.Count; ++i )
            {
                if (CurrentRoundScore > CurrentRoundTargetScores[i])
                {
                    pre = CurrentRoundTargetScores[i];
                }
                else
                {
                    coaf = (float)(CurrentRoundScore - pre) / (CurrentRoundTargetScores[i] - pre);
                    p = (i + coaf) * stepCoaf;
                    break;
                }
            }
            if (p > 1f)
            {
                p = 1f;
            }
            return p;
        }
    }

    public virtual List<int> CurrentRoundTargetScores
    {
        get { return null; }
    }

    public virtual Dictionary<int, int> CurrentRoundRewardItems
    {
        get { return null; }
    }

    public virtual List<int> CurrentItems
    {
        get { return null; }
    }

    public virtual List<int> TotalRankTopOneItems
    {
        get { return null; }
    }

    public virtual Dictionary<int, int> TotalRankTopOneRewardItems 
    {
        get { return null; }
    }
    /// <summary>
    /// Interface entry points that forward to the overridable rank-one properties.
    /// </summary>
    public List<int> GetRankTopOneItems()
    {
        return RankTopOneItems;
    }
    public Dictionary<int, int> GetRankTopOneRewardItems()
    {
        return RankTopOneRewardItems;
    }
    /// <summary>
    /// Uses rank 1 of the current round's sub-config; the total-rank variants use sub-activity id 0
    /// instead.
    /// </summary>
    public virtual List<int> RankTopOneItems
    {
        get { return GetRankItems(CurrentRound.ActivitySubConfigID, 1); }
    }

    public virtual Dictionary<int, int> RankTopOneRewardItems
    {
        get { return GetRankRewardItems(CurrentRound.ActivitySubConfigID, 1); }
    }

    public virtual List<int> GetRankItems(int subActivityId, int rank)
    {
        return null;
    }

    public virtual Dictionary<int, int> GetRankRewardItems(int subActivityId, int rank)
    {
        return null;
    }
    

    public virtual List<string> GetRequirementDesc()
    {
        return null;
    }

    /// <summary>
    /// While the activity runs, this counts down to the end of the current round rather than of the
    /// whole activity; before it starts, it counts down to StartTime.
    /// </summary>
    public override int RemainTime
    {
        get
        {
            int timeRemain = 0;
            if (IsStart())
            {
                timeRemain = CurrentRound.EndTime - NetServerTime.inst.ServerTimestamp;
            }
            else
            {
                timeRemain = StartTime - NetServerTime.inst.ServerTimestamp;
            }
            return timeRemain;
        }
    }
}
