using System.Collections;
using UnityEngine;

/// <summary>
/// Lists the benefits of a report section (research, equipment, lord talents) as rows under
/// parent: each row a copy of row with the benefit's name in "Benefit" and its value in "Value".
/// The report gives benefits as {short benefit id: value}.
/// </summary>
public abstract class BenefitRowsComponent : ComponentRenderBase
{
    public GameObject parent;
    public GameObject row;

    protected void ShowBenefits(Hashtable benefits)
    {
        if (benefits == null || parent == null || row == null)
        {
            return;
        }
        foreach (DictionaryEntry entry in benefits)
        {
            float value;
            if (entry.Value == null || !float.TryParse(entry.Value.ToString(), out value))
            {
                continue;
            }
            string longId = DB.DBManager.inst.DB_Local_Benefit.GetLongID(entry.Key.ToString());
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[longId];
            if (prop == null)
            {
                continue;
            }
            GameObject go = NGUITools.AddChild(parent, row);
            NGUITools.SetActive(go, true);
            go.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            go.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(value, Mathf.Abs(value) > float.Epsilon, true);
        }
    }
}
