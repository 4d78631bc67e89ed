using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's current achievement of one achievement group (a row {"uid", "achievement_id",
/// "state"}): in progress, complete (its reward can be claimed) or claimed. Each group's
/// achievements are its stars, in config order; claiming one moves the group on to the next.
/// </summary>
public class AchievementData : DB.BaseData
{
    public struct Params
    {
        public const string KEY = "user_achievement";
        public const string UID = "uid";
        public const string ACHIEVEMENT_ID = "achievement_id";
        public const string STATE = "state";
    }

    public const int STATE_PROGRESS = 0;
    public const int STATE_COMPLETE = 1;
    public const int STATE_CLAIM = 2;

    private int _achievementId;
    private int _state;
    private BasePresent _present;

    public int AchievementId
    {
        get { return _achievementId; }
    }

    public int State
    {
        get { return _state; }
    }

    public bool IsClaim
    {
        get { return _state == STATE_CLAIM; }
    }

    public AchievementInfo Info
    {
        get { return ConfigManager.inst.DB_Achievement.GetData(_achievementId); }
    }

    public int GroupId
    {
        get
        {
            AchievementInfo info = Info;
            return info != null ? info.GroupID : -1;
        }
    }

    /// <summary>
    /// The number of achievements of the group.
    /// </summary>
    public int MaxStarCount
    {
        get
        {
            List<AchievementInfo> infos = ConfigManager.inst.DB_Achievement.GetAchievementInfos(GroupId);
            return infos != null ? infos.Count : 0;
        }
    }

    /// <summary>
    /// The achievements of the group done before this one (those before it in config order), or
    /// all of them once this one is claimed.
    /// </summary>
    public int CurrentStarCount
    {
        get
        {
            List<AchievementInfo> infos = ConfigManager.inst.DB_Achievement.GetAchievementInfos(GroupId);
            if (infos == null)
                return 0;
            if (IsClaim)
                return infos.Count;
            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i].internalId == _achievementId)
                    return i;
            }
            return 0;
        }
    }

    /// <summary>
    /// The progress of the achievement, read afresh on each access.
    /// </summary>
    public BasePresent Present
    {
        get
        {
            if (_present == null && Info != null)
                _present = Utils.GetBasePresentByID(_achievementId);
            if (_present != null)
                _present.Refresh();
            return _present;
        }
    }

    /// <summary>
    /// The sort rank of a state, lowest first: complete (to claim), then in progress, then claimed.
    /// </summary>
    public int GetAchievementPriority(int state)
    {
        switch (state)
        {
            case STATE_COMPLETE:
                return 0;
            case STATE_CLAIM:
                return 2;
            default:
                return 1;
        }
    }

    public static int GetAchievementId(Hashtable data)
    {
        int id = 0;
        DB.DatabaseTools.UpdateData(data, Params.ACHIEVEMENT_ID, ref id);
        return id;
    }

    public bool Decode(Hashtable data, long updateTime)
    {
        if (data == null || !CheckAndResetUpdateTime(updateTime))
            return false;
        bool changed = false;
        if (DB.DatabaseTools.UpdateData(data, Params.ACHIEVEMENT_ID, ref _achievementId))
        {
            _present = null;
            changed = true;
        }
        changed |= DB.DatabaseTools.UpdateData(data, Params.STATE, ref _state);
        return changed;
    }
}
