/*
 * Keeps one shared client-side copy of the server's timed-event state and turns it into events for
 * the rest of the game. OnGameModeReady, LoadTimeLimitActivityData or UpdateData feed an
 * "activity:getIntegralActivityState" payload into LoadTimeLimitActivityDataCallBack. That
 * callback decodes each section named in ActivityKey into the matching data object, then raises
 * onActivityDataUpdate. When round activities (gold or alliance) exist, StartMonitor hooks Process
 * to the Oscillator's per-second event, and CheckRoundActivity raises the finish and new-round
 * events from there. Rank requests park a callback in handlers under their action name, fill
 * stepRankDatas or totalRankDatas on success, and then run each parked callback once. Init must
 * run to receive the knight push messages, and Dispose undoes it and resets initialized.
 */
using DB;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class ActivityManager
{
    public const int LIMIT_TIME_ID = 0;

    /// <summary>
    /// Plain start/end record for one festival; LoadTimeLimitActivityDataCallBack builds one per
    /// element of the festival array, and GetFestivalRemainTime reads its endTime.
    /// </summary>
    public class FestivalActivityData
    {
        public struct Param
        {
            public const string ACTIVITY_ID = "activity_id";
            public const string START_TIME = "start_time";
            public const string END_TIME = "end_time";
        }

        public int activityId;
        public int startTime;
        public int endTime;

        public FestivalActivityData() { }

        /// <summary>
        /// Input that is not a Hashtable leaves all three fields as they were; the change flags
        /// returned by UpdateData are not used here.
        /// </summary>
        public void Decode(object orgSrc)
        {
            Hashtable data = orgSrc as Hashtable;
            if (data != null)
            {
                DatabaseTools.UpdateData(data, Param.ACTIVITY_ID, ref activityId);
                DatabaseTools.UpdateData(data, Param.START_TIME, ref startTime);
                DatabaseTools.UpdateData(data, Param.END_TIME, ref endTime); 
            }
        }
    }
    /// <summary>
    /// Top-level keys of the activity state payload, each checked with ContainsKey in
    /// LoadTimeLimitActivityDataCallBack. GOLD_EVENT and ALLIANCE_EVENT become round activities,
    /// and the others feed their own data objects.
    /// </summary>
    public struct ActivityKey
    {
        /// <summary>
        /// 金币事件
        /// </summary>
        public const string GOLD_EVENT = "integral_config";
        /// <summary>
        /// 联盟活动
        /// </summary>
        public const string ALLIANCE_EVENT = "alliance_activity";
        /// <summary>
        /// 节日活动
        /// </summary>
        public const string FESTIVAL_EVENT = "festival_activity";
        /// <summary>
        /// 骑士活动
        /// </summary>
        public const string KNIGHT_EVENT = "knight_activity";
        /// <summary>
        /// 单人活动
        /// </summary>
        public const string SINGLE_EVENT = "single_activity";
        /// <summary>
        /// 国战活动
        /// </summary>
        public const string KINGDOM_WAR_EVENT = "kingdom_war_activity";
        /// <summary>
        /// 深渊活动
        /// </summary>
        public const string ABYSS_EVENT = "abyss";
        /// <summary>
        /// 格斗活动
        /// </summary>
        public const string DK_ARENA_EVENT = "dk_arena_activity";
        /// <summary>
        /// 联盟终结者
        /// </summary>
        public const string ALLIANCE_BOSS_EVENT = "alliance_boss";
        /// <summary>
        /// 世界BOSS活动
        /// </summary>
        public const string WORLD_BOSS_EVENT = "world_boss";
    }
    /// <summary>
    /// 普通陨落骑士活动
    /// </summary>
    public class FallenKnightData
    {
        /// <summary>
        /// Keys of the knight payload; start and end are read from "start" and "end", unlike the
        /// festival's "start_time"/"end_time".
        /// </summary>
        public struct Param
        {
            public const string ACTIVITY_ID = "activity_id";
            public const string START_TIME = "start";
            public const string END_TIME = "end";
            public const string ACTIVITY_TIME = "open_time";
            public const string HISTORY = "history";
            public const string SCORE_AND_RANK = "score_and_rank";
            public const string IS_FINISHED = "is_finish";
            public const string START_LOCATION = "start_location";
            public const string MARCH_COUNT = "march_count";
            public const string TOP_SCORE = "top_score";
        }

        /// <summary>
        /// Set to true by every Decode that receives a Hashtable and to false otherwise; every
        /// status property below is false while it is false.
        /// </summary>
        private bool containData;
        private int _marchCount;
        private long _topScore;
        private int _activityId;
        private int _startTime;
        private int _endTime;
        /// <summary>
        /// Time the event was opened ("open_time"); it is the origin that the wave timing methods
        /// count elapsed time from, and 0 means not opened.
        /// </summary>
        private int _activityTime;
        private Hashtable _history;
        private Hashtable _scoreAndRank;
        /// <summary>
        /// Kept as an int from the payload; isFinished is true only for the value 1.
        /// </summary>
        private int _isFinished;
        /// <summary>
        /// K comes from the player's city location, X and Y from the "x:y" start_location string in
        /// Decode.
        /// </summary>
        public Coordinate curCoordinate;
        public long lastUpdateTime;

        public FallenKnightData() { }
        public bool isContainActivity { get { return containData; } }
        /// <summary>
        /// True when the open time falls strictly inside the window, e.g. start 1000, end 5000,
        /// open 2000 gives true, while open 0 gives false.
        /// </summary>
        public bool isActivity { get { return containData && activityTime > startTime && activityTime < endTime; } }
        /// <summary>
        /// True while server time is strictly inside the window and the event has not been opened
        /// yet (open time below start, which includes 0).
        /// </summary>
        public bool isActivityAbleToStart { get { return containData && NetServerTime.inst.ServerTimestamp > startTime && NetServerTime.inst.ServerTimestamp < endTime && activityTime < startTime; } }
        /// <summary>
        /// 12 * 0xE10 is 43200 timestamp units. With end 50000 and server time 10000, 40000
        /// remains, so this is true unless the event is opened; it also stays true after the end,
        /// because the difference goes negative.
        /// </summary>
        public bool isActivityForbidden { get { return containData && (endTime - NetServerTime.inst.ServerTimestamp <= 12 * 0xE10) && !isActivity; } }
        public bool isActivityOver
        {
            get
            {
                return containData && NetServerTime.inst.ServerTimestamp > endTime;
            }
        }
       
        public int marchCount { get { return _marchCount; } }
        public long topScore { get { return _topScore; } }
        public int activityId { get { return _activityId; } }
        public int startTime { get { return _startTime; } }
        public int endTime { get { return _endTime; } }
        public int activityTime { get { return _activityTime; } }
        public Hashtable history { get { return _history; } }
        public Hashtable scoreAndRank { get { return _scoreAndRank; } }
        public bool isFinished { get { return _isFinished == 1; } }

        /// <summary>
        /// Returns whether any field changed by OR-ing the UpdateData results; UpdateKnightData
        /// raises onActivityDataUpdate only on true. A non-Hashtable clears containData and returns
        /// false without touching the other fields.
        /// </summary>
        public bool Decode(object orgSrc)
        {
            Hashtable data = orgSrc as Hashtable;
            if (data != null)
            {
                containData = true;
                bool modified = false;
                modified |= DatabaseTools.UpdateData(data, Param.ACTIVITY_ID, ref _activityId);
                modified |= DatabaseTools.UpdateData(data, Param.START_TIME, ref _startTime);
                modified |= DatabaseTools.UpdateData(data, Param.END_TIME, ref _endTime);
                modified |= DatabaseTools.UpdateData(data, Param.ACTIVITY_TIME, ref _activityTime);
                modified |= DatabaseTools.UpdateData(data, Param.IS_FINISHED, ref _isFinished);
                modified |= DatabaseTools.UpdateData(data, Param.MARCH_COUNT, ref _marchCount);
                modified |= DatabaseTools.UpdateData(data, Param.TOP_SCORE, ref _topScore);
                // start_location is optional; an empty string skips the coordinate update
                // entirely.
                string strPos = string.Empty;
                DatabaseTools.UpdateData(data, Param.START_LOCATION, ref strPos);
                if (!string.IsNullOrEmpty(strPos))
                {
                    // K is assigned before the format check, so even a string that does not split
                    // into two parts still moves K to the player's kingdom.
                    curCoordinate.K = PlayerData.inst.playerCityData.cityLocation.K;
                    string[] strArr = strPos.Split(':');
                    // "120:340" gives X=120 and Y=340 and forces modified to true even if the
                    // values did not change; int.Parse throws on non-numeric parts.
                    if (strArr.Length == 2)
                    {
                        modified = true;
                        curCoordinate.X = int.Parse(strArr[0]);
                        curCoordinate.Y = int.Parse(strArr[1]);
                    }
                }
                // History and score tables are replaced only when their key is present; otherwise
                // the previous tables stay.
                if (data[Param.HISTORY] != null)
                    modified |= DatabaseTools.CheckAndParseOrgData(data[Param.HISTORY], out _history);
                if (data[Param.SCORE_AND_RANK] != null)
                    modified |= DatabaseTools.CheckAndParseOrgData(data[Param.SCORE_AND_RANK], out _scoreAndRank);
                // Saved per uid on every Hashtable decode, changed or not;
                // loc_knightLoaclStartTime and loc_knightLoaclEndTime read these keys back.
                PlayerPrefsEx.SetIntByUid("activity_kngith_start_time", _startTime);
                PlayerPrefsEx.SetIntByUid("activity_kngith_end_time", _endTime);
                PlayerPrefsEx.Save();
                return modified;
            }
            containData = false;
            return false;
        }

        //返回的是当前这波数值
        public int  GetFallenKnightCurrentWaves()
        {
            //骑士波次
            int activityTimeStamp = activityTime;
            // Time elapsed since the event was opened, measured against the server clock.
            int subValue = NetServerTime.inst.ServerTimestamp - activityTimeStamp;
            // An unopened event (open time 0) or the very first second after opening reports 1.
            if (activityTimeStamp == 0 || subValue == 0)
            {
                return 1;
            }
            List<FallenKnightMainInfo> infoList = ConfigManager.inst.DB_FallenKnightMain.GetFallenKnightMainList();

            int startWaveTimeStamp = 0;

            // Accumulates each wave's InvadeTime and returns the index of the first wave whose
            // cumulative end is not before the elapsed time. With waves of 300 each, elapsed 100
            // returns 0, elapsed 450 passes 300 and stops at 600, returning 1.
            for (int i = 0; i < infoList.Count; i++)
            {
                startWaveTimeStamp += infoList[i].InvadeTime;
                if (subValue <= startWaveTimeStamp)
                {
                    return i;
                }
            }
            // Elapsed time beyond the sum of all waves returns Count, so
            // GetFallenKnightRemainedWaves then gives 0.
            return infoList.Count;
        }

        /// <summary>
        /// curWave is read as 1-based (entry curWave - 1); out-of-range values or an unknown NPC
        /// give an empty string, and NpcId must parse as an int.
        /// </summary>
        public string GetCurrentFallenKnightName(int curWave)
        {
            List<FallenKnightMainInfo> infoList = ConfigManager.inst.DB_FallenKnightMain.GetFallenKnightMainList();

            string name =string.Empty;
            if (curWave <= infoList.Count && curWave>0)
            {
                //NPC Name
                NPC_Info npcinfo = ConfigManager.inst.DB_NPC.GetData(int.Parse(infoList[curWave - 1].NpcId));
                if (npcinfo!=null)
                {
                    name = Utils.XLAT(npcinfo.name);
                }
            }
            return name;
        }
        

        //得到骑士剩余的波数　
        public int GetFallenKnightRemainedWaves()
        {
            List<FallenKnightMainInfo> infoList = ConfigManager.inst.DB_FallenKnightMain.GetFallenKnightMainList();
            // E.g. 3 configured waves and a current value of 1 leaves 2.
            return infoList.Count - GetFallenKnightCurrentWaves();
        }

        //得到骑士总的入侵时间　
        public int GetFallenKnightTotalInvadeTime()
        {
            // Sum of every wave's InvadeTime from the wave config list.
            List<FallenKnightMainInfo> infoList = ConfigManager.inst.DB_FallenKnightMain.GetFallenKnightMainList();
            int totalTime = 0;
            for (int i = 0; i < infoList.Count; i++)
            {
                totalTime += infoList[i].InvadeTime;
            }
            return totalTime;
        }
        //计算下一波出现的时间
        public string GetNextWaveAppearTime()
        {
            // Time to the end of wave curWave is its cumulative InvadeTime plus the open time
            // minus now. Open time 1000, waves of 300, now 1450 gives curWave 1, cumulative 600,
            // and 1600 - 1450 = 150 formatted.
            int curWave = GetFallenKnightCurrentWaves();
            List<FallenKnightMainInfo> infoList = ConfigManager.inst.DB_FallenKnightMain.GetFallenKnightMainList();
            int subNextTimeStamp = 0;
            int timeStamp = 0;
            // Once curWave reaches the wave count there is no next wave, and zero is formatted.
            if (curWave < infoList.Count)
            {
                for (int i = 0; i <= curWave; i++)
                {
                    timeStamp += infoList[i].InvadeTime;
                }
                subNextTimeStamp = timeStamp + activityTime - NetServerTime.inst.ServerTimestamp;
            }
            else 
            {
                subNextTimeStamp = 0;
            }
           
            return Utils.FormatTime (subNextTimeStamp,true,false );
        }
    }

    // 限时活动事件
    public event Action OnTimeLimitActivityFinish;
    /// <summary>
    /// Raised by CheckRoundActivity when a round starts on the current tick or when the current
    /// round ends and NextRound advances.
    /// </summary>
    public event Action OnTimeLimitActivityStartNewRound;
    /// <summary>
    /// Raised after a full state payload is decoded and after a knight push whose decode reported a
    /// change.
    /// </summary>
    public event Action onActivityDataUpdate;
    /// <summary>
    /// Raised only when RefreshActivty is called.
    /// </summary>
    public event Action OnActivtyRefresh;
    /// <summary>
    /// 限时活动排行榜积分时间id和排行榜数据的字典，如果活动尚未开始则为null
    /// </summary>
    private Dictionary<int, List<ActivityRankData>> stepRankDatas = new Dictionary<int, List<ActivityRankData>>();
    /// <summary>
    /// One dictionary shared by the total, alliance total and single rank requests; whichever
    /// answers last overwrites it.
    /// </summary>
    private Dictionary<int, List<ActivityRankData>> totalRankDatas = new Dictionary<int, List<ActivityRankData>>();

    /// <summary>
    /// At most one pending callback per request action; UpdateHandler replaces an earlier one, and
    /// ExecuteHandler runs it once and removes it.
    /// </summary>
    private Dictionary<string, Action> handlers = new Dictionary<string, Action>();
    private static ActivityManager _instance;
    public List<FestivalActivityData> festivals = new List<FestivalActivityData>();
    /// <summary>
    /// Created at declaration so isActivityExist can call members without null checks. Personal,
    /// kingdom war, pit and DK arena data are swapped for new instances when their key arrives,
    /// while knight and world boss data are decoded in place.
    /// </summary>
    public FallenKnightData knightData = new FallenKnightData();
    public PersonalActivityData personalData = new PersonalActivityData();
    public DKArenaActivityData dkArenaActivity = new DKArenaActivityData();
    public WorldBossActivityData worldBoss = new WorldBossActivityData();
    public KingdomWarActivityData kingdomWarData = new KingdomWarActivityData();
    public PitActivityData pitData = new PitActivityData();
    /// <summary>
    /// Rebuilt from empty on each state payload and holds only non-empty gold and alliance entries;
    /// the monitor walks it every second.
    /// </summary>
    private List<RoundActivityData> roundActivityData = new List<RoundActivityData>();
    // 是否初始化，待活动系统初始化后才能倒计时，否则可能触发活动没拿到数据
    private bool initialized = false;

    /// <summary>
    /// Time.time of the last march toast; starting at -10 lets the first toast pass the 3-second
    /// check at once.
    /// </summary>
    private float lastToastTime = -10;

    #region Local Time
    //陨落骑士本地时间
    //出现描述开始时间和结束时间
    public int loc_knightShowTime
    {
        // Per-uid cached values read from PlayerPrefsEx.
        get { return PlayerPrefsEx.GetIntByUid("activity_kngith_start_show_time"); }
    }

    public int loc_knightLoaclStartTime
    {
        // Written by FallenKnightData.Decode on each Hashtable decode.
        get { return PlayerPrefsEx.GetIntByUid("activity_kngith_start_time"); }
    }

    public int loc_knightLoaclEndTime
    {
        get { return PlayerPrefsEx.GetIntByUid("activity_kngith_end_time"); }
    }

    //宝箱出现时间
    //宝箱们开始和结束时间
    public int loc_goldShowTime
    {
        get { return PlayerPrefsEx.GetIntByUid("activity_gold_show_time"); }
    }
    public int loc_goldStartTime
    {
        get { return PlayerPrefsEx.GetIntByUid("activity_gold_start_time"); }
    }

    public int loc_goldEndTime
    {
        get { return PlayerPrefsEx.GetIntByUid("activity_gold_end_time"); }
    }
    #endregion Local Time

    /// <summary>
    /// The constructor is private, so this getter creates the only instance on first use.
    /// </summary>
    public static ActivityManager Intance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ActivityManager();
            }

            return _instance;
        }
    }

    private ActivityManager()
    {

    }
    /// <summary>
    /// Subscribes the three knight push actions; Dispose removes the same three handlers.
    /// </summary>
    public void Init()
    {
        MessageHub.inst.GetPortByAction("knight_start").AddEvent(KnightStart);
        MessageHub.inst.GetPortByAction("knight_start_march").AddEvent(KnightMarchStart);
        MessageHub.inst.GetPortByAction("knight_finish").AddEvent(KnightFinished);
    }

    /// <summary>
    /// Resetting initialized makes the next OnGameModeReady request the state again, and clearing
    /// handlers drops any pending callbacks.
    /// </summary>
    public void Dispose()
    {
        MessageHub.inst.GetPortByAction("knight_start").RemoveEvent(KnightStart);
        MessageHub.inst.GetPortByAction("knight_start_march").RemoveEvent(KnightMarchStart);
        MessageHub.inst.GetPortByAction("knight_finish").RemoveEvent(KnightFinished);
        initialized = false;
        handlers.Clear();
    }

    public void RefreshActivty()
    {
        if (OnActivtyRefresh != null)
            OnActivtyRefresh();
    }

    // 一个角色只要请求一次就可以了
    public void OnGameModeReady()
    {
        // Requests the state only once until Dispose; stopping the monitor first keeps stale round
        // data from ticking while the reply is pending.
        if (!initialized)
        {
            StopMonitor();
            // No handler is registered on this path, so the ExecuteHandler at the end of the
            // callback runs only a callback left by LoadTimeLimitActivityData.
            RequestManager.inst.SendLoader("activity:getIntegralActivityState", null, LoadTimeLimitActivityDataCallBack, false, false);
            initialized = true;
        }
    }

    /// <summary>
    /// 获取当前活动的积分时间点的排行榜数据，如果时间点无效或者数据异常则返回null
    /// </summary>
    /// <param name="time">活动时间点</param>
    public List<ActivityRankData> GetCurrentRankData(int time, bool isStep = false,bool isPersonal=false)
    {
        // A step lookup whose time is missing from stepRankDatas falls through to totalRankDatas,
        // so time 3 absent from step but present in total returns the total list; otherwise null.
        if (isStep && stepRankDatas.ContainsKey(time))
            return stepRankDatas[time];
        else if (totalRankDatas.ContainsKey(time))
            return totalRankDatas[time];

        return null;
    }

    /// <summary>
    /// Step keys come back ascending and total keys descending, e.g. keys {2,1,3} give [1,2,3] for
    /// step and [3,2,1] for total.
    /// </summary>
    public List<int> GetRankTime(bool isStep = false)
    {
        List<int> times = new List<int>();
        Dictionary<int, List<ActivityRankData>> src = stepRankDatas;
        // 如果是全部积分的话，按照时间倒序
        if (!isStep)
            src = totalRankDatas;

        foreach (int key in src.Keys)
        {
            times.Add(key);
        }
        times.Sort();

        //总榜按照逆序
        if (!isStep)
            times.Reverse();

        return times;
    }

    /// <summary>
    /// True only for another world whose KingdomInfo exists, with the war active and that kingdom's
    /// status "fighting".
    /// </summary>
    public bool CanInvade(int tarWorldId)
    {
        if (tarWorldId == PlayerData.inst.userData.current_world_id)
            return false;
        if (kingdomWarData == null)
            return false;
        KingdomWarActivityData.KingdomInfo kingdomInfo = kingdomWarData.Datas.Find(info => info.KingdomId == tarWorldId);
        if (kingdomWarData.IsInWar && kingdomInfo != null && kingdomInfo.Status == "fighting")
            return true;
        return false;
    }

    /// <summary>
    /// The monitor is stopped before the reload because the callback clears and rebuilds the round
    /// list; callBack runs at the end of the callback even when the request fails.
    /// </summary>
    public void LoadTimeLimitActivityData(Action callBack)
    {
        StopMonitor();
        UpdateHandler("activity:getIntegralActivityState", callBack);
        RequestManager.inst.SendRequest("activity:getIntegralActivityState", null, LoadTimeLimitActivityDataCallBack, true);
    }

    /// <summary>
    /// Step and alliance step results share stepRankDatas and LoadStepRankDataCallBack.
    /// </summary>
    public void LoadStepRankData(Action callBack)
    {
        UpdateHandler("activity:getStepRank", callBack);
        RequestManager.inst.SendRequest("activity:getStepRank", null, LoadStepRankDataCallBack, true);
    }

    /// <summary>
    /// The reply goes through LoadTotalRankDataCallBack into the same totalRankDatas used by the
    /// other total rankings.
    /// </summary>
    public void LoadPersonalTotalRankData(Action callBack)
    {
        UpdateHandler("activity:getSingleRank", callBack);
        Hashtable hash = new Hashtable();
        hash.Add("uid", PlayerData.inst.uid);
        RequestManager.inst.SendRequest("activity:getSingleRank", null, LoadTotalRankDataCallBack, true);
    }

    public void LoadAllianceStepRankData(Action callBack)
    {
        UpdateHandler("activity:getAllianceStepRank", callBack);
        RequestManager.inst.SendRequest("activity:getAllianceStepRank", null, LoadStepRankDataCallBack, true);
    }

    public void LoadAllianceTotalRankData(Action callBack)
    {
        UpdateHandler("activity:getAllianceTotalRank", callBack);
        RequestManager.inst.SendRequest("activity:getAllianceTotalRank", null, LoadTotalRankDataCallBack, true);
    }

    public void CheckPersonalActivity()
    {
        RequestManager.inst.SendLoader("activity:loginCheckSingleActivityState", null, null, true, false);
    }


	/// <summary>
	/// Net effect is that the newest callback replaces any earlier one under the key, so an earlier
	/// caller's callback is dropped.
	/// </summary>
	private void UpdateHandler(string key, Action callBack)
	{
		if (!handlers.ContainsKey(key))
		{
			handlers.Add(key, callBack);
		}
		handlers[key] = callBack;
	}

    public void LoadTotalRankData(Action callBack)
    {
        UpdateHandler("activity:getTotalRank", callBack);
        RequestManager.inst.SendRequest("activity:getTotalRank", null, LoadTotalRankDataCallBack, true);
    }

    /// <summary>
    /// 加载当前步骤的排行榜数据
    /// </summary>
    private void LoadStepRankDataCallBack(bool success, object result)
    {
        // On failure nothing is cleared and the handlers stay parked until a later success. On
        // success both step handlers run, whichever step request answered.
        if (success)
        {
            stepRankDatas.Clear();
            ParseData(result, stepRankDatas);
            if (handlers.ContainsKey("activity:getStepRank"))
            {
                ExecuteHandler("activity:getStepRank");
            }
            if (handlers.ContainsKey("activity:getAllianceStepRank"))
            {
                ExecuteHandler("activity:getAllianceStepRank");
            }
        }	
    }
	/// <summary>
	/// A null callback is neither run nor removed; a non-null one runs before it is removed.
	/// </summary>
	private void ExecuteHandler(string key)
	{
		if (handlers.ContainsKey(key) && handlers[key] != null)
		{
			handlers[key]();
			handlers.Remove(key);
		}
	}

    /// <summary>
    /// On success all three total handlers run, because they share this callback and dictionary.
    /// </summary>
    private void LoadTotalRankDataCallBack(bool success, object result)
    {
        if (success)
        {
            totalRankDatas.Clear();
            ParseData(result, totalRankDatas);

            if (handlers.ContainsKey("activity:getTotalRank"))
            {
                ExecuteHandler("activity:getTotalRank");
            }
            if (handlers.ContainsKey("activity:getAllianceTotalRank"))
            {
                ExecuteHandler("activity:getAllianceTotalRank");
            }
            if(handlers .ContainsKey("activity:getSingleRank"))
            {
                ExecuteHandler("activity:getSingleRank");
            }
        }
    }

    /// <summary>
    /// Pushed state takes the same path as a requested reply, including clearing round data and
    /// running any parked state handler.
    /// </summary>
    public void UpdateData(object orgSrc)
    {
        LoadTimeLimitActivityDataCallBack(true, orgSrc);
    }

    /// <summary>
    /// Shows the start toast before decoding, so it appears whether or not the decode reports a
    /// change.
    /// </summary>
    public void KnightStart(object orgSrc)
    {
        ToastManager.Instance.AddBasicToast("toast_fallen_knight_event_start");
        UpdateKnightData(orgSrc);
    }

    /// <summary>
    /// 行军开始
    /// </summary>
    /// <param name="orgSrc"></param>
    public void KnightMarchStart(object orgSrc)
    {
        // npc_uid is parsed with long.Parse of its string form. The toast text is chosen by the
        // NPC's para_2, and the data is decoded even when no toast is shown.
        Hashtable hash = orgSrc as Hashtable;
        if (hash != null)
        {
            if (hash.ContainsKey("npc_uid"))
            {
                NPC_Info npc = ConfigManager.inst.DB_NPC.GetDataByUid(long.Parse(hash["npc_uid"].ToString()));
                // Toasts are throttled by Time.time: last 10.0 and now 12.5 shows nothing, now
                // 13.5 shows a toast.
                if (Time.time - lastToastTime > 3f && npc != null)
                {
                    lastToastTime = Time.time;
                    if (npc.para_2 == "event_fallen_knight_lord")
                    {
                        ToastManager.Instance.AddBasicToast("toast_fallen_knight_event_attack");
                    }
                    if (npc.para_2 == "event_fallen_knight_army")
                    {
                        ToastManager.Instance.AddBasicToast("toast_fallen_knight_event_fortress_attack");
                    }
                }
            }
        }
        UpdateKnightData(orgSrc);
    }

    public void KnightFinished(object orgSrc)
    {
        UpdateKnightData(orgSrc);
    }

    /// <summary>
    /// Listeners are told only when knightData.Decode returns true.
    /// </summary>
    public void UpdateKnightData(object orgSrc)
    {
        if (knightData.Decode(orgSrc))
        {
            if (onActivityDataUpdate != null)
                onActivityDataUpdate();
        }
    }
    #region Time Limit
    /// <summary>
    /// Types other than AllianceActivity and TimeLimit leave data null and add nothing; decoded
    /// entries that report IsEmpty are dropped.
    /// </summary>
    private void AddRoundActivity(object hash, ActivityBaseData.ActivityType type)
    {
        RoundActivityData data = null;
        switch (type)
        {
            case ActivityBaseData.ActivityType.AllianceActivity:
                data = new AllianceActivityData();
                break;

            case ActivityBaseData.ActivityType.TimeLimit:
                data = new TimeLimitActivityData();
                break;
        }
        if (data != null)
        {
            data.Decode(hash as Hashtable);
            if (!data.IsEmpty())
                roundActivityData.Add(data);
        }
    }

    /// <summary>
    /// Without success and a Hashtable, nothing is cleared or decoded, but the parked state handler
    /// still runs at the end.
    /// </summary>
    private void LoadTimeLimitActivityDataCallBack(bool success, object result)
    {
        if (success && result != null)
        {
            Hashtable ret = result as Hashtable;
            if (ret != null)
            {
                roundActivityData.Clear();
                if (ret.ContainsKey(ActivityKey.GOLD_EVENT))
                {
                    object orgData = ret[ActivityKey.GOLD_EVENT];
                    AddRoundActivity(orgData, ActivityBaseData.ActivityType.TimeLimit);
                }
                if (ret.ContainsKey(ActivityKey.ALLIANCE_EVENT))
                {
                    object orgData = ret[ActivityKey.ALLIANCE_EVENT];
                    AddRoundActivity(orgData, ActivityBaseData.ActivityType.AllianceActivity);
                }
                // The monitor starts only when at least one round activity survived decoding;
                // StartMonitor unhooks first, so repeated payloads never double-subscribe.
                if (roundActivityData.Count > 0)
                {
                    StartMonitor();
                }
                // Festivals are cleared on every payload, so a payload without the festival key
                // leaves the list empty.
                festivals.Clear();
                if (ret.ContainsKey(ActivityKey.FESTIVAL_EVENT))
                {
                    ArrayList festivalArr = ret[ActivityKey.FESTIVAL_EVENT] as ArrayList;
                    if (festivalArr != null)
                    {
                        for (int s = 0; s < festivalArr.Count; s++)
                        {
                            FestivalActivityData data = new FestivalActivityData();
                            data.Decode(festivalArr[s]);
                            festivals.Add(data);
                        }
                    }
                }
                // A missing knight key keeps the previous knight data unchanged.
                if (ret.ContainsKey(ActivityKey.KNIGHT_EVENT))
                {
                    knightData.Decode(ret[ActivityKey.KNIGHT_EVENT]);
                }
                if (ret.ContainsKey(ActivityKey.SINGLE_EVENT))
                {
                    personalData = new PersonalActivityData();
                    personalData.Decode(ret[ActivityKey.SINGLE_EVENT] as Hashtable);
                }
                if (ret.ContainsKey(ActivityKey.KINGDOM_WAR_EVENT))
                {
                    kingdomWarData = new KingdomWarActivityData();
                    kingdomWarData.Decode(ret[ActivityKey.KINGDOM_WAR_EVENT] as Hashtable);
                }
                if (ret.ContainsKey(ActivityKey.ABYSS_EVENT))
                {
                    pitData = new PitActivityData();
                    pitData.Decode(ret[ActivityKey.ABYSS_EVENT] as Hashtable);
                }
                if (ret.ContainsKey(ActivityKey.DK_ARENA_EVENT))
                {
                    dkArenaActivity = new DKArenaActivityData();
                    // A fresh instance is always created when the key is present but decoded only
                    // at stronghold level 15 or above, so lower levels keep an undecoded instance.
                    if (PlayerData.inst.CityData.mStronghold.mLevel >= 15)
                    {
                        dkArenaActivity.Decode(ret[ActivityKey.DK_ARENA_EVENT] as Hashtable);
                    }
                }
                if (ret.ContainsKey(ActivityKey.WORLD_BOSS_EVENT))
                {
                    // World boss data is decoded into the existing instance, not a new one.
                    worldBoss.Decode(ret[ActivityKey.WORLD_BOSS_EVENT] as Hashtable);
                }

                if (onActivityDataUpdate != null)
                    onActivityDataUpdate();
            }
        }
		// Runs for success and failure alike, so a LoadTimeLimitActivityData caller always gets
		// its callback once a reply arrives.
		ExecuteHandler("activity:getIntegralActivityState");
    }

    /// <summary>
    /// 解析activity/integral_config下的score_rank_list数据
    /// 并填充到指定的id容器中
    /// 
    /// 由于存在稀疏数组的情况，因此这里返回的结果中不能使用index作为各个积分id，而应当使用源数据中的key
    /// </summary>
    /// <param name="result"></param>
    /// <param name="container"></param>
    private void ParseData(object result, Dictionary<int, List<ActivityRankData>> container)
    {
        // The expected shape is a Hashtable of time id to a Hashtable of rank entries; the
        // container is cleared even when the result is not a Hashtable.
        var arr = result as Hashtable;
        container.Clear();
        if (arr != null)
        {
            IEnumerator iter = arr.Keys.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current == null)
                    continue;

                int index = 0;
                string key = iter.Current.ToString();
                // Keys that do not parse as int are skipped.
                if (!int.TryParse(key, out index))
                {
                    continue;
                }
                List<ActivityRankData> rankList = new List<ActivityRankData>();
                object data = arr[iter.Current];
                Hashtable hash = data as Hashtable;
                if (hash != null)
                {
                    IEnumerator innerIter = hash.Keys.GetEnumerator();
                    while (innerIter.MoveNext())
                    {
                        if (innerIter.Current == null)
                            continue;

                        ActivityRankData rankData = new ActivityRankData();
                        // The entry's key string is passed to Decode, and only entries whose
                        // Decode returns true are kept; each list is then sorted by rank
                        // ascending.
                        if (rankData.Decode(innerIter.Current.ToString(), hash[innerIter.Current]))
                            rankList.Add(rankData);
                    }
                    rankList.Sort(CompareRankData);
                }
                // The parsed source key is the dictionary key, so keys "1" and "3" give entries 1
                // and 3 with no 2. A value that is not a Hashtable still adds an empty list.
                container.Add(index, rankList);
            }
        }
    }

    /// <summary>
    /// Ascending by rank, so rank 1 comes first.
    /// </summary>
    private int CompareRankData(ActivityRankData a, ActivityRankData b)
    {
        return a.rank.CompareTo(b.rank);
    }

    /// <summary>
    /// 开始监听所有的当前活动round的情况
    /// </summary>
    private void StartMonitor()
    {
        // Unhooking first keeps Process from being added twice to secondEvent.
        StopMonitor();
        Oscillator.Instance.secondEvent += Process;
    }

    /// <summary>
    /// The tick argument is ignored; CheckRoundActivity reads the server timestamp itself.
    /// </summary>
    private void Process(int time)
    {
        CheckRoundActivity();
    }

    /// <summary>
    /// 检查当前round的活动数据状态
    /// </summary>
    private void CheckRoundActivity()
    {
        // Nothing happens when no round activity is loaded.
        if (roundActivityData.Count == 0)
            return;

        for (int i = 0; i < roundActivityData.Count; ++i)
        {
            RoundActivityData data = roundActivityData[i];
            //超过活动截止时间，活动结束
            if (data.EndTime <= NetServerTime.inst.ServerTimestamp)
            {
                // The first activity past its end stops the monitor, raises the finish event once
                // and stops the loop, so later entries are not checked that tick and no ticks
                // follow until StartMonitor runs again.
                StopMonitor();
                if (OnTimeLimitActivityFinish != null)
                {
                    OnTimeLimitActivityFinish();
                }
                break;
            }
            // 如果是在当前两次请求之中轮次开始，也报告一个新轮次开始
            if (data.StartTime == NetServerTime.inst.ServerTimestamp)
            {
                // Fires only on the tick whose server timestamp equals StartTime exactly.
                if (OnTimeLimitActivityStartNewRound != null)
                {
                    OnTimeLimitActivityStartNewRound();
                }
            }
            // 如果活动已经开始，currentround不为null，需要检查是否该round已经结束
            if (data.IsStart())
            {
                // 如果当前轮次已经结束，那么将下一个节点的轮次作为当前轮次，用来监听下一个时间点
                if (data.CurrentRound.EndTime <= NetServerTime.inst.ServerTimestamp && data.NextRound())
                {
                    // NextRound is only attempted once the current round's end has passed, and the
                    // event fires only when it returns true.
                    if (OnTimeLimitActivityStartNewRound != null)
                    {
                        OnTimeLimitActivityStartNewRound();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 停止时间监听
    /// </summary>
    public void StopMonitor()
    {
        // StopMonitor is called before each reload even when nothing was hooked; removing a
        // handler that is not subscribed from a C# event changes nothing.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= Process;
        }
    }
    #endregion

    public bool isActivityExist
    {
        get
        {
            // True if any source reports something, e.g. knight data counts whenever it was
            // decoded, even after its window ended.
            return isPortalExist || roundActivityData.Count != 0 || festivals.Count != 0 || knightData.isContainActivity || !personalData.IsEmpty() ||
               !kingdomWarData.IsEmpty() || pitData.IsActivityShouldOpen || !dkArenaActivity.IsEmpty() || !worldBoss.IsEmpty();
        }
    }

    public void ContinueDKArean()
    {
        // Only acts when the engine is ready and outside city mode; in city mode the call does
        // nothing.
        if (GameEngine.IsReady() && GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            UIManager.inst.ShowSystemBlocker("FullScreenWait", null);
            UIManager.inst.Cloud.CoverCloud(delegate()
            {
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode; ;
                // OnGameReady is hooked after the mode switch, inside the cloud cover callback.
                GameEngine.Instance.OnGameModeReady += OnGameReady;
            });
        }
    }

    void OnGameReady()
    {
        // Unhooks itself first so it runs once per switch; both dialogs can open when both
        // conditions hold.
        GameEngine.Instance.OnGameModeReady -= OnGameReady;
        if (Intance.isActivityExist)
        {
            UIManager.inst.OpenDlg("Activity/ActivityMainDlg", null, true, true, true);
        }
        if (!Intance.dkArenaActivity.IsEmpty())
        {
            UIManager.inst.OpenDlg("DKArena/DKArenaMainDlg", null, true, true, true);
        }
    }

    /// <summary>
    /// 当前限时活动的类型
    /// </summary>
    public RoundActivityData CurrentTimeLimitActivity
    {
        get
        {
            // The first round entry of type TimeLimit, or null when none was loaded.
            return GetRoundData(ActivityBaseData.ActivityType.TimeLimit);
        }
    }

    public int GetFestivalRemainTime(int activityId)
    {
        for (int i = 0; i < festivals.Count; ++i)
        {
            if (festivals[i].activityId == activityId)
            {
                // Goes negative once the festival has ended; an unknown id gives 0.
                return festivals[i].endTime - NetServerTime.inst.ServerTimestamp;
            }
        }
        return 0;
    }
    public bool isPortalExist
    {
        get
        {
            // True only when portal data exists and its state is COMPLETE.
            AlliancePortalData portalData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
            if (portalData == null)
                return false;
            if (portalData.CurrentState == AlliancePortalData.State.COMPLETE)
                return true;
            else
                return false;

        }
    }

    public string GetPortalTimeStr()
    {
        AlliancePortalData portalData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        if (portalData != null)
        {
            // No portal data, or a state not listed below, gives an empty string.
            switch (AllianceBuildUtils.GetAlliancePortalBossSummonState())
            { 
                case AlliancePortalData.BossSummonState.COOLING_DOWN:
                    // Cooldown left is CDTime minus now.
                    return ScriptLocalization.GetWithPara("alliance_portal_cooldown_time",new Dictionary<string, string>{ { "0",Utils.FormatTime1((int)portalData.CDTime - NetServerTime.inst.ServerTimestamp)} }, true);
                   
                case AlliancePortalData.BossSummonState.CAN_ACTIVATE:
                    return Utils.XLAT("alliance_portal_status_cooldown_finished");
                case AlliancePortalData.BossSummonState.ACTIVATED:
                case AlliancePortalData.BossSummonState.ACTIVATED_TO_RALLY:
                    // Close time is CDTime - open_cd*3600 + duration*60 - now; CDTime 100000,
                    // open_cd 24 (86400), duration 30 (1800) gives 15400, and now 15000 leaves 400
                    // to format.
                    return ScriptLocalization.GetWithPara("alliance_portal_close_time", new Dictionary<string, string> { { "0", Utils.FormatTime1((int)portalData.CDTime - ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_open_cd").ValueInt * 3600 + ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_duration").ValueInt * 60 - NetServerTime.inst.ServerTimestamp) } }, true);
                case AlliancePortalData.BossSummonState.COOLING_DOWN_OVER:
                    return Utils.XLAT("alliance_portal_ready_tip");
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Alliance and time-limit rewards use either the total table or the current round's
    /// ActivitySubConfigID. Personal and DK arena always use their total tables whatever
    /// isTotalReward says, and any other type gives an empty list.
    /// </summary>
    public List<RoundActivityRankRewardUIBaseData> GetRoundReward(ActivityBaseData data,bool isTotalReward)
    {

        List<RoundActivityRankRewardUIBaseData> datas = new List<RoundActivityRankRewardUIBaseData>();
        switch (data.Type)
        {
            case ActivityBaseData.ActivityType.AllianceActivity:
                RoundActivityData roundData = data as RoundActivityData;
                List<AllianceActivityRankRewardInfo> infos1 = isTotalReward ? ConfigManager.inst.DB_AllianceActivityRankReward.GetTotalRewardInfos() : ConfigManager.inst.DB_AllianceActivityRankReward.GetRewardInfos(roundData.CurrentRound.ActivitySubConfigID);
                for (int i = 0; i < infos1.Count; i++)
                {
                    AllianceActivityRankRewardUIData uiData = new AllianceActivityRankRewardUIData();
                    uiData.Data = infos1[i];
                    datas.Add(uiData);
                }
                break;
            case ActivityBaseData.ActivityType.TimeLimit:
                roundData = data as RoundActivityData;
                List<ActivityRankRewardInfo> infos2 = isTotalReward ? ConfigManager.inst.DB_ActivityRankReward.GetTotalRewardInfos() : ConfigManager.inst.DB_ActivityRankReward.GetRewardInfos(roundData.CurrentRound.ActivitySubConfigID);
                for (int i = 0; i < infos2.Count; i++)
                {
                    TimeLimitRankRewardUIData uiData = new TimeLimitRankRewardUIData();
                    uiData.Data = infos2[i];
                    datas.Add(uiData);
                }
                break;
            case ActivityBaseData.ActivityType.Personal:
                List < PersonalActivityRankReward> infos3 = ConfigManager.inst.DB_PersonalActivtyRankReward.GetTotalRewardInfos();
                for (int i = 0; i < infos3.Count; i++)
                {
                    PersonalActivityRankRewardUIData uiData = new PersonalActivityRankRewardUIData();
                    uiData.Data = infos3[i];
                    datas.Add(uiData);
                }
                break;
            case ActivityBaseData.ActivityType.DKArena:
                        List<DKArenaRankReward> infos4 = ConfigManager.inst.DB_DKArenaRankReward.GetTotals();
                        for (int i = 0; i < infos4.Count; i++)
                        {
                            DKArenaActivityRankRewardUIBaseData uiData = new DKArenaActivityRankRewardUIBaseData();
                            uiData.Data = infos4[i];
                            datas.Add(uiData);
                        }
                        break;
        }
        return datas;
    }

    /// <summary>
    /// Linear search returning the first entry of the type, or null.
    /// </summary>
    public RoundActivityData GetRoundData(ActivityBaseData.ActivityType type)
    {
        for (int i = 0; i < roundActivityData.Count; ++i)
        {
            if (roundActivityData[i].Type == type)
            {
                return roundActivityData[i];
            }
        }
        return null;
    }


    public bool HadTimeLimitActivity()
    {
        return GetRoundData(ActivityBaseData.ActivityType.TimeLimit) != null;
    }

    public bool HadAllianceActivity()
    {
        return GetRoundData(ActivityBaseData.ActivityType.AllianceActivity) != null;
    }
}
