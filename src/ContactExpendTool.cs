using UnityEngine;

/// <summary>
/// Opens and closes a list area that grows to the height of what it holds: the area is shown at
/// the height last given while expanded and hidden while collapsed, and the table around it lays
/// out again.
/// </summary>
public class ContactExpendTool : MonoBehaviour
{
    public UIWidget expandArea;

    private int _expandHeight;
    private bool _isExpanded;

    public bool isExpanded
    {
        get { return _isExpanded; }
        set
        {
            _isExpanded = value;
            Apply();
        }
    }

    public void ResetExpandArea(int height)
    {
        _expandHeight = height;
        Apply();
    }

    private void Apply()
    {
        if (expandArea == null)
            return;
        expandArea.gameObject.SetActive(_isExpanded);
        if (_isExpanded)
            expandArea.height = _expandHeight;
        UITable table = NGUITools.FindInParents<UITable>(gameObject);
        if (table != null)
            table.repositionNow = true;
    }
}
