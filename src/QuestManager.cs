using System;
using System.Collections;
using DB;

/// <summary>
/// The player's alliance quests (DBManager.DB_Local_TimerQuest) as they are started and claimed:
/// one runs at a time, and the quest list is told when one starts or ends.
/// </summary>
public class QuestManager
{
    /// <summary>
    /// Raised with the id of the quest that started.
    /// </summary>
    public event Action<long> OnAllianceQuestStart;

    /// <summary>
    /// Raised with the id of the quest still running (-1 when none) once a quest is claimed.
    /// </summary>
    public event Action<long> OnAllianceQuestEnd;

    /// <summary>
    /// The alliance quest running now, -1 when none.
    /// </summary>
    public long GetStartingAllianceQuest()
    {
        LocalTimerQuestDB quests = DBManager.inst.DB_Local_TimerQuest;
        foreach (long questId in quests.GetTotalQuests())
        {
            TimerQuestData quest = quests.Get(questId);
            if (quest.status == TimerQuestData.QuestStatus.STATUS_ACTIVE)
                return questId;
        }
        return -1;
    }

    /// <summary>
    /// The server started the quest ("Quest:startTimerQuest").
    /// </summary>
    public void Public_StartAllianceQuest(long questId)
    {
        if (OnAllianceQuestStart != null)
            OnAllianceQuestStart(questId);
    }

    /// <summary>
    /// Collects the rewards of a finished alliance quest.
    /// </summary>
    public void ClaimQuest(long questId)
    {
        MessageHub.inst.GetPortByAction(PortType.QUEST_CLAIM_TIMED).SendRequest(Utils.Hash("quest_id", questId), (ret, data) =>
        {
            if (ret)
            {
                DBManager.inst.DB_Local_TimerQuest.UpdateDatas(data, NetServerTime.inst.ServerTimestamp);
                if (OnAllianceQuestEnd != null)
                    OnAllianceQuestEnd(GetStartingAllianceQuest());
            }
        }, true);
    }
}
