/*
 * Holds the client's copy of the pit activity state decoded from server hashtables: the schedule
 * config, the player's registration, the collected score and the ids of score rewards already
 * claimed. Decode is the only method that fills it, reading the optional "config", "reg_info" and
 * "step_rewards" sections, and the nested SignupData decodes the registration part.
 * GetCanClaimScoreRewardCount compares the decoded score and claimed ids with the configured
 * collect rewards to count the rewards that are ready to claim.
 */
using DB;
using System.Collections;
using System.Collections.Generic;


public class PitActivityData
{
	private int _startTime;
	private int _endTime;
	private int _regStartTime;
	private int _regEndTime;
	private int _round;
	private int _duration;
	private int _interval;
	/// <summary>
	/// Raw status code; only the value 1 counts as opened in IsActivityOpened.
	/// </summary>
	private int _status;
	private int _reopenTime;

	/// <summary>
	/// Total score from the step_rewards section; it is reset to 0 on every Decode before being
	/// read.
	/// </summary>
	private long _currentScore;

	/// <summary>
	/// Created up front so CurSignupData is never null, even before any reg_info arrives.
	/// </summary>
	private SignupData _curSignupData = new SignupData();
	/// <summary>
	/// Ids of score rewards already claimed, compared against AbyssCollectRewardInfo.internalId.
	/// </summary>
	private List<int> _allClaimedScoreReward = new List<int>();

	public int StartTime { get { return _startTime; } }
	public int EndTime { get { return _endTime; } }
	public int RegStartTime { get { return _regStartTime; } }
	public int RegEndTime { get { return _regEndTime; } }
	public int Round { get { return _round; } }
	public int Duration { get { return _duration; } }
	public int Interval { get { return _interval; } }
	public bool IsActivityOpened { get { return _status == 1; } }
	/// <summary>
	/// A start time above zero is taken to mean the activity is scheduled, whatever the status code
	/// says.
	/// </summary>
	public bool IsActivityShouldOpen { get { return _startTime > 0; } }
	public int ReopenTime { get {  return _reopenTime; } }

	public SignupData CurSignupData { get { return _curSignupData; } }
	public long CurrentScore { get { return _currentScore; } }
	/// <summary>
	/// Returns the live list, so callers see it cleared and refilled by the next Decode.
	/// </summary>
	public List<int> AllClaimedScoreReward { get { return _allClaimedScoreReward; } }

    /// <summary>
    /// Counts the configured collect rewards whose NumReq the current score meets and whose
    /// internalId is not yet claimed. For example, a score of 500 against rewards needing 100, 300
    /// and 800, with the 100 reward already claimed, gives 1.
    /// </summary>
    public int GetCanClaimScoreRewardCount()
    {
        int count = 0;

        var allScoreReward = ConfigManager.inst.DB_AbyssCollectReward.AllCollectRewardInfo;
        foreach (AbyssCollectRewardInfo collectReward in allScoreReward)
        {
            if (CurrentScore >= collectReward.NumReq && !AllClaimedScoreReward.Contains(collectReward.internalId))
            {
                ++count;
            }
        }

        return count;
    }

