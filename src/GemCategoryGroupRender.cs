/*
 * Shows one named group of gem configs as a grid of icons with single selection. FeedData destroys
 * the previous icons, clones the template once per config and subscribes to each clone. A click
 * moves the highlight to that icon, shows it in the detail panel and raises OnItemSelected.
 * SetFirstAsDefault selects the first icon the same way.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GemCategoryGroupRender : MonoBehaviour
{
    public class Parameter
    {
        public string groupName;
        public List<ConfigEquipmentGemInfo> dataList;
    }

    public UILabel groupName;
    public UIGrid grid;
    public GameObject iconTemplete;
    public GemDetailedInfoRender detailedInfoRender;

    private List<ConfigEquipmentGemInfo> dataList;

    private GemHandbookComponent current;

    public event Action<GemHandbookComponent> OnItemSelected;

    private List<GemHandbookComponent> componentList = new List<GemHandbookComponent>();

    public void FeedData(Parameter param)
    {
        if (param != null)
        {
            ClearData();
            ClearGrid();
            dataList = param.dataList;
            groupName.text = param.groupName;
            UpdateUI();
        }
        else
        {
            D.error("Parameter can not be null !");
        }
    }


    private void UpdateUI()
    {
        // Each clone is subscribed before it is added to componentList, which ClearData walks to
        // unsubscribe and destroy.
        for (int i = 0; i < dataList.Count; i++)
        {
            GameObject icon = NGUITools.AddChild(grid.gameObject, iconTemplete.gameObject);
            GemHandbookComponent com = icon.GetComponent<GemHandbookComponent>();
            com.OnSelectedHandler += OnSelectedHandler;
            componentList.Add(com);
            NGUITools.SetActive(icon, true);
            com.FeedData(dataList[i]);
        }

        grid.repositionNow = true;
        // The detail panel stays hidden until something is selected.
        if (null == current)
        {
            detailedInfoRender.gameObject.SetActive(false);
        }
    }

    public void SetFirstAsDefault()
    {
        // Needs at least one icon, as componentList[0] throws on an empty group. current is set
        // first, so the handler takes its same-id branch and just highlights it.
        current = componentList[0];
        OnSelectedHandler(current);
    }

    public List<GemHandbookComponent> GetCompnents()
    {
        // Returns a copy, so callers cannot change componentList.
        List<GemHandbookComponent> amounts = new List<GemHandbookComponent>();
        for (int i = 0; i < componentList.Count; i++)
        {
            amounts.Add(componentList[i]);
        }
        return amounts;
    }
    private void OnSelectedHandler(GemHandbookComponent selected)
    {
        // Three cases: a first selection is highlighted; a different gem id unhighlights the old
        // icon and highlights the new one; the same id is simply highlighted again.
        if (null == current)
        {
            current = selected;
            current.Select = true;
        }
        else
            if (current.gemConfigInfo.ID != selected.gemConfigInfo.ID)
            {
                current.Select = false;
                current = selected;
                current.Select = true;
            }
            else
            {
                current.Select = true;
            }

        detailedInfoRender.gameObject.SetActive(true);
        detailedInfoRender.Show(current);

        if (null != OnItemSelected)
        {
            OnItemSelected(current);
        }
    }

    /// <summary>
    /// dataList only lets go of the caller's list from Parameter, which is left intact. current is
    /// not reset here.
    /// </summary>
    public void ClearData()
    {
        dataList = null;

        if (componentList.Count > 0)
        {
            for (int i = 0; i < componentList.Count; i++)
            {
                componentList[i].gameObject.SetActive(false);
                // Detached before Destroy, which Unity defers, so the grid no longer counts it as
                // a child.
                componentList[i].gameObject.transform.parent = null;
                componentList[i].OnSelectedHandler -= OnSelectedHandler;
                GameObject.Destroy(componentList[i].gameObject);
            }
            componentList.Clear();
        }

    }

    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
