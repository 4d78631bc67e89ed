/*
 * Panel for feeding other legends' XP into one target legend. ResetUI fills a scrolling grid of
 * candidate LegendDevourSlot objects from the player's legends, while a fixed array of devour
 * slots holds the chosen ones. Clicking a candidate moves it into the first empty devour slot, and
 * clicking a devour slot moves it back. GetGain sums the chosen XP, and selection stops once that
 * sum covers the room left below the maximum points. OnDevourLegend sends the chosen ids after a
 * confirmation popup and then rebuilds everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class LegendDevourDialog : MonoBehaviour
{
    public GameObject                   m_LegendDevourPrefab;
    public LegendExpWindow              m_ExpWindow;
    public LegendDevourSlot[]           m_DevourSlots;
    public UIGrid                       m_Grid;
    public UIScrollView                 m_ScrollView;
    public UIButton                     m_AutoSelectButton;
    public UIButton                     m_DevourButton;

    private DB.LegendData               m_LegendData;
    /// <summary>
    /// Candidate entries, each a child of m_Grid; entries are destroyed as they move into devour
    /// slots and re-created when they move back.
    /// </summary>
    private List<LegendDevourSlot>      m_LegendList = new List<LegendDevourSlot>();

    public void Show(DB.LegendData legendData)
    {
        // Must run before the other handlers, since they all read m_LegendData.
        gameObject.SetActive(true);
        m_LegendData = legendData;
        ResetUI();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnDevourLegend()
    {
        Hashtable ht = new Hashtable();
        ht["uid"] = PlayerData.inst.uid;
        ht["legend_id"] = m_LegendData.LegendID;
        ArrayList ary = new ArrayList();
        // Ids of the filled devour slots are collected in slot order, and empty slots are skipped.
        ht["devoured_legends"] = ary;
        for (int i = 0; i < m_DevourSlots.Length; ++i)
        {
            LegendDevourSlot slot = m_DevourSlots[i];
            DB.LegendData legendData = slot.GetLegendData();
            if (legendData != null)
            {
                ary.Add(legendData.LegendID);
            }
        }

        DevourLegendPopup.Parameter p = new DevourLegendPopup.Parameter();
        // The request is sent only when the popup's okay callback runs; its response callback
        // rebuilds the list and empties the slots.
        p.OkayCallback = () =>
        {
            MessageHub.inst.GetPortByAction("Legend:devour").SendRequest(ht, (bool ret, object data) =>
            {
                ResetUI();
                //吞噬成功
                UIManager.inst.toast.Show(string.Format(Utils.XLAT("toast_devourlegend_success"), Utils.XLAT("hero_altar_uppercase_hero")));
            }, true);
        };
        UIManager.inst.OpenPopup("DevourLegendPopup", p);
    }

    public void OnAutoSelect()
    {
        // Room left below the maximum points.
        int expNeed = ConfigManager.inst.DB_LegendPoint.GetLegenMaxPoint() - (int)m_LegendData.Xp;
        m_LegendList.Sort(CompareSlot);
        // j stays 0 because each placed candidate is removed from m_LegendList, so the next one
        // moves to index 0. For example, with need 500 and candidates at 200, 200 and 300, three
        // slots fill before gain 700 stops the loop; the check runs before each fill, so gain can
        // overshoot.
        for (int i = 0, j = 0; i < m_DevourSlots.Length && j < m_LegendList.Count; ++i)
        {
            int gain = GetGain();
            if (expNeed <= gain)
            {
                break;
            }

            LegendDevourSlot slot = m_DevourSlots[i];
            if (slot.GetLegendData() == null)
            {
                DB.LegendData legendData = m_LegendList[j].GetLegendData();
                RemoveLegendFromList(legendData);
                slot.SetData(legendData, OnDevourSlotClicked);
            }
        }

        UpdateExpWidgets();
    }

    /// <summary>
    /// Adapts CompareLegends to slots so List.Sort orders candidates like the grid.
    /// </summary>
    private static int CompareSlot(LegendDevourSlot a, LegendDevourSlot b)
    {
        DB.LegendData x = a.GetLegendData();
        DB.LegendData y = b.GetLegendData();
        return CompareLegends(x, y);
    }

    private void ResetUI()
    {
        UpdateLegendList();
        m_ExpWindow.SetData(m_LegendData);
        for (int i = 0; i < m_DevourSlots.Length; ++i)
        {
            LegendDevourSlot slot = m_DevourSlots[i];
            slot.SetData(null, OnDevourSlotClicked);
        }
        int don = ConfigManager.inst.DB_LegendPoint.GetLegenMaxPoint() - (int)m_LegendData.Xp;
        // Devour stays disabled until a slot is filled, and auto-select needs both room and
        // candidates.
        m_AutoSelectButton.isEnabled = don > 0 && m_LegendList.Count > 0;
        m_DevourButton.isEnabled = false;
    }

    private void UpdateExpWidgets()
    {
        int nextLevelXP = 0;
        int level = ConfigManager.inst.DB_LegendPoint.GetLegendLevelByXP(m_LegendData.Xp, out nextLevelXP);
        int gain = GetGain();
        m_ExpWindow.SetExpText((int)m_LegendData.Xp, nextLevelXP, gain);
        int don = ConfigManager.inst.DB_LegendPoint.GetLegenMaxPoint() - (int)m_LegendData.Xp;
        // Auto-select stays enabled only while the room left exceeds the chosen gain and
        // candidates remain.
        m_AutoSelectButton.isEnabled = don > gain && m_LegendList.Count > 0;
        // Devour is disabled at max level or when nothing is chosen.
        m_DevourButton.isEnabled = level != ConfigManager.inst.DB_LegendPoint.GetLegendMaxLevel() && gain > 0;
    }

    private int GetGain()
    {
        int gain = 0;
        for (int i = 0; i < m_DevourSlots.Length; ++i)
        {
            LegendDevourSlot slot = m_DevourSlots[i];
            DB.LegendData legendData = slot.GetLegendData();
            if (legendData != null)
            {
                gain += (int)legendData.Xp;
            }
        }
        return gain;
    }

    private void ClearLegendList()
    {
        // Detaching before Destroy takes the entry out of the grid at once, because Destroy takes
        // effect at the end of the frame.
        for (int i = m_LegendList.Count, j = 0; j < i; ++j)
        {
            LegendDevourSlot item = m_LegendList[j];
            item.transform.parent = null;
            Destroy(item.gameObject);
        }
        m_LegendList.Clear();
    }

    private LegendDevourSlot CreateLegendSlot()
    {
        GameObject go = GameObject.Instantiate(m_LegendDevourPrefab) as GameObject;
        go.SetActive(true);
        // Passing false keeps the prefab's local transform values relative to the grid.
        go.transform.SetParent(m_Grid.transform, false);
        return go.GetComponent<LegendDevourSlot>();
    }

    private void UpdateLegendList()
    {
        ClearLegendList();
        List<DB.LegendData> list = DB.DBManager.inst.DB_Legend.GetCurrentLegend(0);
        for (int i = list.Count, j = 0; j < i; ++j)
        {
            DB.LegendData item = list[j];
            // The target itself, matched by reference, and legends with no XP are left out.
            if (m_LegendData != item && item.Xp > 0)
            {
                LegendDevourSlot slot = CreateLegendSlot();
                slot.SetData(item, OnSelectSlotClicked);
                m_LegendList.Add(slot);
            }
        }
        // A custom sort makes the grid show CompareLegends order; the list itself is sorted only
        // in OnAutoSelect.
        m_Grid.sorting = UIGrid.Sorting.Custom;
        m_Grid.onCustomSort = Compare;
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    /// <summary>
    /// Orders by level, then power, then config priority, all ascending, so the lowest legends come
    /// first.
    /// </summary>
    private static int CompareLegends(DB.LegendData h0, DB.LegendData h1)
    {
        long vl = h0.Level - h1.Level;
        if (vl != 0)
        {
            return (int)vl;
        }
        long vp = h0.Power - h1.Power;
        if (vp != 0)
        {
            return (int)vp;
        }
        LegendInfo linfo0 = ConfigManager.inst.DB_Legend.GetLegendInfo(h0.LegendID);
        LegendInfo linfo1 = ConfigManager.inst.DB_Legend.GetLegendInfo(h1.LegendID);
        return linfo0.priority - linfo1.priority;
    }

    private static int Compare(Transform x, Transform y)
    {
        LegendDevourSlot a = x.GetComponent<LegendDevourSlot>();
        LegendDevourSlot b = y.GetComponent<LegendDevourSlot>();
        DB.LegendData h0 = a.GetLegendData();
        DB.LegendData h1 = b.GetLegendData();

        return CompareLegends(h0, h1);
    }

    private void OnDevourSlotClicked(DB.LegendData legendData)
    {
        // A click on an empty devour slot passes null and is ignored.
        if (legendData != null)
        {
            for (int i = 0; i < m_DevourSlots.Length; ++i)
            {
                LegendDevourSlot slot = m_DevourSlots[i];
                if (legendData == slot.GetLegendData())
                {
                    // Later slots shift down one so filled slots stay packed at the front: [A,B,C]
                    // with A clicked becomes [B,C,empty].
                    int iMax = m_DevourSlots.Length - 1;
                    for (int j = i; j < iMax; ++j)
                    {
                        LegendDevourSlot next = m_DevourSlots[j + 1];
                        m_DevourSlots[j].SetData(next.GetLegendData(), OnDevourSlotClicked);
                    }
                    m_DevourSlots[iMax].SetData(null, OnDevourSlotClicked);

                    // move current legend data to list
                    LegendDevourSlot legendSlot = CreateLegendSlot();
                    legendSlot.SetData(legendData, OnSelectSlotClicked);
                    m_LegendList.Add(legendSlot);
                    m_Grid.Reposition();
                    break;
                }
            }
            UpdateExpWidgets();
        }
    }

    private void OnSelectSlotClicked(DB.LegendData legendData)
    {
        int gain = GetGain();
        int expNeed = ConfigManager.inst.DB_LegendPoint.GetLegenMaxPoint() - (int)m_LegendData.Xp;
        // Does nothing once the chosen XP already covers the room left.
        if (expNeed <= gain)
        {
            return;
        }
        for (int i = 0; i < m_DevourSlots.Length; ++i)
        {
            LegendDevourSlot slot = m_DevourSlots[i];
            if (slot.GetLegendData() == null)
            {
                slot.SetData(legendData, OnDevourSlotClicked);
                RemoveLegendFromList(legendData);
                break;
            }
        }
        UpdateExpWidgets();
    }

    private void RemoveLegendFromList(DB.LegendData legendData)
    {
        for (int i = m_LegendList.Count, j = 0; j < i; ++j)
        {
            LegendDevourSlot item = m_LegendList[j];
            // Matches by reference and stops right after removal, since the loop bound was read
            // before the list changed.
            if (item.GetLegendData() == legendData)
            {
                item.transform.parent = null;
                Destroy(item.gameObject);
                m_LegendList.Remove(item);
                m_Grid.Reposition();
                break;
            }
        }
    }
}
