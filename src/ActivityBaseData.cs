/*
 * Holds the fields shared by server activity data: a type, start and end timestamps and an
 * activity id. Decode fills the three numbers from a Hashtable by string key; the type is not
 * decoded and is set through the Type property. IsEmpty, IsStart and RemainTime read the times
 * back, the last two against NetServerTime.inst.ServerTimestamp, and subclasses can use AddDict
 * and AddList to gather positive, unique entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 服务器传来的数据
/// </summary>
public class ActivityBaseData
{
    #region ActivityType、Params
    /// <summary>
    /// 活动类型
    /// </summary>
    public enum ActivityType
    {
        None = 0,

        /// <summary>
        /// 期间限定
        /// </summary>
        [Hash("time_limit")]
        TimeLimit = 1,

        /// <summary>
        /// 联盟首领
        /// </summary>
        [Hash("alliance_boss")]
        AllianceBoss = 2,

        /// <summary>
        /// 联盟活动
        /// </summary>
        [Hash("alliance_score")]
        AllianceActivity = 3,

        /// <summary>
        /// 节日
        /// </summary>
        [Hash("activity_holiday")]
        Festival = 4,

        /// <summary>
        /// 勇者
        /// </summary>
        [Hash("activity_knight")]
        Knight = 5,

        /// <summary>
        /// 个人活动（目前仅有每日一课）
        /// </summary>
        [Hash("activity_single")]
        Personal = 6,
        /// <summary>
        /// 世界boss
        /// </summary>
        [Hash("server_boss")]
        WorldBoss = 7,
        [Hash("dk_arena")]
        DKArena = 8, 
    }

    /// <summary>
    /// 该结构专门用于存储DataType到Key的映射（避免反复使用StrintKey）
    /// </summary>
    private struct Params
    {
        /// <summary>
        /// 活动开始时间（时间戳）
        /// </summary>
        public const string START_TIME = "start_time";
        /// <summary>
        /// 活动结束时间（时间戳）
        /// </summary>
        public const string END_TIME = "end_time";
        /// <summary>
        /// 活动id
        /// </summary>
        public const string ACTIVITY_MAIN_ID = "activity_id";
    }
    #endregion

    private ActivityType _type = ActivityType.None;
    private long _startTime = 0;
    private long _endTime = 0;
    private int _activityId = 0;
    #region property
    /// <summary>
    /// 活动类型
    /// </summary>
    public virtual ActivityType Type { get { return _type; } set { _type = value; } }

    /// <summary>
    /// 解码Action数据
    /// </summary>
    public virtual void Decode(Hashtable source)
    {
        // A null table, or a key that is missing or maps to null, leaves the matching field
        // unchanged.
        if (source == null) return;
        string tempStr = string.Empty;
        if (source.ContainsKey(Params.START_TIME) && source[Params.START_TIME] != null)
        {
            tempStr = source[Params.START_TIME].ToString();
            // TryParse writes 0 on failure, so a value such as "abc" resets _startTime to 0 and
            // IsEmpty turns true.
            long.TryParse(tempStr , out _startTime);
        }

        if (source.ContainsKey(Params.END_TIME) && source[Params.END_TIME] != null)
        {
            tempStr = source[Params.END_TIME].ToString();
            long.TryParse(tempStr, out _endTime);
        }
        if (source.ContainsKey(Params.ACTIVITY_MAIN_ID) && source[Params.ACTIVITY_MAIN_ID] != null)
        {
            tempStr = source[Params.ACTIVITY_MAIN_ID].ToString();
            int.TryParse(tempStr, out _activityId);
        }


    }

    /// <summary>
    /// 是否为空（经常有[]到这里）
    /// </summary>
    public virtual bool IsEmpty()
    {
        return _startTime <= 0 || _endTime <= 0;
    }

    #endregion

    public int StartTime
    {
        get { return (int)_startTime; }
    }

    public int EndTime
    {
        get { return (int)_endTime; }
    }

    /// <summary>
    /// 获取活动Id
    /// </summary>
    public virtual int ActivityId
    {
        get { return _activityId; }
    }

    protected void AddDict(Dictionary<int,int> souces , int key , int value)
    {
        // Ignores keys or values of zero or below and keeps the first value for a repeated key,
        // where Dictionary.Add would throw.
        if (key <= 0 || value <= 0) return;
        if (souces.ContainsKey(key)) return;
        souces.Add(key, value);
    }

    protected void AddList(List<int> souces, int value)
    {
        // Skips zero, negative and already listed values, keeping the list positive and free of
        // duplicates.
        if (value <= 0) return;
        if (souces.Contains(value)) return;
        souces.Add(value);
    }

    public bool IsStart()
    {
        // Start is inclusive and end exclusive: with start 100 and end 200, time 100 counts as
        // started and time 200 does not.
        return _startTime <= NetServerTime.inst.ServerTimestamp && _endTime > NetServerTime.inst.ServerTimestamp;
    }

    public virtual int RemainTime
    {
        get
        {
            // With start 100 and end 200, time 150 gives 50 left to the end and time 40 gives 60
            // to the start; after the end, time 250 takes the start branch and gives -150.
            if (IsStart())
                return EndTime - NetServerTime.inst.ServerTimestamp;
            else
                return StartTime - NetServerTime.inst.ServerTimestamp;
        }
    }
}
