/// <summary>
/// Config row holding an id and a Rewards column custom-parsed as Reward.
/// </summary>
public class VerificationRewardInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;
}
