/*
 * Shows a building's per-level table in a popup. OnShow reads the BuildingInfo from the parameter
 * and sets the translated name and description. It then runs PrepareData, which fills the header
 * and row strings, and UpdateUI, which builds the rows from them. headerData and elementsData are
 * valid only after PrepareData, so the order in OnShow matters, and subclasses may override either
 * step.
 */
using DB;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class BuildingInfoMoreInfoBasePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public BuildingInfo info;
    }

    /// <summary>
    /// Set from the show parameter; both PrepareData and UpdateUI read its Type and Building_Lvl.
    /// </summary>
    protected BuildingInfo buildingInfo;
    
    //UI
    public UILabel titelLabel;
    public UILabel descriptionLabel;
    public GridElementComponent header;
    public UIGrid elementGrid;
    public int totalWidth;
    public UIScrollView scrollView;
    public GameObject elementStyle0;
    public GameObject elementStyle1;

    /// <summary>
    /// Header cells and one string array per row, both written by the per-type filler in
    /// PrepareData.
    /// </summary>
    protected string[] headerData;
    protected List<string[]> elementsData;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The parameter is cast with as, so it must be a BuildingInfoMoreInfoBasePopup.Parameter
        // or the next line fails on null.
        BuildingInfoMoreInfoBasePopup.Parameter param = orgParam as BuildingInfoMoreInfoBasePopup.Parameter; 
        buildingInfo = param.info;
        titelLabel.text = Utils.XLAT(buildingInfo.Type + "_name");
        descriptionLabel.text = Utils.XLAT(buildingInfo.Type + "_description");
        PrepareData();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID,null);
    }

    protected virtual void PrepareData()
    {
        // The filler is chosen by building type from BuildingInfoUtils.PrepareDataMap and replaces
        // both fields through ref.
        BuildingInfoUtils.PrepareDataMap[buildingInfo.Type](ref headerData, ref elementsData,buildingInfo);
    }

    protected virtual void UpdateUI()
    {
        header.FeedData(new GridElementComponentData(headerData, totalWidth));
        // Floor for the shared row height; the loop only raises it.
        float cellMaxHeight = 100;
        for (int i = 0; i < elementsData.Count; i++)
        {
            GameObject styleToBeInstantiated;
            // Templates alternate by index parity, so even rows use elementStyle0 and odd rows use
            // elementStyle1.
            if (i % 2 == 0) {
                styleToBeInstantiated = elementStyle0;
            } else {
                styleToBeInstantiated = elementStyle1;
            }
            GameObject e = NGUITools.AddChild(elementGrid.gameObject, styleToBeInstantiated);
            e.GetComponentInChildren<GridElementComponent>().FeedData(new GridElementComponentData(elementsData[i], totalWidth));
            // Rows are zero-based and levels start at 1, so a level 3 building tints row 2.
            if (i == buildingInfo.Building_Lvl - 1) {
                e.GetComponentInChildren<UISprite>().color = Utils.GetColorFromHex(0x855818);
            }
            cellMaxHeight = Mathf.Max(e.GetComponentInChildren<UIGrid>().cellHeight, cellMaxHeight);
        }

        // Every sprite under the grid gets the tallest cell height seen, e.g. inner heights 80 and
        // 120 give 120 for all rows.
        UISprite[] sprites = elementGrid.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].height = (int)cellMaxHeight;
        }
        elementGrid.cellHeight = cellMaxHeight;
        
        // Reposition comes after cellHeight is set so rows are laid out at the new height; the
        // scroll view is reset afterwards to fit the rebuilt content.
        elementGrid.Reposition();

        scrollView.ResetPosition();
    }
}
