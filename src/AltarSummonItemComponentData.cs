/// <summary>
/// Holds the reward id that one orbit slot displays.
/// </summary>
public class AltarSummonItemComponentData : IComponentData
{
    public int rewardId;
}
