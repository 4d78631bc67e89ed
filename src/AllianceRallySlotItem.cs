/*
 * Shows one numbered rally row that switches between an empty or locked view and a joined view.
 * The joined view is a member row for one march, and Refresh forwards the tick only to whichever
 * view is active.
 */
using DB;
using I2.Loc;
using System;
using UnityEngine;

public class AllianceRallySlotItem : MonoBehaviour
{
    public UILabel index;
    public GameObject emptyContent;
    public GameObject joinedContent;

    public AllianceRallyEmptySlotItem emtpyItem;
    public AllianceRallyJoinedSlotItem joinItem;
    
    private int _req_lev;
    public Action OnOpenCallBackDelegate;

    private bool isEmpty = true;

    #region AdaptVersion
    public void SetData(int index, long march_id, RallyInfoData data)
    {
        this.index.text = index.ToString();
        SetData(march_id, data);
    }

    /// <summary>
    /// OnOpenCallBackDelegate is copied to the joined row at this point, so it must be assigned
    /// before SetData runs.
    /// </summary>
    public void SetData(long march_id, RallyInfoData data)
    {
        NGUITools.SetActive(this.emptyContent, false);
        NGUITools.SetActive(this.joinedContent, true);

        emtpyItem.SetData(data);
        joinItem.SetData(march_id, data);
        joinItem.OnOpenCallBackDelegate = OnOpenCallBackDelegate;

        isEmpty = false;
    }

    /// <summary>
    /// Unlocks the row. The joined row gets the data and isLock false but keeps its march_id, so a
    /// click toasts instead of expanding.
    /// </summary>
    public void Empty(int index, RallyInfoData data)
    {
        emtpyItem.SetData(data);
        joinItem.Data = data;
        joinItem.isLock = false;
        NGUITools.SetActive(emptyContent, true);
        NGUITools.SetActive(joinedContent, false);
        this.index.text = index.ToString();
        emtpyItem.UnLock();
        isEmpty = true;
    }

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
        NGUITools.SetActive(this.emptyContent, false);
        NGUITools.SetActive(this.joinedContent, false);
        joinItem.Clear();
    }

    #endregion

    /// <summary>
    /// Unlike Empty, this leaves the joined row's isLock as it is and does not change isEmpty.
    /// </summary>
    public void Lock(int index, RallyInfoData data)
    {
        NGUITools.SetActive(emptyContent, true);
        NGUITools.SetActive(joinedContent, false);
        this.index.text = index.ToString();
        joinItem.Data = data;
        emtpyItem.Lock();
    }
}
