/*
 * Holds client-side state for the abyss expedition activity and turns server replies into screens.
 * A lazily created singleton keeps per-expedition counters (free returns, teleports, speed-ups,
 * end time), which SyncAbyssInfo overwrites from the server. It also keeps a PitActivityData that
 * Decode fills from the activity-info reply. Derived properties compare that schedule with
 * NetServerTime to work out the current round, the seconds remaining and whether signup is open.
 * Costs and limits are read from game config entries on every access, with a fixed fallback when
 * an entry is missing. Each Show method sends one request and opens a dialog or popup only when
 * the reply succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

/// <summary>
/// 远征活动
/// </summary>
public class PitExplorePayload
{
    /// <summary>
    /// Created on the first read of Instance and reused afterwards, so the counters below persist
    /// across screens until they are overwritten.
    /// </summary>
    private static PitExplorePayload _instance;
    /// <summary>
    /// Seconds. Signup closes once the next round starts in this many seconds or fewer (see
    /// CanSignup).
    /// </summary>
    private const int PRE_START_LIMIT_TIME = 60;

    /// <summary>
    /// Free returns home left, as last reported by SyncAbyssInfo. A positive value makes
    /// GetLeavePitCost return 0.
    /// </summary>
    private int _freeBackCount;
    /// <summary>
    /// End time of the current expedition, stored exactly as received in end_time. Nothing in this
    /// class compares it with the clock.
    /// </summary>
    private int _pitEndTime;
    /// <summary>
    /// Teleports already used. PitTeleportCost prices the next one at this count plus one.
    /// </summary>
    private int _pitTeleportTimes;
    /// <summary>
    /// Speed-ups already used. PitSpeedUpCost prices the next one at this count plus one.
    /// </summary>
    private int _pitSpeedUpTimes;

    public static PitExplorePayload Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new PitExplorePayload();
            }
            return _instance;
        }
    }

    #region Private Class
    /// <summary>
    /// Pairs one ranking entry with the start and end times of its round, so a rank list can show
    /// that round's time span.
    /// </summary>
    public class PitRankDataWithTime
    {
        public int startTime;
        public int endTime;
        public PitRankData pitRankData;
        public PitRankDataWithTime(int startTime, int endTime, PitRankData pitRankData)
        {
            this.startTime = startTime;
            this.endTime = endTime;
            this.pitRankData = pitRankData;
        }
    }

    /// <summary>
    /// One entry of a past round's ranking, filled only through Decode.
    /// </summary>
    public class PitRankData
    {
        private int _worldId;
        private string _name;
        private string _acronym;
        private float _score;

        public int WorldId
        {
            get
            {
                return _worldId;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Acronym
        {
            get
            {
                return _acronym;
            }
        }

        public float Score
        {
            get
            {
                // Drops the fraction instead of rounding, e.g. a stored 1234.7 reads as 1234.
                return UnityEngine.Mathf.Floor(_score);
            }
        }

        /// <summary>
        /// Keys looked up in each ranking entry of the rank-history reply.
        /// </summary>
        private class Params
        {
            public const string WORLD_ID = "world_id";
            public const string NAME = "name";
            public const string ACRONYM = "acronym";
            public const string SCORE = "score";
        }

        public void Decode(Hashtable data)
        {
            // A null entry leaves every field at its default, so a non-table item in a history
            // list still produces a blank row.
            if (data == null)
                return;
            DatabaseTools.UpdateData(data, Params.WORLD_ID, ref _worldId);
            DatabaseTools.UpdateData(data, Params.NAME, ref _name);
            DatabaseTools.UpdateData(data, Params.ACRONYM, ref _acronym);
            DatabaseTools.UpdateData(data, Params.SCORE, ref _score);
        }
    }

    #endregion

    /// <summary>
    /// Activity schedule (start, end, round duration, round count, interval, signup window and the
    /// player's signup record), filled by Decode and read by the round and signup properties below.
    /// </summary>
    private PitActivityData _activityData = new PitActivityData();

    #region 离开远征地图
    public int FreeBackCount
    {
        get
        {
            return _freeBackCount;
        }
        set
        {
            _freeBackCount = value;
        }
    }

    /// <summary>
    /// Read from config on each access. A missing entry means no free returns (0).
    /// </summary>
    public int MaxFreeBackCount
    {
        get
        {
            var freeStamina = 0;
            var freeStaminaData = ConfigManager.inst.DB_GameConfig.GetData("abyss_backhome_free_times");
            if(freeStaminaData != null)
            {
                freeStamina = freeStaminaData.ValueInt;
            }
            return freeStamina;
        }
    }

    /// <summary>
    /// Returns 0 while free returns remain, otherwise the configured gold price, or 0 if that entry
    /// is missing. It does not decrement FreeBackCount.
    /// </summary>
    public int GetLeavePitCost()
    {
        if (this.FreeBackCount > 0)
        {
            return 0;
        }
        var leavePitCost = 0;
        var leavePitConfig = ConfigManager.inst.DB_GameConfig.GetData("abyss_backhome_cost_gold");
        if (leavePitConfig != null)
        {
            leavePitCost = leavePitConfig.ValueInt;
        }
        return leavePitCost;
    }
    #endregion

    #region 瞬间移动
    public int PitEndTime
    {
        get
        {
            return _pitEndTime;
        }
        set
        {
            _pitEndTime = value;
        }
    }

    public int PitTeleportTimes
    {
        get
        {
            return _pitTeleportTimes;
        }
        set
        {
            _pitTeleportTimes = value;
        }
    }

    public int PitTeleportMaxTimes
    {
        get
        {
            // Large fallback of 99999 used when the config entry is missing.
            var maxTeleportTimes = 99999;
            var maxTeleportTimesConfig = ConfigManager.inst.DB_GameConfig.GetData("abyss_city_teleport_max_times");
            if(maxTeleportTimesConfig != null)
            {
                maxTeleportTimes = maxTeleportTimesConfig.ValueInt;
            }
            return maxTeleportTimes;
        }
    }

    public int PitTeleportCost
    {
        get
        {
            // Price of the next teleport: after 2 teleports this asks DB_AbyssTeleport for the
            // cost of the third.
            return ConfigManager.inst.DB_AbyssTeleport.GetCost(this.PitTeleportTimes + 1);
        }
    }
    #endregion

    #region 急速行军
    public int PitSpeedUpCost
    {
        get
        {
            // Price of the next speed-up: with PitSpeedUpTimes at 0 this asks for the cost of the
            // first.
            return ConfigManager.inst.DB_AbyssSpeedUp.GetCost(this.PitSpeedUpTimes + 1);
        }
    }

    public int PitSpeedUpTimes
    {
        get
        {
            return _pitSpeedUpTimes;
        }
        set
        {
            _pitSpeedUpTimes = value;
        }
    }

    public int PitSpeedUpMaxTimes
    {
        get
        {
            // Same 99999 fallback as the teleport limit when the config entry is missing.
            var maxSpeedTimes = 99999;
            var maxSpeedTimesConfig = ConfigManager.inst.DB_GameConfig.GetData("abyss_march_speedup_max_times");
            if(maxSpeedTimesConfig != null)
            {
                maxSpeedTimes = maxSpeedTimesConfig.ValueInt;
            }
            return maxSpeedTimes;
        }
    }

    public double PitSpeedUpPercent
    {
        get
        {
            var speedPercent = 0.0;
            var speedPercentConfig = ConfigManager.inst.DB_GameConfig.GetData("abyss_march_speedup_percent");
            if(speedPercentConfig != null)
            {
                // Uses the raw Value rather than ValueInt, so fractional percentages are kept. The
                // result is 0.0 when the entry is missing.
                speedPercent = speedPercentConfig.Value;
            }
            return speedPercent;
        }
    }
    #endregion
    
    public PitActivityData ActivityData
    {
        get{
            return _activityData;
        }
    }

    public int CurrentActivityRound
    {
        get
        {
            // The round number starts at 1 and is 0 when the schedule is unset or now lies outside
            // [StartTime, EndTime). Example: StartTime 1000, Duration 300 and now 1650 give diff
            // 650, and integer division 650 / 300 = 2, so round 3.
            if(_activityData.Duration > 0 && _activityData.StartTime > 0)
            {
                if(NetServerTime.inst.ServerTimestamp >= _activityData.StartTime && NetServerTime.inst.ServerTimestamp < _activityData.EndTime)
                {
                    var diff = NetServerTime.inst.ServerTimestamp - _activityData.StartTime;
                    return diff / _activityData.Duration + 1;
                }
            }
            return 0;
        }
    }

    public bool CanSignup
    {
        get
        {
            // Signup is closed during the last round. Otherwise it opens at RegStartTime and stays
            // open while more than PRE_START_LIMIT_TIME seconds remain before the next round: 61
            // seconds left passes, 60 does not.
            if(IsLastRound)
            {
                return false;
            }
            var signupStarted = NetServerTime.inst.ServerTimestamp >= _activityData.RegStartTime;
            var isPreStartLimit = NextRoundStartTime - PRE_START_LIMIT_TIME > 0;
            return signupStarted && isPreStartLimit;
        }
    }

    public bool IsLastRound
    {
        get
        {
            // Needs a running round, so this is false outside the activity window (round 0)
            // whatever Round holds.
            return CurrentActivityRound > 0 && CurrentActivityRound == _activityData.Round;
        }
    }

    public bool CurrentActivitySigned
    {
        get
        {
            // True when the stored signup time falls in the half-open window [RegStartTime,
            // RegEndTime).
            return _activityData.CurSignupData.SignupTime >= _activityData.RegStartTime
            && _activityData.CurSignupData.SignupTime < _activityData.RegEndTime;
        }
    }

    //距离本轮结束
    public int CurrentRoundEndTime
    {
        get
        {
            // Continuing the round 3 example: 3 * 300 + 1000 - 1650 = 250 seconds left. With round
            // 0 this reduces to StartTime minus now.
            return CurrentActivityRound * _activityData.Duration + _activityData.StartTime - NetServerTime.inst.ServerTimestamp;
        }
    }

    //距离下轮开始
    public int NextRoundStartTime
    {
        get
        {
            // In the last round the next start is measured from StartTime plus Interval. Otherwise
            // the next round begins when the current one ends.
            if(IsLastRound)
            {
                return _activityData.StartTime + _activityData.Interval - NetServerTime.inst.ServerTimestamp;
            }
            else
            {
                return CurrentRoundEndTime;
            }
        }
    }

    public int NeedGoldAmount2Signup
    {
        get
        {
            var signupGold = 0;
            var signupGoldConfig = ConfigManager.inst.DB_GameConfig.GetData("abyss_sign_up_cost");
            if(signupGoldConfig != null)
            {
                signupGold = signupGoldConfig.ValueInt;
            }
            return signupGold;
        }
    }

    public int SignupMaxMembers
    {
        get
        {
            var teamLimit = 0;
            var teamLimitConfig =ConfigManager.inst.DB_GameConfig.GetData("abyss_players_num_max");
            if(teamLimitConfig != null)
            {
                teamLimit = teamLimitConfig.ValueInt;
            }
            return teamLimit;
        }
    }

    /// <summary>
    /// Fetches activity info and decodes it into _activityData first. Without a callback it goes
    /// through SendLoader with both flags false. With a callback it uses SendRequest and, after
    /// decoding, passes on the raw reply whether or not the call succeeded.
    /// </summary>
    void RequestServerData(System.Action<bool, object> callback = null)
    {
        if(callback == null)
        {
            MessageHub.inst.GetPortByAction("Abyss:getActivityInfo").SendLoader(null, delegate(bool arg1, object arg2) {
                if (arg1)
                {
                    this.Decode(arg2 as Hashtable);
                }
            }, false, false);
        }
        else
        {
            MessageHub.inst.GetPortByAction("Abyss:getActivityInfo").SendRequest(null, delegate(bool arg1, object arg2) {
                if (arg1)
                {
                    this.Decode(arg2 as Hashtable);
                }
                if(callback != null)
                {
                    callback(arg1, arg2);
                }
            });
        }
    }

    public void Decode(Hashtable data)
    {
        // Null replies are ignored, so the previous schedule stays in place.
        if (data == null)
            return;
        _activityData.Decode(data);
    }
    
    #region Front
    public void ShowPitActivityScene()
    {
        // The dialog opens only after a successful reply, so it reads a freshly decoded schedule.
        RequestServerData(delegate(bool ret, object orgData) {
            if (ret)
            {
                UIManager.inst.OpenDlg("Pit/PitExploreDetailsDlg", null, true, true, true);
            }
        });
    }
    #endregion

    /// <summary>
    /// Requests the registration state and opens the signup popup with the registered count and the
    /// alliance's signed-up user ids. The callback is handed to the popup as signedCallback, not
    /// called here.
    /// </summary>
    public void ShowPitSignupScene(Action<bool, object> callback = null)
    {
        MessageHub.inst.GetPortByAction("Abyss:getRegInfo").SendRequest(null, delegate(bool arg1, object arg2) {
            if (arg1)
            {
                var data = arg2 as Hashtable;
                if(data != null)
                {
                    var signupCount = 0;
                    var signupAllianceMemberList = new ArrayList();
                    var signupAllianceMembers = new List<long>();
                    DatabaseTools.UpdateData(data, "reg_num", ref signupCount);
                    // alliance_users is optional. When it is absent the id list stays empty.
                    if (data.ContainsKey("alliance_users"))
                    {
                        DatabaseTools.CheckAndParseOrgData(data["alliance_users"], out signupAllianceMemberList);
                    }
                    if(signupAllianceMemberList != null &&signupAllianceMemberList.Count > 0)
                    {
                        for (int i = 0; i < signupAllianceMemberList.Count; i++)
                        {
                            long uid = 0;
                            // A value that does not parse becomes uid 0. The Contains check drops
                            // repeats, so "5", "5", "7" yields 5 and 7.
                            long.TryParse(signupAllianceMemberList[i].ToString(), out uid);
                            if(!signupAllianceMembers.Contains(uid))
                            {
                                signupAllianceMembers.Add(uid);
                            }
                        }
                    }
                    UIManager.inst.OpenPopup("Pit/PitExploreSignUpPopup", new PitExploreSignUpPopup.Parameter(){ signupCount = signupCount, signupAllianceMembers= signupAllianceMembers,
                    signedCallback = callback});
                }
            }
        });
    }

    /// <summary>
    /// Builds one entry per past round from the rank-history reply and opens the rank popup with
    /// them.
    /// </summary>
    public void ShowPitRankHistory()
    {
        MessageHub.inst.GetPortByAction("Abyss:getRankHistory").SendRequest(null, delegate(bool arg1, object arg2) {
            if(arg1)
            {
                var listHistory = arg2 as ArrayList;
                var versusRankHistoryList = new List<KeyValuePair<int, List<PitRankDataWithTime>>>();
                if(listHistory != null)
                {
                    for(int i = 0; i < listHistory.Count; i++)
                    {
                        var history = listHistory[i] as Hashtable;
                        if(history != null)
                        {
                            var start_time = 0;
                            var end_time = 0;
                            if(history.ContainsKey("start_time"))
                            {
                                // A missing or unparsable time stays 0.
                                int.TryParse(history["start_time"].ToString(), out start_time);
                            }
                            if(history.ContainsKey("end_time"))
                            {
                                int.TryParse(history["end_time"].ToString(), out end_time);
                            }
                            var rankArrayList = history["list"] as ArrayList;
                            // A round whose list is missing or empty is skipped, so the popup only
                            // gets rounds with at least one entry, each keyed by its start time.
                            if(rankArrayList != null && rankArrayList.Count > 0)
                            {
                                var rankDataList = new List<PitRankDataWithTime>();
                                for(int j = 0; j < rankArrayList.Count; j++)
                                {
                                    var rankData = rankArrayList[j] as Hashtable;
                                    var pitRank = new PitRankData();
                                    pitRank.Decode(rankData);
                                    // Every entry of a round carries that round's start and end
                                    // times, and its position in the list becomes its rank in the
                                    // popup.
                                    rankDataList.Add(new PitRankDataWithTime(start_time, end_time, pitRank));
                                }
                                versusRankHistoryList.Add(new KeyValuePair<int, List<PitRankDataWithTime>>(start_time, rankDataList));
                            }
                        }
                    }
                }
                // Opens on any successful reply, with an empty list if no round survived.
                UIManager.inst.OpenPopup("Pit/PitExploreViewRankPopup", new PitExploreViewRankPopup.Parameter(){ rankDataList = versusRankHistoryList});
            }
        });
    }

    public void EnterPitExplore()
    {
        //已经在远征了
        if(PlayerData.inst.IsInPit)
        {
            // Already in the pit: the cloud cover wraps the switch to pit mode and the jump to the
            // player's city, and the current dialog is closed straight after the cover is
            // requested.
            UIManager.inst.Cloud.CoverCloud(delegate() {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PitMode;
                PVPSystem.Instance.Map.GotoLocation(PlayerData.inst.playerCityData.cityLocation, false);
            });
            UIManager.inst.CloseDlg();
        }
        else
        {
            // Entry is refused with a toast when the city's location K differs from the player's
            // world_id.
            if(PlayerData.inst.userData.world_id != PlayerData.inst.CityData.Location.K)
            {
                UIManager.inst.toast.Show(Utils.XLAT("exception_2300160"), null, 4f);
                return;
            }
            MessageHub.inst.GetPortByAction("Abyss:enter").SendRequest(null, delegate(bool arg1, object arg2) {
                if (arg1)
                {
                    // A successful enter restarts the game in Lite mode instead of switching maps
                    // in place.
                    GameEngine.Instance.MarkRestartGame(GameEngine.LoadMode.Lite);
                }
            });
        }
    }

    public void LeavePitExplore()
    {
        // Does nothing outside the pit. Otherwise it only opens the go-home popup.
        if(!PlayerData.inst.IsInPit)
        {
            return;
        }
        UIManager.inst.OpenPopup("Pit/PitGoHomePopup",null);
    }

    public void SyncAbyssInfo()
    {
        // Only runs while in the pit. Each key present in the reply overwrites its counter and
        // absent keys keep their value. Values are read as strings and parsed with int.Parse.
        if(!PlayerData.inst.IsInPit)
        {
            return;
        }
        MessageHub.inst.GetPortByAction("Abyss:getAbyssInfo").SendLoader(null, delegate(bool arg1, object arg2) {
        if(arg1)
        {
            var data = arg2 as Hashtable;
            if(data != null)
            {
                if(data.ContainsKey("free_leave"))
                {
                    Instance.FreeBackCount = int.Parse(data["free_leave"] as string);
                }
                if(data.ContainsKey("march_speedup"))
                {
                    Instance.PitSpeedUpTimes = int.Parse(data["march_speedup"] as string);
                }
                if(data.ContainsKey("teleport"))
                {
                    Instance.PitTeleportTimes = int.Parse(data["teleport"] as string);
                }
                if(data.ContainsKey("end_time"))
                {
                    Instance.PitEndTime = int.Parse(data["end_time"] as string);
                }
            }
        }
        }, true, false);
    }
}
