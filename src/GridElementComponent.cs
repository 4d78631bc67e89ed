/*
 * Lays out one row of labels in a UIGrid. It adds one child per string, sets the cell width to
 * totalWidth divided by the count, and places all cells on one line. The cell height is the
 * tallest label, but never less than 100.
 */
using UnityEngine;

public class GridElementComponent : ComponentRenderBase {
    public GameObject element;
    public UISprite backGround;

    public override void Init()
    {
        base.Init();
        GridElementComponentData gridElementComponentData = base.data as GridElementComponentData;
        // Starting at 100 sets the floor: labels 80 and 140 high give 140, and labels 60 and 90
        // give 100.
        int maxHeight = 100;
        for (int i = 0; i < gridElementComponentData.elements.Length; i++)
        {
            GameObject ele = NGUITools.AddChild(base.gameObject, element);
            UILabel label = ele.GetComponentInChildren<UILabel>();
            label.text = gridElementComponentData.elements[i];
            maxHeight = Mathf.Max(maxHeight, label.height);
        }

        UIGrid gridNgui = base.GetComponentInChildren<UIGrid>();

        if (gridNgui != null)
        {
            // Integer division, so totalWidth 600 with 4 elements gives cells 150 wide, and 601
            // still gives 150.
            gridNgui.cellWidth = gridElementComponentData.totalWidth / gridElementComponentData.elements.Length;
            gridNgui.maxPerLine = gridElementComponentData.elements.Length;
            gridNgui.cellHeight = maxHeight;
            gridNgui.Reposition();
        }
    }
}
