/*
 * Wraps one numbered slot row that shows either an empty-slot view or a joined-march view,
 * switching the two child objects and passing data, refresh and clear calls to the view in use.
 */
using System;
using UnityEngine;
public class AllianceFortressSlotItem : MonoBehaviour
{
    public UILabel index;
    public GameObject emptyContent;
    public GameObject joinedContent;
    public AllianceFortressEmptySlotItem emtpyItem;
    public AllianceFortressJoinedSlotItem joinItem;
    /// <summary>
    /// Must be set before SetData, which copies it into the joined view; a later assignment does
    /// not reach that view.
    /// </summary>
    public Action OnOpenCallBackDelegate;

    /// <summary>
    /// Starts true and only SetData sets it false; Empty and Lock leave it unchanged.
    /// </summary>
    bool isEmpty = true;

    public void SetData(int index, long march_id, string rally_id)
    {
        this.index.text = index.ToString();
        SetData(march_id, rally_id);
    }

    public void SetData(long march_id, string rally_id)
    {
        NGUITools.SetActive(emptyContent, false);
        NGUITools.SetActive(joinedContent, true);
        emtpyItem.SetData(rally_id);
        joinItem.SetData(march_id, rally_id);
        joinItem.OnOpenCallBackDelegate = OnOpenCallBackDelegate;
        isEmpty = false;
    }

    public void Empty(int index, long rally_id)
    {
        // Clears the joined view's lock flag while the row shows as an unlocked empty slot.
        joinItem.isLock = false;
        NGUITools.SetActive(emptyContent, true);
        NGUITools.SetActive(joinedContent, false);
        this.index.text = index.ToString();
        emtpyItem.UnLock();
    }

    /// <summary>
    /// Only the view that matches isEmpty is refreshed.
    /// </summary>
    public void Refresh()
    {
        if (!isEmpty)
        {
            joinItem.Refresh();
        }

        if (isEmpty)
        {
            emtpyItem.Refresh();
        }
    }

    public void Clear()
    {
        OnOpenCallBackDelegate = null;
        NGUITools.SetActive(emptyContent, false);
        NGUITools.SetActive(joinedContent, false);
        joinItem.Clear();
    }

    public void Lock(int index)
    {
        NGUITools.SetActive(emptyContent, true);
        NGUITools.SetActive(joinedContent, false);
        this.index.text = index.ToString();
        emtpyItem.Lock();
    }
}
