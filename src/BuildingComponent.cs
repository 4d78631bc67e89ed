/*
 * Renders a hashtable of benefit values as a label table with two entries per row. Init parses
 * each value as a float, maps each short key to a long ID through DB_Local_Benefit, and sorts the
 * entries by that property's Priority. It then adds a new table under parent and creates one row
 * prefab for each pair of entries. When the count is odd, the second key and value of the last row
 * are hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class BuildingComponent : ComponentRenderBase {
    /// <summary>
    /// Holds one hashtable entry, with the key as text and the value parsed to float.
    /// </summary>
    private class BuildingElement
    {
        public string key;
        public float value;
        public BuildingElement(string key, float value)
        {
            this.key = key;
            this.value = value;
        }
    }
    public GameObject parent;
    public GameObject element;
    public GameObject container;

    public override void Init()
    {
        base.Init();
        BuildingComponentData buildingComponentData = base.data as BuildingComponentData;
        if (buildingComponentData == null)
        {
            return;
        }
        // Get the data
        Hashtable hashtable = buildingComponentData.buildingTable;
        List<BuildingElement> rows = new List<BuildingElement>();
        if (rows == null)
        {
            return;
        }

        // Load the data
        foreach (DictionaryEntry entry in hashtable)
        {
            // Each value is turned into text and then parsed, so both 12 and "0.5" are accepted;
            // text that is not a number makes float.Parse throw.
            rows.Add(new BuildingElement(entry.Key.ToString(), float.Parse(entry.Value.ToString())));
        }
        rows.Sort((BuildingElement x,BuildingElement y) =>
            {
                // Keys are short IDs, so each is mapped to its long ID before the DB_Properties
                // lookup that supplies Priority.
                string xLongId = DBManager.inst.DB_Local_Benefit.GetLongID(x.key);
                string yLongId = DBManager.inst.DB_Local_Benefit.GetLongID(y.key);

                PropertyDefinition xProp = ConfigManager.inst.DB_Properties[xLongId];
                PropertyDefinition yProp = ConfigManager.inst.DB_Properties[yLongId];
                return xProp.Priority.CompareTo(yProp.Priority);
            });
        // Create the display objects
        GameObject table = NGUITools.AddChild(this.parent, this.container);
        // The step is two, so row i shows entries i and i+1; with 5 entries rows are built for i =
        // 0, 2 and 4, and the third row holds only key0 and value0.
        for (int i = 0; i < rows.Count; i += 2)
        {
            GameObject element = NGUITools.AddChild(table, this.element);
            string longKey = DBManager.inst.DB_Local_Benefit.GetLongID(rows[i].key);
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[longKey];
            element.transform.Find("key0").GetComponent<UILabel>().text = prop.Name;
            
            element.transform.Find("value0").GetComponent<UILabel>().text = prop.ConvertToDisplayString(rows[i].value);

            if (i + 1 < rows.Count)
            {
                string longKey1 = DBManager.inst.DB_Local_Benefit.GetLongID(rows[i + 1].key);
                PropertyDefinition prop1 = ConfigManager.inst.DB_Properties[longKey1];
                element.transform.Find("key1").GetComponent<UILabel>().text = prop1.Name;
                element.transform.Find("value1").GetComponent<UILabel>().text = prop1.ConvertToDisplayString(rows[i + 1].value);
            }
            else
            {
                element.transform.Find("key1").gameObject.SetActive(false);
                element.transform.Find("value1").gameObject.SetActive(false);
            }
        }
        // Lays the rows out once they have all been added.
        table.GetComponent<TableContainer>().ResetPosition();
    }
}
