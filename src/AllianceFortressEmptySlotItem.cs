/*
 * Shows an empty fortress slot in a locked or unlocked look by toggling two child objects; its
 * join button reinforces the currently selected map tile through the PVP controller.
 */
using UnityEngine;
using System;

public class AllianceFortressEmptySlotItem : MonoBehaviour
{
    public GameObject lockContent;
    public GameObject unlockContent;
    public UIButton joinBt;
    public Action onClickDelegate;

    int req_lev;

    public void SetData(string rally_id)
    {

    }

    public void Join()
    {
        PVPSystem.Instance.Controller.ReinforceCurTile();
    }

    public void Lock()
    {
        NGUITools.SetActive(lockContent, true);
        NGUITools.SetActive(unlockContent, false);
    }

    public void UnLock()
    {
        NGUITools.SetActive(lockContent, false);
        NGUITools.SetActive(unlockContent, true);
    }

    public void Refresh()
    {

    }


    public void OnLockClickHandler()
    {
    }
}
