/*
 * Shows the combined benefits of a set of equipment and artifacts as one text row per property.
 * UpdateUI looks up each equipped item's property row for its bag type and enhance level, and each
 * artifact's config. Add sums their benefit values per property id into a sorted map, and each
 * total then becomes a row cloned from the template and laid out in the table. Rows are destroyed
 * on every rebuild and on hide, so showing the popup again never stacks old rows.
 */
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

/// <summary>
/// Sums what a lord's or a dragon knight's worn equipment (at its enhance level) and artifacts
/// give, one row a property, in property order.
/// </summary>
public class EquipmentEffectPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public BagType BagType;
        public List<InventoryItemData> AllInventoryItemData;
        public List<ArtifactData> AllArtifactData;
    }

    [SerializeField]
    private UITable _table;
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private EquipmentEffectDetailItem _itemTemplate;

    private readonly List<EquipmentEffectDetailItem> _items = new List<EquipmentEffectDetailItem>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI(orgParam as Parameter);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearItems();
    }

    public void OnCloseButtonClicked()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    private void UpdateUI(Parameter parameter)
    {
        ClearItems();
        if (parameter == null)
            return;
        // Keyed by property internal id; SortedDictionary yields the rows in ascending id order.
        SortedDictionary<int, float> totals = new SortedDictionary<int, float>();
        if (parameter.AllInventoryItemData != null)
        {
            for (int i = 0; i < parameter.AllInventoryItemData.Count; i++)
            {
                InventoryItemData item = parameter.AllInventoryItemData[i];
                // Items with no equipment, and pieces with no property row for their enhance
                // level, add nothing.
                if (item == null || item.equipment == null)
                    continue;
                ConfigEquipmentPropertyInfo property = ConfigManager.inst.GetEquipmentProperty(parameter.BagType).GetDataByEquipIDAndEnhanceLevel(item.equipment.internalId, item.enhanced);
                if (property != null && property.benefits != null)
                    Add(totals, property.benefits.GetBenefitsPairs());
            }
        }
        if (parameter.AllArtifactData != null)
        {
            for (int i = 0; i < parameter.AllArtifactData.Count; i++)
            {
                ArtifactInfo artifact = parameter.AllArtifactData[i] == null ? null : ConfigManager.inst.DB_Artifact.Get(parameter.AllArtifactData[i].ArtifactId);
                if (artifact != null)
                    Add(totals, artifact.GetArtifactBenefits());
            }
        }
        foreach (KeyValuePair<int, float> total in totals)
        {
            // Properties missing from the config are left out of the list.
            PropertyDefinition property = ConfigManager.inst.DB_Properties[total.Key];
            if (property == null)
                continue;
            GameObject go = NGUITools.AddChild(_table.gameObject, _itemTemplate.gameObject);
            go.SetActive(true);
            EquipmentEffectDetailItem item = go.GetComponent<EquipmentEffectDetailItem>();
            // Example: two pieces giving 0.1 and 0.2 of the same property appear as a single row
            // with its name and the display string of 0.3.
            item.SetData(property.Name + " " + property.ConvertToDisplayString(total.Value, true, true), Color.white);
            _items.Add(item);
        }
        // Positions are recomputed at once after the rows are added, then the scroll view is
        // reset.
        _table.repositionNow = true;
        _table.Reposition();
        _scrollView.ResetPosition();
    }

    private static void Add(SortedDictionary<int, float> totals, List<Benefits.BenefitValuePair> pairs)
    {
        if (pairs == null)
            return;
        for (int i = 0; i < pairs.Count; i++)
        {
            float value;
            // TryGetValue leaves value at 0 for a property not seen yet, so the first pair starts
            // a new total.
            totals.TryGetValue(pairs[i].internalID, out value);
            totals[pairs[i].internalID] = value + pairs[i].value;
        }
    }

    private void ClearItems()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i] != null)
                NGUITools.Destroy(_items[i].gameObject);
        }
        _items.Clear();
    }
}
