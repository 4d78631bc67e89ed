using DB;

/// <summary>
/// The progress of an alliance quest (TimerQuestData, by DataID): while the quest runs, the part
/// of its job done and the time left, with the speed-up bar shown; otherwise empty, or full once
/// the quest is done.
/// </summary>
public class AllianceQuestUIPresent : BasePresent
{
    private bool _needUpgradeBar;

    /// <summary>
    /// The quest runs, so its progress bar and speed-up are shown (as of the last Refresh).
    /// </summary>
    public bool NeedUpgardeBar
    {
        get { return _needUpgradeBar; }
    }

    public override void Refresh()
    {
        TimerQuestData quest = DBManager.inst.DB_Local_TimerQuest.Get(DataID);
        _needUpgradeBar = false;
        ProgressValue = 0f;
        ProgressContent = string.Empty;
        if (quest == null)
            return;
        if (quest.status == TimerQuestData.QuestStatus.STATUS_COMPLETED || quest.status == TimerQuestData.QuestStatus.STATUS_COLLECTED)
        {
            ProgressValue = 1f;
            return;
        }
        if (quest.status != TimerQuestData.QuestStatus.STATUS_ACTIVE)
            return;
        _needUpgradeBar = true;
        JobHandle job = JobManager.Instance.GetJob(quest.jobId);
        if (job == null)
            return;
        int duration = job.Duration();
        int left = job.LeftTime();
        if (left < 0)
            left = 0;
        ProgressValue = duration > 0 ? 1f - (float)left / duration : 1f;
        ProgressContent = Utils.FormatTime(left);
    }
}
