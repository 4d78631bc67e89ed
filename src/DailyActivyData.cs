using System.Collections;
using UnityEngine;

/// <summary>
/// The player's progress today in one daily activity (a row {"uid", "activity_id", "progress",
/// "mtime"}): how many times it was done, and when it last moved. Points are earned at Score a
/// Value of progress, up to the activity's MaxScore.
/// </summary>
public class DailyActivyData : DB.BaseData
{
    public struct Params
    {
        public const string KEY = "user_daily_active";
        public const string UID = "uid";
        public const string ACTIVITY_ID = "activity_id";
        public const string PROGRESS = "progress";
        public const string MTIME = "mtime";
    }

    private int _activityId;
    private int _progress;
    private long _mtime;

    public int ActivityId
    {
        get { return _activityId; }
    }

    public int Progress
    {
        get { return _progress; }
    }

    /// <summary>
    /// When the progress last changed (server time).
    /// </summary>
    public long UpdateTime
    {
        get { return _mtime; }
    }

    /// <summary>
    /// The points earned so far: floor(Progress / Value * Score), capped at MaxScore.
    /// </summary>
    public int Point
    {
        get
        {
            DailyActivyInfo info = ConfigManager.inst.DB_DailyActivies.GetDailyActivyInfo(_activityId);
            if (info == null || info.Value <= 0)
                return 0;
            int point = Mathf.FloorToInt((float)_progress / (float)info.Value * info.Score);
            return point > info.MaxScore ? info.MaxScore : point;
        }
    }

    /// <summary>
    /// True once the activity has given all its points.
    /// </summary>
    public bool IsFinish
    {
        get
        {
            DailyActivyInfo info = ConfigManager.inst.DB_DailyActivies.GetDailyActivyInfo(_activityId);
            return info != null && Point >= info.MaxScore;
        }
    }

    public static int GetActivityId(Hashtable data)
    {
        int id = 0;
        DB.DatabaseTools.UpdateData(data, Params.ACTIVITY_ID, ref id);
        return id;
    }

    public bool Decode(Hashtable data, long updateTime)
    {
        if (data == null || !CheckAndResetUpdateTime(updateTime))
            return false;
        bool changed = false;
        changed |= DB.DatabaseTools.UpdateData(data, Params.ACTIVITY_ID, ref _activityId);
        changed |= DB.DatabaseTools.UpdateData(data, Params.PROGRESS, ref _progress);
        changed |= DB.DatabaseTools.UpdateData(data, Params.MTIME, ref _mtime);
        return changed;
    }
}
