using UnityEngine;

public class AutoResizeGridWidget : UIWidget
{
    UIGrid boundGrid;
    
    void OnEnable()
    {
        boundGrid = GetComponentInChildren<UIGrid>();
        if(boundGrid != null)
        {
            boundGrid.onReposition += CalcSize;
            CalcSize();
        }
    }
    void OnDisable()
    {
        if(boundGrid != null)
        {
            boundGrid.onReposition -= CalcSize;
        }
    }

    void CalcSize()
    {
        width = (int)boundGrid.cellWidth * boundGrid.maxPerLine;
        // Row count is (children + maxPerLine - 1) / maxPerLine in integer division; with maxPerLine 3 and 4
        // children that is 2 rows. A zero maxPerLine divides by zero.
        height = (int)boundGrid.cellHeight * ((boundGrid.GetChildList().Count + boundGrid.maxPerLine - 1)/boundGrid.maxPerLine);
    }
}
