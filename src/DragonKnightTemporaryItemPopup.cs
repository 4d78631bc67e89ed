/*
 * Popup that lists the temporary items held in dungeon data entry 0, with one renderer per item
 * whose count is above zero. UpdateUI destroys the old rows, instantiates the prefab under the
 * grid for each item and keys the row by item id. After a use, OnUseItem removes a row once its
 * count has reached zero. Reposition lays out the grid again and shows the empty note when no rows
 * remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class DragonKnightTemporaryItemPopup : Popup
{
    public GameObject m_ItemPrefab;
    public GameObject m_NoItems;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;

    private Dictionary<int, DragonKnightTemporaryItemRenderer> m_Items = new Dictionary<int, DragonKnightTemporaryItemRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        ClearData();
        base.OnClose(orgParam);
    }

    private void UpdateUI()
    {
        ClearData();
        // Dungeon data is looked up with key 0, the same key the renderer reads from.
        var bagList = DB.DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0).TemporaryItems;
        foreach (var bag in bagList)
        {
            var bagInfo = bag.Value;
            // Entries with zero or negative counts are skipped, so used-up items never get a row.
            if (bagInfo.count <= 0)
                continue;
            GameObject item = UnityEngine.Object.Instantiate(m_ItemPrefab);
            item.SetActive(true);
            // The local transform is reset after reparenting so the clone sits at the grid origin
            // at unit scale and rotation.
            item.transform.parent = m_Grid.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localRotation = Quaternion.identity;
            item.transform.localScale = Vector3.one;

            DragonKnightTemporaryItemRenderer itemRenderer = item.GetComponent<DragonKnightTemporaryItemRenderer>();
            itemRenderer.SetData(bagInfo, OnUseItem);
            // Dictionary.Add throws if two entries share the same itemId.
            m_Items.Add(bagInfo.itemId, itemRenderer);
        }

        Reposition();
    }

    private void OnUseItem(int itemId)
    {
        DragonKnightTemporaryItemRenderer itemRenderer;
        // If no row is found, itemRenderer stays null and nothing happens.
        m_Items.TryGetValue(itemId, out itemRenderer);
        // A row that still has items stays; the renderer has already refreshed its own count
        // label.
        if (itemRenderer != null && itemRenderer.BagItem.count <= 0)
        {
            itemRenderer.gameObject.SetActive(false);
            // The row is detached before Destroy, which finishes only at the end of the frame, so
            // the following Reposition lays out the grid without it.
            itemRenderer.transform.parent = null;
            UnityEngine.Object.Destroy(itemRenderer.gameObject);
            m_Items.Remove(itemId);
            Reposition();
        }
    }

    private void ClearData()
    {
        foreach (var item in m_Items)
        {
            item.Value.gameObject.SetActive(false);
            item.Value.transform.parent = null;
            UnityEngine.Object.Destroy(item.Value.gameObject);
        }
        m_Items.Clear();
    }

    private void Reposition()
    {
        m_ScrollView.ResetPosition();
        m_Grid.Reposition();
        m_NoItems.SetActive(m_Items.Count == 0);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
