/*
 * Stacks tooltip sections in a UITable and sizes a background sprite to fit them. AddChild parents
 * a section, hides the background and arms a countdown. Update then measures the table, sets the
 * background to that height plus 50 and shows it. IsFull adds a candidate's height to the last
 * measured height and compares the sum with MaxHeight.
 */
using UnityEngine;

/// <summary>
/// Item tip container.
/// </summary>
public class ItemTipContainer : MonoBehaviour
{
    public UITable table;
    public UISprite background;

    private bool init = false;

    private bool _isDestroy = false;

    private int contentHeight;

    /// <summary>
    /// Once this reaches 0 it is not reset, so every AddChild is measured on the next Update.
    /// </summary>
    private int delay = 1;

    private int MaxHeight = 1493;

    private void DelayHandler()
    {
        if (_isDestroy)
        {
            return;
        }
        Bounds childrenBounds = NGUIMath.CalculateRelativeWidgetBounds(table.transform);
        contentHeight = (int)childrenBounds.size.y;

        background.height = contentHeight + 50;
        NGUITools.SetActive(background.gameObject, true);
    }

    void Update()
    {
        if (init == true)
        {
            delay--;
            if (delay <= 0)
            {
                init = false;
                DelayHandler();
            }
        }
    }

    public void Clear()
    {

    }

    public void RefreshTable()
    {
        if (_isDestroy)
        {
            return;
        }
        table.Reposition();
    }

    public void AddChild(GameObject child)
    {
        init = true;
        child.transform.parent = table.transform;
        NGUITools.SetActive(background.gameObject, false);
        table.Reposition();
    }

    void OnDestroy()
    {
        _isDestroy = true;
    }

    public bool IsFull(GameObject go, Vector3 position)
    {
        Bounds bounder = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
        // Example: contentHeight 1200 plus a 250-high candidate is 1450, under 1493, so not full;
        // 300 high gives 1500, full.
        if (MaxHeight > contentHeight + bounder.size.y)
        {
            return false;
        }
        return true;
    }
}
