using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The "Materials" cell of an equipment scroll or property row: the items a forge or an enhance
/// uses up, as a table of item internal id (as text) to amount, e.g. {"30001": 5}.
/// </summary>
public class Materials : ICustomParse
{
    /// <summary>
    /// One material: the item's internal id and the amount needed.
    /// </summary>
    public class MaterialElement
    {
        public int internalID;
        public double amount;

        public MaterialElement(int internalID, double amount)
        {
            this.internalID = internalID;
            this.amount = amount;
        }
    }

    private List<MaterialElement> materials = new List<MaterialElement>();

    /// <summary>
    /// Pairs whose key is not an int or whose amount is not a number are skipped.
    /// </summary>
    public void Parse(object content)
    {
        materials.Clear();
        Hashtable table = content as Hashtable;
        if (table == null)
            return;
        foreach (DictionaryEntry entry in table)
        {
            int internalID;
            double amount;
            if (entry.Key == null || entry.Value == null || !int.TryParse(entry.Key.ToString(), out internalID))
                continue;
            if (!double.TryParse(entry.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
                continue;
            materials.Add(new MaterialElement(internalID, amount));
        }
    }

    /// <summary>
    /// The materials in the order of the table.
    /// </summary>
    public List<MaterialElement> GetMaterials()
    {
        return materials;
    }
}
