/// <summary>
/// The rewards of a trial's battle (a row of merlin_trials_rewards.json): items and the trial
/// score it gives.
/// </summary>
public class MerlinTrialsRewardsInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "score")]
    public int score;

    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward rewards;
}
