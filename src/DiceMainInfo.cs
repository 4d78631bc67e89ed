/// <summary>
/// One reward of a dice event group (dice_main): an item (rewardId, number of it, rank for the
/// order) or, when isScore is 1, a number of score points.
/// </summary>
public class DiceMainInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "group_id")]
    public int groupId;
    [Config(Name = "is_score")]
    public int isScore;
    [Config(Name = "reward_id")]
    public int rewardId;
    [Config(Name = "number")]
    public int number;
    [Config(Name = "rank")]
    public int rank;

    public bool IsScore
    {
        get { return isScore == 1; }
    }
}
