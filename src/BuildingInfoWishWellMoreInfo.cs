/*
 * Lists every wish well level in a scrolling grid. On show, it destroys any earlier rows, creates
 * one row from the prefab per configured level, and fills it with that level's food, wood, ore,
 * silver and free gem amounts. Rows are destroyed again on hide, so each showing builds a fresh
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;

public class BuildingInfoWishWellMoreInfo : Popup
{
    public UIGrid m_Grid;
    public UIScrollView m_ScrollView;
    public GameObject m_ItemPrefab;
    List<BuildingInfoWishWellMoreInfoItemRenderer> m_ItemList = new List<BuildingInfoWishWellMoreInfoItemRenderer>();

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    public void OnCloseButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    void ClearData()
    {
        int count = m_ItemList.Count;
        for (int i = 0; i < count; ++i )
        {
            BuildingInfoWishWellMoreInfoItemRenderer item = m_ItemList[i];
            // Detached before Destroy, which only takes effect at the end of the frame, so the
            // grid does not count the dying row when it repositions.
            item.transform.parent = null;
            GameObject.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    void UpdateUI()
    {
        ClearData();
        int levelCount = ConfigManager.inst.DB_WishWell.GetLevelCount();
        for (int i = 0; i < levelCount; ++i)
        {
            // Levels are 1-based: index 0 reads level 1, so a count of 30 gives rows 1 to 30.
            int level = (i + 1);
            WishWellData data = ConfigManager.inst.DB_WishWell.GetWishWellDataByLevel(level);
            GameObject go = GameObject.Instantiate(m_ItemPrefab) as GameObject;
            go.transform.parent = m_Grid.transform;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            BuildingInfoWishWellMoreInfoItemRenderer rendererItem = go.GetComponent<BuildingInfoWishWellMoreInfoItemRenderer>();
            rendererItem.SetData(level, data.Food, data.Wood, data.Ore, data.Silver, data.FreeGem);
            m_ItemList.Add(rendererItem);
        }
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }
}
