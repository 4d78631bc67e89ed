/*
 * Draws one injured player's row, with a collapsed view and an expanded view. The expanded part
 * holds a grid of wounded-unit entries that are built the first time they are needed. Layout runs
 * as a chain: the grid's reposition triggers the row's table reposition, which in turn calls the
 * onChanged callback from the parent dialog. This way a change in row height reaches the outer
 * table.
 */
using System;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class AllianceHospitalDetailRenderer : MonoBehaviour
{
    public GameObject m_UnitPrefab;
    public UITexture m_PlayerIcon;
    public UILabel m_Ranking;
    public UILabel m_PlayerName;
    public UILabel m_TroopCount;
    public UITable m_Table;
    public UIGrid m_Grid;
    public GameObject m_Collapsed;
    public GameObject m_Expanded;

    /// <summary>
    /// Keys are unit ids, which are passed on to the wounded entries. The total in each value is
    /// summed for the row's count.
    /// </summary>
    private Dictionary<string, AllianceHospitalHealingData> m_InjuredTroops;
    private UserData m_UserData;
    private int m_Rank;
    /// <summary>
    /// Starts false, so a fresh row shows its collapsed view. OnClicked flips it.
    /// </summary>
    private bool m_IsExpand;
    private Action m_OnChanged;
    
    private List<AllianceHospitalWoundedRenderer> m_WoundedList = new List<AllianceHospitalWoundedRenderer>();
    
    public void SetData(UserData userData, Dictionary<string, AllianceHospitalHealingData> injuredTroops, int ranking, Action onChanged)
    {
        m_UserData = userData;
        m_InjuredTroops = injuredTroops;
        m_Rank = ranking;
        m_OnChanged = onChanged;
        
        // Order matters: UpdateTroops builds the entries and starts the layout chain last, so the
        // parent hears about the change only after the row's content is set.
        UpdateCommon();
        UpdateExpand();
        UpdateTroops();
    }
    
    public void OnClicked()
    {
        // Each click toggles the view and reruns the layout chain. The entries are not rebuilt,
        // because InitOnce returns once any exist.
        m_IsExpand = !m_IsExpand;
        
        UpdateExpand();
        UpdateTroops();
    }
    
    private void UpdateExpand()
    {
        m_Collapsed.SetActive(!m_IsExpand);
        m_Expanded.SetActive(m_IsExpand);
    }
    
    private void UpdateCommon()
    {
        CustomIconLoader.Instance.requestCustomIcon(m_PlayerIcon, m_UserData.PortraitIconPath, m_UserData.Icon);
        m_Ranking.text = m_Rank.ToString();
        m_PlayerName.text = m_UserData.userName;
        m_TroopCount.text = GetInjuredTroopCount().ToString();
    }
    
    private long GetInjuredTroopCount()
    {
        // Accumulates in a long over every entry's total. For example, totals 120 and 30 give 150,
        // and an empty dictionary gives 0.
        var count = 0L;
        var enumerator = m_InjuredTroops.GetEnumerator();
        while (enumerator.MoveNext())
        {
            count += enumerator.Current.Value.total;
        }

        return count;
    }
    
    private void UpdateTroops()
    {
        InitOnce();
        // The callbacks are assigned rather than added, so repeated calls replace them instead of
        // stacking handlers.
        m_Grid.sorting = UIGrid.Sorting.Custom;
		m_Grid.onCustomSort = (Compare);
        m_Grid.onReposition = OnGridPosition;
		m_Grid.Reposition();
    }
    
    /// <summary>
    /// Sorts higher tiers first; within the same tier, entries are ordered by ascending Priority.
    /// For example, with x at tier 1 and y at tier 3 it returns 1, so x goes after y.
    /// </summary>
    private static int Compare(Transform x, Transform y)
	{
		var wa = x.GetComponent<AllianceHospitalWoundedRenderer>();
		var wb = y.GetComponent<AllianceHospitalWoundedRenderer>();
        var ua = wa.Unit;
        var ub = wb.Unit;
		if (ua.Troop_Tier == ub.Troop_Tier)
		{
            return ua.Priority.CompareTo(ub.Priority);
		}
		else
		{
            return ua.Troop_Tier < ub.Troop_Tier ? 1 : -1;
		}
	}
    
    private void OnGridPosition()
    {
        // Set just before Reposition so the table's completion chains on to OnTablePosition, which
        // informs the parent.
        m_Table.onReposition = OnTablePosition; 
        m_Table.Reposition();
    }
    
    private void OnTablePosition()
    {
        if (m_OnChanged != null)
            m_OnChanged();
    }
    
    private void InitOnce()
    {
        // The non-empty list acts as the built flag. If the dictionary is empty nothing is
        // created, and the check simply passes again on later calls.
        if (m_WoundedList.Count > 0)
            return;
        var enumerator = m_InjuredTroops.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var go = Instantiate(m_UnitPrefab);
            go.SetActive(true);
            go.transform.parent = m_Grid.transform;
            go.transform.localScale = Vector3.one;
            var renderer = go.GetComponent<AllianceHospitalWoundedRenderer>();
            renderer.SetData(enumerator.Current.Key, enumerator.Current.Value);
            m_WoundedList.Add(renderer);
        }
    }
}
