using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The "Requirements" cell of a config row (talents, legends, building glory): a table of the
/// required row's internal id (as text) to a value, e.g. {"20101": 1}: a talent that must be
/// owned, or a building level row that must be built.
/// </summary>
public class Requirements : ICustomParse
{
    public class RequireValuePair
    {
        public int internalID;
        public int value;

        public RequireValuePair(int internalID, int value)
        {
            this.internalID = internalID;
            this.value = value;
        }
    }

    public Dictionary<string, int> requires = new Dictionary<string, int>();

    public void Parse(object content)
    {
        requires.Clear();
        Hashtable table = content as Hashtable;
        if (table == null)
            return;
        foreach (DictionaryEntry entry in table)
        {
            double value = 0;
            if (entry.Value != null)
                double.TryParse(entry.Value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
            requires[entry.Key.ToString()] = (int)value;
        }
    }

    /// <summary>
    /// The requirements that name a building row of DB_Building, in the order of the table.
    /// </summary>
    public List<RequireValuePair> RequireBuildings()
    {
        List<RequireValuePair> result = new List<RequireValuePair>();
        foreach (KeyValuePair<string, int> kv in requires)
        {
            int internalID;
            if (int.TryParse(kv.Key, out internalID) && ConfigManager.inst.DB_Building.GetData(internalID) != null)
                result.Add(new RequireValuePair(internalID, kv.Value));
        }
        return result;
    }
}
