/*
 * Repositions the table, then sets the background to the table's height minus gap; for example,
 * 200 − 5 = 195.
 */
using UnityEngine;

public class TableContainer : MonoBehaviour
{
    public UITable table;
    public UIWidget backGroundWidget;

    public int gap = 5;
    public void ResetPosition()
    {
        table.Reposition();
        backGroundWidget.height = (int)NGUIMath.CalculateRelativeWidgetBounds(table.transform).size.y - gap;
    }
}
