using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The "Benefits" cell of a config row (equipment, gems, talents, artifacts, skills): a table of
/// property internal id (as text) to value, e.g. {"1012": 0.05}. Pairs whose value is not a
/// number are skipped.
/// </summary>
public class Benefits : ICustomParse
{
    /// <summary>
    /// Benefit type codes as the tables store them (e.g. a gem's gem_type).
    /// </summary>
    public static class BenefitType
    {
        public const int None = 0;
    }

    /// <summary>
    /// One benefit: the property's internal id, its value and its definition in DB_Properties
    /// (null when the property is unknown).
    /// </summary>
    public class BenefitValuePair
    {
        public int internalID;
        public float value;
        public PropertyDefinition propertyDefinition;

        public BenefitValuePair(int internalID, float value)
        {
            this.internalID = internalID;
            this.value = value;
            this.propertyDefinition = ConfigManager.inst.DB_Properties[internalID];
        }

        public PropertyDefinition.FormatType type
        {
            get { return propertyDefinition == null ? PropertyDefinition.FormatType.Invalid : propertyDefinition.Format; }
        }

        /// <summary>
        /// "Name value", the value formatted by its property, e.g. "Troop Attack +5%".
        /// </summary>
        public override string ToString()
        {
            if (propertyDefinition == null)
                return string.Format("{0} {1}", internalID, value);
            return string.Format("{0} {1}", propertyDefinition.Name, propertyDefinition.ConvertToDisplayString(value, false, true));
        }
    }

    public Dictionary<string, float> benefits = new Dictionary<string, float>();

    public void Parse(object content)
    {
        benefits.Clear();
        Hashtable table = content as Hashtable;
        if (table == null)
            return;
        foreach (DictionaryEntry entry in table)
        {
            if (entry.Value == null)
                continue;
            float value;
            if (!float.TryParse(entry.Value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                continue;
            benefits[entry.Key.ToString()] = value;
        }
    }

    /// <summary>
    /// The benefits as pairs, in the order of the table; keys that are not an int are left out.
    /// </summary>
    public List<BenefitValuePair> GetBenefitsPairs()
    {
        List<BenefitValuePair> pairs = new List<BenefitValuePair>();
        foreach (KeyValuePair<string, float> kv in benefits)
        {
            int internalID;
            if (int.TryParse(kv.Key, out internalID))
                pairs.Add(new BenefitValuePair(internalID, kv.Value));
        }
        return pairs;
    }
}
