using System.Collections.Generic;

/// <summary>
/// A buff on a dragon knight battle combatant: the talent buff it comes from, and the benefits
/// it adds to the combatant's attributes, by benefit id, for its number of rounds.
/// </summary>
public class BattleBuff
{
    public int BuffId;

    public int Rounds;

    public Dictionary<string, float> Benefits = new Dictionary<string, float>();
}