	/// <summary>
	/// Updates the state from one server message; a null table changes nothing, and each section is
	/// applied only when its key is present.
	/// </summary>
	public void Decode(Hashtable data)
	{
		if (null == data)
			return;

		if (data.ContainsKey("config"))
		{
			var config = data["config"] as Hashtable;
			if (null != config)
			{
				// Each schedule field is read by its Params key; unlike the score and claimed ids
				// below, these fields are not reset first.
				DatabaseTools.UpdateData(config, PitActivityData.Params.START_TIME, ref _startTime);
				DatabaseTools.UpdateData(config, PitActivityData.Params.END_TIME, ref _endTime);
				DatabaseTools.UpdateData(config, PitActivityData.Params.REG_START_TIME, ref _regStartTime);
				DatabaseTools.UpdateData(config, PitActivityData.Params.REG_END_TIME, ref _regEndTime);
				DatabaseTools.UpdateData(config, PitActivityData.Params.ROUND, ref _round);
				DatabaseTools.UpdateData(config, PitActivityData.Params.DURATION, ref _duration);
				DatabaseTools.UpdateData(config, PitActivityData.Params.INTERVAL, ref _interval);
				DatabaseTools.UpdateData(config, PitActivityData.Params.STATUS, ref _status);
				DatabaseTools.UpdateData(config, PitActivityData.Params.REOPEN_TIME, ref _reopenTime);
			}
		}
        
		if (data.ContainsKey("reg_info"))
		{
			// A present key with a non-table value passes null, which makes SignupData clear its
			// signup time and round.
			_curSignupData.Decode(data["reg_info"] as Hashtable);
		}

        // Score and claimed ids are reset on every Decode, so a message without step_rewards
        // leaves the score at 0 and no rewards claimed.
        _currentScore = 0L;
        _allClaimedScoreReward.Clear();
        if (data.Contains("step_rewards"))
        {
            var stepReward = data["step_rewards"] as Hashtable;
            if (null != stepReward)
            {
                DatabaseTools.UpdateData(stepReward, PitActivityData.Params.TOTAL_SCORE, ref _currentScore);
                if (stepReward.ContainsKey(PitActivityData.Params.CLAIMED))
                {
                    var claimeds = stepReward[PitActivityData.Params.CLAIMED] as ArrayList;
                    if (null != claimeds)
                    {
                        foreach (var reward in claimeds)
                        {
                            int rid = 0;
                            // Entries are parsed from their string form, so numeric and string ids
                            // both work; an entry that does not parse is skipped.
                            if (int.TryParse(reward.ToString(), out rid))
                            {
                                _allClaimedScoreReward.Add(rid);
                            }
                        }
                    }
                }
            }
        }
	}

	/// <summary>
	/// Key names used in the server hashtables read by Decode.
	/// </summary>
	public class Params
    {
		public const string START_TIME = "start_time";
		public const string END_TIME = "end_time";
		public const string REG_START_TIME = "reg_start_time";
		public const string REG_END_TIME = "reg_end_time";
        public const string ROUND = "round";
		public const string DURATION = "duration";
		public const string INTERVAL = "interval";
		public const string STATUS = "status";
		public const string REOPEN_TIME = "reopen_time";
        public const string CTIME = "ctime";
        public const string STEP_REWARDS = "step_rewards";
        public const string TOTAL_SCORE = "total_score";
		public const string CLAIMED = "claimed";
	}

	/// <summary>
	/// The player's registration for the activity, decoded from the reg_info section.
	/// </summary>
	public class SignupData
    {
		private int _signupTime;
		private int _signupRound;
		private int _startTime;
        private int _endTime;
        private int _entered;

		public int SignupTime { get { return _signupTime; } }
		public int SignupRound { get { return _signupRound; } }
        public int StartTime { get { return _startTime; } }
        public int EndTime { get { return _endTime; } }
        /// <summary>
        /// Any non-zero entered value counts as true.
        /// </summary>
        public bool Entered { get { return 0 != _entered; } }

		/// <summary>
		/// A null table clears the signup instead of keeping the old values.
		/// </summary>
		public void Decode(Hashtable data)
		{
			if (null == data)
			{
				Clear();
				return;
			}

			DatabaseTools.UpdateData(data, PitActivityData.SignupData.Params.REG_TIME, ref _signupTime);
			DatabaseTools.UpdateData(data, PitActivityData.SignupData.Params.ROUND, ref _signupRound);
            DatabaseTools.UpdateData(data, PitActivityData.SignupData.Params.START_TIME, ref _startTime);
            DatabaseTools.UpdateData(data, PitActivityData.SignupData.Params.END_TIME, ref _endTime);
            DatabaseTools.UpdateData(data, PitActivityData.SignupData.Params.ENTERED, ref _entered);
		}

		/// <summary>
		/// Zeroes the signup time and round, so SignupRound reads 0 afterwards.
		/// </summary>
		public void Clear()
		{
			_signupTime = 0;
			_signupRound = 0;
		}

		public class Params
		{
			public const string REG_TIME = "reg_time";
            public const string START_TIME = "start_time";
            public const string END_TIME = "end_time";
			public const string ROUND = "round";
            public const string ENTERED = "entered";
		}
	}
}
