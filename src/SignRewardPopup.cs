/*
 * Lists drop entries, ordered by numeric ID, as renderer instances in a scrolling grid, and
 * destroys those instances when hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class SignRewardPopup : Popup
{
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public GameObject m_ItemPrefab;

    private List<DropMainData> m_Items;
    private List<SignRewardItemRenderer> m_ItemList = new List<SignRewardItemRenderer>();

    public class Parameter : PopupParameter
    {
        public List<DropMainData> items;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The parameter must be a Parameter with a non-null item list; the list is sorted in
        // place, so the caller's list is reordered too.
        var param = orgParam as Parameter;
        m_Items = param.items;
        m_Items.Sort(OnCustomSort);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    private void UpdateUI()
    {
        // Clearing first keeps a repeated OnShow from stacking duplicate cells.
        ClearData();
        var count = m_Items.Count;
        for (int i = 0; i < count; ++i)
        {
            DropMainData data = m_Items[i];
            GameObject itemObj = GameObject.Instantiate<GameObject>(m_ItemPrefab);
            itemObj.SetActive(true);
            itemObj.transform.parent = m_Grid.transform;
            // Reset after reparenting so the cell keeps the prefab's scale under the grid.
            itemObj.transform.localScale = Vector3.one;
            SignRewardItemRenderer item = itemObj.GetComponent<SignRewardItemRenderer>();
            item.SetData(data);
            m_ItemList.Add(item);
        }

        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    /// <summary>
    /// IDs are compared as integers, so "3" sorts before "12" (3 - 12 = -9).
    /// </summary>
    private int OnCustomSort(DropMainData x, DropMainData y)
    {
        int xid = int.Parse(x.ID);
        int yid = int.Parse(y.ID);
        return xid - yid;
    }

    private void ClearData()
    {
        var count = m_ItemList.Count;
        for (int i = 0; i < count; i++)
        {
            var item = m_ItemList[i];
            // Detached first because Destroy takes effect later in the frame; this keeps a
            // Reposition in the same frame from laying out the old cells.
            item.gameObject.transform.parent = null;
            GameObject.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    public void OnClosePopupPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
