/// <summary>
/// Quest reward that can report whether it was collected, and can be claimed.
/// </summary>
public interface IQuestReward
{
    bool IsCollected();

    void Claim();
}
