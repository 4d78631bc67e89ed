/*
 * Lists alliance war logs held by the alliance war manager in a scrollable popup. Showing the
 * popup loads logs from index 0 and then calls FirstRefresh. Slots are cloned from a template
 * until they match the log count, reused on later refreshes, and any extra slots are hidden. A
 * drag that ends past the content edge sets a flag, and once scrolling stops, more logs are loaded
 * starting after the ones already held. The scroll handlers are attached in OnShow and detached in
 * OnHide.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UI;

public class AllianceWarLogPopup : Popup {

    [Serializable]
    public class Panel
    {
        public const int MAX_SLOT_COUNT = 10;
        public Transform waitIcon;
        public UIButton BT_Close;
        public UIPanel panel;
        public UIScrollView scrollView;
        public GameObject wrapContent;
        public GameObject orgSlot;
        public List<AllianceWarLogSlot> slots = new List<AllianceWarLogSlot>();
    }

    [SerializeField]
    Panel panel;
    /// <summary>
    /// Set in OnDragFinished and consumed in OnStoppedMoving, so more logs are requested only after
    /// the scroll has come to rest, and only once per pull.
    /// </summary>
    bool shouldLoadMore = false;

    public override void OnShow (UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);

        panel.scrollView.onStoppedMoving += OnStoppedMoving;
        panel.scrollView.onDragFinished += OnDragFinished;
        PlayerData.inst.allianceWarManager.LoadLogs(0, FirstRefresh);
    }

    public override void OnHide (UIControler.UIParameter orgParam = null)
    {
        base.OnHide (orgParam);

        // Removing the handlers keeps a hidden popup from reacting to scroll events or subscribing
        // twice on the next show.
        panel.scrollView.onStoppedMoving -= OnStoppedMoving;
        panel.scrollView.onDragFinished -= OnDragFinished;
    }

    public void FirstRefresh()
    {
        RefreshPopup();
        // After the first load, the clipping offset and the panel position are put back to the
        // start of the list.
        panel.panel.clipOffset = new Vector2(0, 0);
        panel.panel.transform.localPosition = new Vector3(0, -70, 0);
    }

    public void RefreshPopup()
    {
        // A load callback that arrives while _state.currentState is below 3 leaves the wait icon
        // and the slots untouched.
        if (_state.currentState < 3)
        {
            return;
        }
        panel.waitIcon.gameObject.SetActive(false);

        if (PlayerData.inst.allianceWarManager.logs.Count > panel.slots.Count)
        {
            UIWidget origWidget = panel.orgSlot.GetComponent<UIWidget>();
            // Only the missing slots are created, starting at the current slot count. Existing
            // slots are reused.
            for (int i = panel.slots.Count; i < PlayerData.inst.allianceWarManager.logs.Count; i++)
            {
                GameObject go = NGUITools.AddChild(panel.wrapContent.gameObject, panel.orgSlot);
                go.SetActive(true);
                // Rows are stacked by hand at the template's height. For example, with a height of
                // 100 the slot at index 3 sits at y -300.
                go.transform.localPosition = new Vector3(0, -origWidget.height * i, 0);
                panel.slots.Add(go.GetComponent<AllianceWarLogSlot>());
            }
        }

        for (int i = 0; i < PlayerData.inst.allianceWarManager.logs.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(true);
            panel.slots[i].Setup(PlayerData.inst.allianceWarManager.logs[i]);
        }

        // Slots beyond the log count stay alive but hidden, so they can be reused if the list
        // grows.
        for (int i = PlayerData.inst.allianceWarManager.logs.Count; i < panel.slots.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(false);
        }
    }

    public void DragRefresh()
    {
        // The current log count serves as the start index, so the request asks for entries after
        // those already shown. The wait icon stays up until RefreshPopup hides it.
        PlayerData.inst.allianceWarManager.LoadLogs(PlayerData.inst.allianceWarManager.logs.Count, RefreshPopup);
        panel.waitIcon.gameObject.SetActive(true);
    }

    public void OnInitSlot(GameObject go, int wrapIndex, int realIndex)
    {
        // realIndex is used as an absolute value. An index past the loaded logs leaves the slot as
        // it is.
        if (Mathf.Abs(realIndex) >= PlayerData.inst.allianceWarManager.logs.Count)
        {
            return;
        }
        AllianceWarLogSlot slot = go.GetComponent<AllianceWarLogSlot>();
        slot.Setup(PlayerData.inst.allianceWarManager.logs[Mathf.Abs(realIndex)]);
    }

    public void OnUpdateLog()
    {
        // Reloads from the manager's lastLogIndex and then redraws through RefreshPopup.
        PlayerData.inst.allianceWarManager.LoadLogs(PlayerData.inst.allianceWarManager.lastLogIndex, RefreshPopup);
        panel.waitIcon.gameObject.SetActive(true);
    }

    void OnStoppedMoving()
    {
        if (shouldLoadMore)
        {
            shouldLoadMore = false; 
            DragRefresh();
        }
    }

    public void OnDragFinished()
    {
        Bounds b = panel.scrollView.bounds;
        // This is the offset needed to pull the content back inside the panel, with any axis the
        // view cannot move along zeroed out.
        Vector3 co = panel.scrollView.panel.CalculateConstrainOffset(b.min, b.max);
        if (!panel.scrollView.canMoveHorizontally)
        {
            co.x = 0f;
        }
        if (!panel.scrollView.canMoveVertically)
        {
            co.y = 0f;
        }
        // Only a vertical offset below -200 counts as a pull that should load more. Smaller
        // overscrolls just spring back.
        if (co.y < -200f)
        {
            shouldLoadMore = true;
        }
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It fills the
    /// serialized fields by finding children at fixed paths under this object.
    /// </summary>
    public void Reset()
    {
        GameObject go;

        go = transform.Find("Background/Btn_WaitIcon").gameObject;
        panel.waitIcon = go.transform;

        go = transform.Find("Background/Btn_Close").gameObject;
        panel.BT_Close = go.GetComponent<UIButton>();

        go = transform.Find("Panel").gameObject;
        panel.panel = go.GetComponent<UIPanel>();
        panel.scrollView = go.GetComponent<UIScrollView>();

        go = transform.Find("Panel/UIWrap Content").gameObject;
        panel.wrapContent = go;
        go = transform.Find("Panel/SlotOrg").gameObject;
        panel.orgSlot = go;
    }
}
