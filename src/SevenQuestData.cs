using System.Collections;

/// <summary>
/// The state of a quest: in progress, done (its reward can be taken) or its reward taken.
/// </summary>
public enum QuestStatus
{
    Progress = 0,
    Finish = 1,
    Claimed = 2,
}

/// <summary>
/// The player's state in one quest of the seven-day event (a row {"uid", "quest_id", "status"}).
/// The quests stay open until the event's last day ends.
/// </summary>
public class SevenQuestData : DB.BaseData
{
    public struct Params
    {
        public const string KEY = "user_seven_days_quest";
        public const string UID = "uid";
        public const string QUEST_ID = "quest_id";
        public const string STATUS = "status";
    }

    private int _questId;
    private int _status;

    public int QuestId
    {
        get { return _questId; }
    }

    public int Status
    {
        get { return _status; }
    }

    public bool IsFinish
    {
        get { return _status == (int)QuestStatus.Finish; }
    }

    public bool IsClaim
    {
        get { return _status == (int)QuestStatus.Claimed; }
    }

    public bool IsExpired
    {
        get
        {
            DB.SevenDaysDB days = DB.DBManager.inst.DB_SevenDays;
            SevenDaysData lastDay = days.GetSevenDaysData(days.TotalDays);
            return lastDay != null && lastDay.IsExpired;
        }
    }

    /// <summary>
    /// The event day the quest belongs to, from its config row.
    /// </summary>
    public int Day
    {
        get
        {
            SevenDayQuestInfo info = ConfigManager.inst.SevenDayQuests.GetData(_questId);
            return info != null ? info.Day : 0;
        }
    }

    public static int GetQuestId(Hashtable data)
    {
        int id = 0;
        DB.DatabaseTools.UpdateData(data, Params.QUEST_ID, ref id);
        return id;
    }

    public bool Decode(Hashtable data, long updateTime)
    {
        if (data == null || !CheckAndResetUpdateTime(updateTime))
            return false;
        bool changed = false;
        changed |= DB.DatabaseTools.UpdateData(data, Params.QUEST_ID, ref _questId);
        changed |= DB.DatabaseTools.UpdateData(data, Params.STATUS, ref _status);
        return changed;
    }
}
