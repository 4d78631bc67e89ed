/*
 * Lists the alliance's rallies or defenses in one scroll view, switching between two tables with a
 * toggle. ShowRallys and ShowDefenses each pass ChangeList their containers, their DB_Rally id
 * list and their slot pool. isRallyListShowed remembers which list was shown last, so that
 * OnRallyDataChanged rebuilds that same list while the dialog is enabled. Slots are cloned from a
 * template only when a pool is smaller than its list; after that they are reused or hidden, never
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using UI;
using System;

public class PopupHallOfWarDlg : Dialog
{
    [System.Serializable]
    protected class Panel
    {
        public UIScrollView scrollView;
        public Transform normalContainer;
        public UIWidget rallyContainer;
        public UITable rallyTable;
        public UILabel noRallyLabel;
        public HallOfWarSlot orgRallySlot;
        public UIWidget defenseContainer;
        public UITable defenseTalbe;
        public UILabel noDefenseLabel;
        public HallOfWarSlot orgDefenseSlot;

        public Transform TAB_rally;
        public Transform TAB_defense;
        public Transform JoinAllianceContainer;

        public UIButton BT_back;
    }
    [SerializeField]
    Panel panel;

    /// <summary>
    /// Separate pools per list; an index in a pool lines up with the same index in its id list.
    /// </summary>
    List<HallOfWarSlot> rallySlots = new List<HallOfWarSlot>();
    List<HallOfWarSlot> defenseSlots = new List<HallOfWarSlot>();

    public PopupHallOfWarDlg()
    {

    }

    bool isRallyListShowed = false;
    void ShowRallys()
    {
        isRallyListShowed = true;
        ChangeList(true, panel.rallyContainer, panel.rallyTable, panel.noRallyLabel, panel.orgRallySlot,
                panel.defenseContainer, panel.defenseTalbe,
                GameEngine.Instance.DBManager.DB_Rally.rallys, rallySlots);
    }

    void ShowDefenses()
    {
        isRallyListShowed = false;
        ChangeList(false, panel.defenseContainer, panel.defenseTalbe, panel.noDefenseLabel, panel.orgDefenseSlot,
                panel.rallyContainer, panel.rallyTable,
                GameEngine.Instance.DBManager.DB_Rally.defenses, defenseSlots);
    }

    /// <summary>
    /// Shows one list and hides the other, growing the pool if needed, binding one slot per id in
    /// order, and hiding any spare slots.
    /// </summary>
    void ChangeList(bool isRally, UIWidget showContainer, UITable showTable, UILabel noInfoLabel, HallOfWarSlot showOrgSlot,
                    UIWidget hideContianer, UITable hideTable,
                    List<long> showDataList, List<HallOfWarSlot> slots)
    {
        panel.normalContainer.gameObject.SetActive(true);
        panel.JoinAllianceContainer.gameObject.SetActive(false);
        panel.TAB_rally.gameObject.SetActive(isRally);
        panel.TAB_defense.gameObject.SetActive(!isRally);
        hideTable.gameObject.SetActive(false);
        showTable.gameObject.SetActive(true);
        panel.scrollView.ResetPosition();

        // Container height is recomputed only when the pool grows, so a shrinking list keeps the
        // larger height.
        if (slots.Count < showDataList.Count)
        {
            for (int i = slots.Count; i < showDataList.Count; i++)
            {
                GameObject go = NGUITools.AddChild(showTable.gameObject, showOrgSlot.gameObject);
                // Names are zero-padded below ten: "00" to "09", then "10", "11" and so on.
                go.name = string.Format("{0}{1}", i < 10 ? "0" : string.Empty, i.ToString());
                go.SetActive(false);
                slots.Add(go.GetComponent<HallOfWarSlot>());
            }
            // With a slot height of 100, three ids and a label height of 40, the height is 340;
            // the rally label's height is used for both lists.
            showContainer.height = (int)showOrgSlot.GetComponent<UIWidget>().height * showDataList.Count + (int)panel.noRallyLabel.GetComponent<UIWidget>().height;
        }
        int p = 0;
        for (int i = 0, imax = showDataList.Count; i < imax; ++i) {
			RallyData rallyData = DBManager.inst.DB_Rally.Get(showDataList [i]);
            slots[p].Setup(showDataList[i]);
            slots[p].gameObject.SetActive(true);
            ++p;
        }
        for (int i = p, imax = slots.Count; i<imax; ++i)
        {
            slots[i].gameObject.SetActive(false);
        }
        showContainer.gameObject.SetActive(true);
        hideContianer.gameObject.SetActive(false);
        // The empty label is shown only when the id list has no entries.
        noInfoLabel.gameObject.SetActive(showDataList.Count == 0);

        panel.scrollView.ResetPosition();
        showTable.repositionNow = true;
    }

    public void ClickBackButton()
    {
        UIManager.inst.CloseDlg();
    }
    public void ClickWarRallyToggle()
    {
        ShowRallys();
    }
    public void ClickWarDefenseToggle()
    {
        ShowDefenses();
    }

    public void ClickJoinAlliance()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceJoinDlg", null, true, true, true);
    }

    public void OnEnable()
    {
        DBManager.inst.DB_Rally.onRallyDataChanged += OnRallyDataChanged;
    }
    
    public void OnDisable()
    {
        DBManager.inst.DB_Rally.onRallyDataChanged -= OnRallyDataChanged;
    }

    void OnRallyDataChanged(long rallyId)
    {
        // A rally id of 0 triggers no rebuild.
        if (rallyId == 0)
        {
            return;
        }
        if (isRallyListShowed)
        {
            ShowRallys();
        }
        else {
            ShowDefenses();
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Both branches start with the join panel visible and the normal container hidden; for
        // alliance members ShowRallys then reverses that through ChangeList.
        if (PlayerData.inst.allianceId == 0)
        {
            panel.JoinAllianceContainer.gameObject.SetActive(true);
            panel.normalContainer.gameObject.SetActive(false);
        }
        else
        {
            panel.JoinAllianceContainer.gameObject.SetActive(true);
            panel.normalContainer.gameObject.SetActive(false);
            ShowRallys();
        }
    }
}
