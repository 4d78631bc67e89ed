using System.Collections;
using UnityEngine;

/// <summary>
/// One tier of a report's troops: the tier's title, then a row per troop with its name and
/// count ("Name" and "Count" under each copy of row).
/// </summary>
public class TierListComponent : ComponentRenderBase
{
    public UILabel tierLabel;
    public GameObject container;
    public GameObject row;

    public override void Init()
    {
        TierComponentData tierData = data as TierComponentData;
        if (tierData == null)
        {
            return;
        }
        if (tierLabel != null)
        {
            tierLabel.text = Utils.XLAT("id_" + tierData.tier);
        }
        if (tierData.list == null || container == null || row == null)
        {
            return;
        }
        foreach (DictionaryEntry entry in tierData.list)
        {
            string troopId = entry.Key.ToString();
            Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(troopId);
            GameObject go = NGUITools.AddChild(container, row);
            NGUITools.SetActive(go, true);
            go.transform.Find("Name").GetComponent<UILabel>().text = info != null ? Utils.XLAT(info.Troop_Name_LOC_ID) : troopId;
            go.transform.Find("Count").GetComponent<UILabel>().text = entry.Value == null ? "0" : Utils.FormatThousands(entry.Value.ToString());
        }
    }
}
