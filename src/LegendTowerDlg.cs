/*
 * Lets the player pick one legend to defend the altar and send that choice to the server. OnShow
 * builds a checkable slot list with the current defender first. The Data struct compares the
 * server-side defender with the local pick, so the confirm button is enabled only when they
 * differ. Clicking a slot, or the defense slot's cancel button, changes only the local pick.
 * OnConfirmClick sends both ids, and the callback re-reads the defender from the database.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;

public class LegendTowerDlg : UI.Dialog
{
    /// <summary>
    /// In both fields, id 0 means no legend.
    /// </summary>
    private struct Data
    {
        public long currentLegendID;
        public long selectedLegendID;
        public bool isDataChanged
        {
            get { return currentLegendID != selectedLegendID; }
        }
    }

    [Serializable]
    protected class Panel
    {
        public LegendTowerDenfeseSlot defenseSlot = null;
        public LegendSlot legendSlotOrg = null;
        public UIScrollView legendsScrollView;
        public UITable legendsTable;
        public UIButton BT_Confirm;

        [HideInInspector]
        public Dictionary<long, LegendSlot> legendSlots = new Dictionary<long, LegendSlot>();
    }

    private Data data;

    [SerializeField]
    private Panel panel;

    private HubPort defendAltarPort = MessageHub.inst.GetPortByAction("Legend:defendAltar");

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The first entry of the GetCurrentLegend(2) list is treated as the current defender; the
        // GetCurrentLegend(0) list fills the remaining slots unchecked.
        List<LegendData> defenders = DBManager.inst.DB_Legend.GetCurrentLegend(2);
        List<LegendData> oldDefenders = DBManager.inst.DB_Legend.GetCurrentLegend(0);

        ClearLegendSlots();

        // Both ids are reset before the lookup, so a dialog shown again starts from the database
        // rather than from an earlier pick.
        data.selectedLegendID = data.currentLegendID = 0;

        if (defenders.Count > 0)
        {
            long defenderID = defenders[0].LegendID;
            LegendSlot slot = AddLegendSlot(defenderID);
            slot.isChecked = true;

            data.selectedLegendID = data.currentLegendID = defenderID;
        }
        panel.defenseSlot.onCancelButtonClick = OnDefenseLegendCancelClick;
        panel.defenseSlot.legendId = data.currentLegendID;

        for (int i = 0, imax = oldDefenders.Count; i < imax; ++i)
        {
            LegendSlot slot = AddLegendSlot(oldDefenders[i].LegendID);
            slot.isChecked = false;
        }

        UIPanel scrollPanel = panel.legendsScrollView.gameObject.GetComponent<UIPanel>();
        // Resets the scroll panel to its starting position.
        scrollPanel.clipOffset = Vector2.zero;
        scrollPanel.transform.localPosition = new Vector3(0, scrollPanel.transform.localPosition.y, 0f);

        panel.legendsTable.repositionNow = true;
        panel.BT_Confirm.isEnabled = data.isDataChanged;
    }

    private void ClearLegendSlots()
    {
        if (panel.legendSlots != null)
        {
            foreach (var slot in panel.legendSlots.Values)
            {
                Destroy(slot.gameObject);
            }

            panel.legendSlots.Clear();
        }
    }

    /// <summary>
    /// Slots are keyed by legend id, and Dictionary.Add throws on a repeated id, so the two lists
    /// must not share an id.
    /// </summary>
    private LegendSlot AddLegendSlot(long legendId)
    {
        GameObject child = NGUITools.AddChild(panel.legendsTable.gameObject, panel.legendSlotOrg.gameObject);
        child.name = string.Format("Legend_{0}", legendId);
        child.SetActive(true);

        LegendSlot slot = child.GetComponent<LegendSlot>();
        slot.legendId = legendId;
        slot.isChecked = false;
        slot.onSlotClick += OnLegendClick;

        panel.legendSlots.Add(legendId, slot);

        return slot;
    }

    public void OnDefenseLegendCancelClick()
    {
        if (data.selectedLegendID != 0)
        {
            panel.legendSlots[data.selectedLegendID].isChecked = false;
        }
        // Clearing the pick enables confirm only when a defender is currently set.
        panel.defenseSlot.legendId = data.selectedLegendID = 0;

        panel.BT_Confirm.isEnabled = data.isDataChanged;
    }

    public void OnLegendClick(long legendId)
    {
        if (data.selectedLegendID != 0)
        {
            panel.legendSlots[data.selectedLegendID].isChecked = false;
        }
        // The defense slot redraws for the new pick. The previous slot is unchecked first so that
        // only one stays checked, and the id must already be in legendSlots.
        panel.defenseSlot.legendId = data.selectedLegendID = legendId;
        if (data.selectedLegendID != 0)
        {
            panel.legendSlots[data.selectedLegendID].isChecked = true;
        }
        panel.legendSlots[legendId].isChecked = true;

        panel.BT_Confirm.isEnabled = data.isDataChanged;
    }

    public void OnConfirmClick()
    {
        if (data.isDataChanged)
        {
            // "legend" carries the new pick and "off_legend" the current defender, where 0 means
            // none.
            defendAltarPort.SendRequest(Utils.Hash(
                  "uid", PlayerData.inst.uid
                , "legend", data.selectedLegendID
                , "off_legend", data.currentLegendID
                ), OnConfirmCallback, true);
        }
    }

    /// <summary>
    /// The result flag is not checked; the defender is re-read from the database instead. When the
    /// change took effect the ids match and confirm turns off: current 0 and selected 42 become 42
    /// and 42.
    /// </summary>
    private void OnConfirmCallback(bool result, object res)
    {
        List<LegendData> defenders = DBManager.inst.DB_Legend.GetCurrentLegend(2);
        if (defenders.Count > 0)
        {
            data.currentLegendID = defenders[0].LegendID;
        }
        else
        {
            data.currentLegendID = 0;
        }

        panel.BT_Confirm.isEnabled = data.isDataChanged;
    }
}
