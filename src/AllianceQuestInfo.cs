/// <summary>
/// An alliance quest's row (alliance_quest.json, read by ConfigAllianceQuest): a quest whose
/// rewards include honor, alliance experience and fund, and that takes Duration_Time seconds.
/// </summary>
public class AllianceQuestInfo : QuestInfo
{
}
