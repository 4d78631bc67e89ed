/*
 * Shows one numbered rally slot. The third slot (index 2) shows the empty item, and every other
 * index shows the joined member for that index.
 */
using System;
using UnityEngine;

public class OpeningRallySlotItem : MonoBehaviour
{
    public UILabel index;
    public OpeningRallyEmptySlotItem emtpyItem;
    public OpeningRallyJoinedSlotItem joinItem;

    public System.Action OnOpenCallBackDelegate;

    public void SetData(int index)
    {
        // The displayed number is 1-based, so index 0 shows 1.
        this.index.text = (index+1).ToString();
        if (index != 2)
        {
            NGUITools.SetActive(emtpyItem.gameObject, false);
            NGUITools.SetActive(joinItem.gameObject, true);
            joinItem.SetData(index);
            // Copies the current delegate value, so the caller must assign OnOpenCallBackDelegate
            // before calling SetData.
            joinItem.OnOpenCallBackDelegate = OnOpenCallBackDelegate;
        }
        else
        {
            NGUITools.SetActive(emtpyItem.gameObject, true);
            NGUITools.SetActive(joinItem.gameObject, false);
        }
    }

    public void Clear()
    {
        NGUITools.SetActive(emtpyItem.gameObject, false);
        NGUITools.SetActive(joinItem.gameObject, false);

        joinItem.Clear();
    }
}
