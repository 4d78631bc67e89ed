using System.Collections;

/// <summary>
/// The troops of one tier in a report: the tier key (such as "t3") and {troop id: count}.
/// </summary>
public class TierComponentData : IComponentData
{
    public string tier;
    public Hashtable list;

    public TierComponentData(string tier, Hashtable list)
    {
        this.tier = tier;
        this.list = list;
    }
}
