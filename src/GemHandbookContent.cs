/*
 * Show first groups the slot type's gems by their handbook entry's sortId, then walks the category
 * table in its order and makes one group from the template for each category of this slot type
 * that has gems. Each group gets its sorted gem list and reports picks through OnItemSelected,
 * which clears the other groups and hides their detail panels. Hide and every Show tear down the
 * old groups, unhooking the handler first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gem handbook of one slot type: the gems of the gem table grouped by handbook category
/// (equipment_gem_handbook_sort, by priority; a gem's handbook_id names its handbook entry, whose
/// sort_id names the category), each group a row of cells, the gems in a group by handbook
/// priority and level. The first gem is picked at first; picking a gem in one group clears the
/// pick of the others.
/// </summary>
public class GemHandbookContent : MonoBehaviour
{
    public UITable table;
    public UIScrollView scrollView;
    public GemCategoryGroupRender groupTemplate;

    private readonly List<GemCategoryGroupRender> _groups = new List<GemCategoryGroupRender>();

    public void Show(GemConstant.SlotType slotType)
    {
        gameObject.SetActive(true);
        Clear();
        if (groupTemplate != null)
            groupTemplate.gameObject.SetActive(false);

        List<ConfigEquipmentGemInfo> gems = ConfigManager.inst.DB_EquipmentGem.GetDatasBySlotType(slotType);
        Dictionary<string, List<ConfigEquipmentGemInfo>> gemsBySort = new Dictionary<string, List<ConfigEquipmentGemInfo>>();
        for (int i = 0; i < gems.Count; i++)
        {
            EquipmentGemHandbookInfo handbook = ConfigManager.inst.DB_EquipmentGemHandbook.Get(gems[i].handbookId);
            // Gems with no handbook entry or an empty sortId appear in no group.
            if (handbook == null || string.IsNullOrEmpty(handbook.sortId))
                continue;
            List<ConfigEquipmentGemInfo> list;
            if (!gemsBySort.TryGetValue(handbook.sortId, out list))
            {
                list = new List<ConfigEquipmentGemInfo>();
                gemsBySort.Add(handbook.sortId, list);
            }
            list.Add(gems[i]);
        }

        List<EquipmentGemHandbookSortInfo> sorts = ConfigManager.inst.DB_EquipmentGemHandbookSort.GetDatas();
        for (int i = 0; i < sorts.Count; i++)
        {
            List<ConfigEquipmentGemInfo> list;
            // Categories of another slot type, and categories with no gems, are skipped.
            if (!IsOfSlotType(sorts[i], slotType) || !gemsBySort.TryGetValue(sorts[i].id, out list))
                continue;
            list.Sort(CompareGem);
            GameObject go = NGUITools.AddChild(table.gameObject, groupTemplate.gameObject);
            go.SetActive(true);
            GemCategoryGroupRender group = go.GetComponent<GemCategoryGroupRender>();
            group.OnItemSelected += OnItemSelected;
            _groups.Add(group);
            GemCategoryGroupRender.Parameter parameter = new GemCategoryGroupRender.Parameter();
            parameter.groupName = sorts[i].LocName;
            parameter.dataList = list;
            group.FeedData(parameter);
        }

        // Only the first group, when it has at least one cell, gets a default pick.
        if (_groups.Count > 0 && _groups[0].GetCompnents().Count > 0)
            _groups[0].SetFirstAsDefault();
        Reposition();
    }

    public void Hide()
    {
        Clear();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A category's slot_type names the slot type or gives its number.
    /// </summary>
    private static bool IsOfSlotType(EquipmentGemHandbookSortInfo sort, GemConstant.SlotType slotType)
    {
        // Either the enum's name or its integer value as text counts as a match.
        return sort.slotType == slotType.ToString() || sort.slotType == ((int)slotType).ToString();
    }

    private static int CompareGem(ConfigEquipmentGemInfo x, ConfigEquipmentGemInfo y)
    {
        EquipmentGemHandbookInfo hx = ConfigManager.inst.DB_EquipmentGemHandbook.Get(x.handbookId);
        EquipmentGemHandbookInfo hy = ConfigManager.inst.DB_EquipmentGemHandbook.Get(y.handbookId);
        // A gem without a handbook entry sorts with priority 0.
        int px = hx == null ? 0 : hx.priority;
        int py = hy == null ? 0 : hy.priority;
        if (px != py)
            return px.CompareTo(py);
        if (x.level != y.level)
            return x.level.CompareTo(y.level);
        // Lower priority first, then lower level, then lower internalId: at equal priority, levels
        // 2 and 1 put level 1 first.
        return x.internalId.CompareTo(y.internalId);
    }

    private void OnItemSelected(GemHandbookComponent selected)
    {
        for (int i = 0; i < _groups.Count; i++)
        {
            List<GemHandbookComponent> components = _groups[i].GetCompnents();
            // The group holding the picked cell is left as it is.
            if (components.Contains(selected))
                continue;
            for (int j = 0; j < components.Count; j++)
                components[j].Select = false;
            NGUITools.SetActive(_groups[i].detailedInfoRender.gameObject, false);
        }
        // Laid out again because hiding detail panels changes the groups' heights.
        Reposition();
    }

    private void Reposition()
    {
        if (table != null)
        {
            table.repositionNow = true;
            table.Reposition();
        }
        if (scrollView != null)
            scrollView.ResetPosition();
    }

    private void Clear()
    {
        for (int i = 0; i < _groups.Count; i++)
        {
            // Unhooked so a destroyed group cannot call back into this list.
            _groups[i].OnItemSelected -= OnItemSelected;
            _groups[i].ClearData();
            // Detached so the table no longer lays out a group that is only destroyed at the end
            // of the frame.
            _groups[i].transform.parent = null;
            Destroy(_groups[i].gameObject);
        }
        _groups.Clear();
    }
}
