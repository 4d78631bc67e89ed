/*
 * Shows a list of players, given by user id, as clickable target slots in a scrollable table.
 * Fresh clones slots from a hidden template until there are enough, fills the first ones in order
 * with the given ids, hides the rest, and then lays out the table and resets the scroll view. The
 * slots are kept and reused by later calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class AllianceWarTargetListPopup : Popup {
    public class Param : Popup.PopupParameter
    {
        public List<long> uids;
    }

    [Serializable]
    public class Panel
    {
        public AllianceWarTargetListSlot orgSlot;
        public UIScrollView scrollView;
        public UITable table;
        public List<AllianceWarTargetListSlot> slots = new List<AllianceWarTargetListSlot>();
    }

    [SerializeField]
    Panel panel;

    public override void OnShow (UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);

        // With no parameter, Fresh is skipped and the slots from the last show remain as they
        // were.
        if (orgParam != null)
        {
            Param param = orgParam as Param;
            Fresh(param.uids);
        }
    }

    public void Fresh(List<long> uids)
    {
        // A null list hides every slot and skips the relayout.
        if (uids == null)
        {
            for (int i = 0; i < panel.slots.Count; i++)
            {
                panel.slots[i].gameObject.SetActive(false);
            }
            return;
        }

        if (uids.Count > panel.slots.Count)
        {
            // Only the shortfall is cloned. Slots from earlier calls are reused in index order.
            for (int i = panel.slots.Count; i < uids.Count; i++)
            {
                AllianceWarTargetListSlot slot = NGUITools.AddChild(panel.table.gameObject, panel.orgSlot.gameObject).GetComponent<AllianceWarTargetListSlot>();
                slot.transform.SetParent(panel.table.transform);
                panel.slots.Add(slot);
            }
        }

        for (int i = 0; i < uids.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(true);
            panel.slots[i].Setup(uids[i]);
        }
        // Extra slots are hidden, not destroyed, so a later, longer list can reuse them.
        for (int i = uids.Count; i < panel.slots.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(false);
        }
        // Laid out once the slots are shown: the table places active children only, and slots
        // cloned from the hidden template start inactive.
        panel.table.Reposition();
        panel.scrollView.ResetPosition();
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void Reset()
    {
        // This editor-time Reset finds the template by path, hides it so it never appears as a
        // row, and lets it find its own labels.
        panel.orgSlot = transform.Find("Content/benefits/orgSlot").GetComponent<AllianceWarTargetListSlot>();
        panel.orgSlot.gameObject.SetActive(false);
        panel.orgSlot.Reset();
        panel.scrollView = transform.Find("Content/benefits/Scroll View").GetComponent<UIScrollView>();
        panel.table = transform.Find("Content/benefits/Scroll View/table").GetComponent<UITable>();
    }
}
