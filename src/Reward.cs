using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The "Rewards" cell of a config row (packages, ranks, bosses, levels, ...): a table of item
/// internal id (as text) to count, e.g. {"10011": 2, "10020": 1}. Pairs whose count is not a
/// whole number are skipped.
/// </summary>
public class Reward : ICustomParse
{
    /// <summary>
    /// One reward: the item's internal id and how many of it.
    /// </summary>
    public class RewardsValuePair
    {
        public int internalID;
        public int value;

        public RewardsValuePair(int internalID, int value)
        {
            this.internalID = internalID;
            this.value = value;
        }
    }

    public Dictionary<string, int> rewards = new Dictionary<string, int>();

    public void Parse(object content)
    {
        rewards.Clear();
        Hashtable table = content as Hashtable;
        if (table == null)
            return;
        foreach (DictionaryEntry entry in table)
        {
            if (entry.Value == null)
                continue;
            double count;
            if (!double.TryParse(entry.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out count))
                continue;
            rewards[entry.Key.ToString()] = (int)count;
        }
    }

    /// <summary>
    /// The rewards as pairs, in the order of the table, as a new list the caller may sort or add
    /// to; keys that are not an int are left out.
    /// </summary>
    public List<RewardsValuePair> GetRewards()
    {
        List<RewardsValuePair> pairs = new List<RewardsValuePair>();
        foreach (KeyValuePair<string, int> kv in rewards)
        {
            int internalID;
            if (int.TryParse(kv.Key, out internalID))
                pairs.Add(new RewardsValuePair(internalID, kv.Value));
        }
        return pairs;
    }
}
