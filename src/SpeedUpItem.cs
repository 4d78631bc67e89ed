/*
 * Selectable icon for one item id. A click marks it selected, shows the highlight sprite and
 * reports Item_Id to OnSelectedDelegate. Pressing and releasing the icon start and stop a delayed
 * item tip anchored on mBorder.
 */
using System;
using UnityEngine;

public class SpeedUpItem : Icon
{
    public UISprite selectedImage;
    public Action<int> OnSelectedDelegate;

    public int Item_Id { get; set; }
    private bool selected;

    public void OnClickHandler()
    {
        // A click only ever sets Selected to true; clearing it is left to other code.
        Selected = true;
        if (OnSelectedDelegate != null)
        {
            OnSelectedDelegate(Item_Id);
        }
    }
    public void OnIconPress()
    {
        Utils.DelayShowTip(Item_Id, mBorder, 0, 0, 0);
    }

    public void OnIconRelease()
    {
        Utils.StopShowItemTip();
    }

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            if (selected != value)
            {
                selected = value;
                NGUITools.SetActive(selectedImage.gameObject, selected);
            }
        }
    }
}
