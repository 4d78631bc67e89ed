using System.Collections;
using DB;

/// <summary>
/// An alliance quest of the player: a timed quest (a row of ConfigManager.DB_AllianceQuest)
/// that runs as a job once started and gives its rewards when claimed.
/// </summary>
public class TimerQuestData : BaseData
{
    public enum QuestStatus
    {
        STATUS_INACTIVE = 0,
        STATUS_ACTIVE = 1,
        STATUS_COMPLETED = 2,
        STATUS_COLLECTED = 3,
    }

    public static class Params
    {
        public const string KEY = "timer_quest";
        public const string QUEST_ID = "quest_id";
        public const string INTERNAL_ID = "internal_id";
        public const string JOB_ID = "job_id";
        public const string STATUS = "status";
    }

    public long questId;

    /// <summary>
    /// The quest's config row.
    /// </summary>
    public int internalId;

    /// <summary>
    /// The quest's job while it runs, 0 otherwise.
    /// </summary>
    public long jobId;

    public QuestStatus status;

    private BasePresent _present;

    private QuestRewardAgent _agent;

    /// <summary>
    /// The quest's progress for the UI (an AllianceQuestUIPresent), made on first use.
    /// </summary>
    public BasePresent Present
    {
        get
        {
            if (_present == null)
            {
                _present = BasePresent.Create(QuestData2.CATEGORY_ALLIANCE_QUEST, internalId, questId);
                _present.Data = PresentDataFactory.Instance.CreateData(PresentData.DataType.Quest, internalId, questId);
            }
            return _present;
        }
    }

    public QuestRewardAgent RewardAgent
    {
        get
        {
            if (_agent == null)
                _agent = new QuestRewardAgent(questId);
            return _agent;
        }
    }

    public bool Decode(Hashtable data, long updateTime)
    {
        if (!CheckAndResetUpdateTime(updateTime) || data == null)
            return false;
        bool ret = false;
        ret |= DatabaseTools.UpdateData(data, Params.QUEST_ID, ref questId);
        ret |= DatabaseTools.UpdateData(data, Params.INTERNAL_ID, ref internalId);
        ret |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
        ret |= DatabaseTools.UpdateData(data, Params.STATUS, ref status);
        return ret;
    }
}
