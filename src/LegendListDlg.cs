/*
 * Shows the hero chamber: a fixed number of pooled slots, filled with the player's legends in
 * sorted order. OnShow sets up the pool once and calls Refresh. Refresh releases old items, takes
 * GetSlotNum items, fills the first ones with legends and leaves the rest with hidden content.
 * OnHide and the close button return the items to the pool. Tapping a filled slot opens the detail
 * dialog for that legend, and the add button opens a popup that can call Refresh back.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using DB;
using I2.Loc;
//传奇英雄界面
public class LegendListDlg : Dialog
{
    public UIGrid grid;
    public UIScrollView scroll;

    public GameObject itemTemplate;
    public GameObject itemRoot;

    public UILabel title;

    private GameObjectPool m_ItemPool = new GameObjectPool();

    /// <summary>
    /// Ensures the pool is initialized from the template on the first show only.
    /// </summary>
    bool m_Initialized;

    List<LegendItem> lstItemUI = new List<LegendItem>();
    public UILabel ownLegend;
    public UILabel totalLegend;

    int totalNum = 0;
    int buyprice = 30;
    #region Override

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        if (!m_Initialized)
        {
            m_ItemPool.Initialize(itemTemplate, grid.gameObject);
            m_Initialized = true;
        }

        Refresh();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        Clear();
    }

    #endregion
    public void GetMoreHeroes()
    {
        // A visible back button means this dialog was reached from another screen, so the dialog
        // returns there instead of opening recruitment.
        if (uiManagerPanel.BT_Back.gameObject.activeSelf)
        {// 处理从道具来源跳转来获取英雄的情况
            UIManager.inst.BackToPreDlg(null);
        }
        else 
        {
            UIManager.inst.OpenDlg("Legend/LegendRecruitmentDlg", null, true, true, true);
        }
    }
    public void OnLegendItemClick(long legendId)
    {
        // Looks the legend up by the id that a filled slot passed in.
        LegendData legendData = DBManager.inst.DB_Legend.Datas[legendId];

        LegendDetailDlg.LegendDetailDlgParameter parameter = new LegendDetailDlg.LegendDetailDlgParameter();
        parameter.legendData = legendData;

        UIManager.inst.OpenDlg("Legend/LegendDetailDlg",
            parameter,
            true,
            true,
            true);
    }

    void ResultHandler(bool success, object result)
    {
        if (success)
        {
            DBManager.inst.DB_Legend.UpdateDatas(result, NetServerTime.inst.ServerTimestamp);
            Refresh();
        }
    }

    private void Clear()
    {
        for (int i = 0; i < lstItemUI.Count; i++)
        {
            // Each item is cleared before release so that a reused pool object carries no old
            // handler or icon.
            lstItemUI[i].Clear();
            m_ItemPool.Release(lstItemUI[i].gameObject);
        }

        lstItemUI.Clear();
    }

    public class LengendSortRule : IComparer<LegendData>
    {
        /// <summary>
        /// Orders by level, then power, then legend id, each descending. For example, two level 10
        /// legends with power 500 and 800 put the 800 one first.
        /// </summary>
        public int Compare(LegendData x, LegendData y)
        {
            if (x.Level > y.Level)
                return -1;
            if (x.Level < y.Level)
                return 1;
            if (x.Power > y.Power)
                return -1;
            if (x.Power < y.Power)
                return 1;
            if (x.LegendID > y.LegendID)
                return -1;

            return 1;
        }
    }

    private void Refresh()
    {
        Clear();
        var hereos = DBManager.inst.DB_Legend.GetTotalUnderRecruitLegends();
        title.text =  ScriptLocalization.Get("hero_altar_uppercase_hero_chamber", true);
        int ownheroCount = hereos.Count;
        hereos.Sort(new LengendSortRule());
        totalNum = DBManager.inst.DB_Legend.GetSlotNum();
        // More legends than slots gives a count toast, and only the first totalNum sorted legends
        // are shown. Exactly full gives the slots-full toast.
        if (ownheroCount > totalNum)
        {
            string overstring = string.Format("You have {0} heroes,but only {1} slot!", ownheroCount, totalNum);
            UIManager.inst.toast.Show(ScriptLocalization.Get(overstring,true));
        }
        else if (ownheroCount == totalNum)
        {
            string fullstring = ScriptLocalization.Get("toast_hero_slots_full", true);
            UIManager.inst.toast.Show(ScriptLocalization.Get(fullstring, true));
        }
        // Creates one pooled item per slot, all with hidden content, before any legend is placed.
        for (int i = 0; i < totalNum; i++)
        {
            var itemObject = m_ItemPool.AddChild(grid.gameObject);
            itemObject.SetActive(true);
            LegendItem uiItem = itemObject.GetComponent<LegendItem>();
            uiItem.Clear();
            uiItem.HideContent();
            lstItemUI.Add(uiItem);
        }

        int slotIndex = 0;
        foreach (LegendData pair in hereos)
        {
            if (slotIndex < totalNum)
            {
                LegendItem uiItem = lstItemUI[slotIndex++];
                // Routes taps back to OnLegendItemClick with the legend id.
                uiItem.LegendClickHandler = (value) => { OnLegendItemClick(value); };

                LegendInfo legendInfo = ConfigManager.inst.DB_Legend.GetLegendInfo(pair.LegendID);
                uiItem.SetData(pair.LegendID);
            }
        }
        grid.Reposition();
        scroll.ResetPosition();
        // The owned count can exceed the slot total shown next to it.
        ownLegend.text = ownheroCount.ToString();
        totalLegend.text = totalNum.ToString();
    }

    public void OnAddBtnPressed()
    {
        // At the slot limit, only a toast is shown.
        if (DBManager.inst.DB_Legend.IsMaxSlot())
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("legend_max_slot", true));
            return;
        }

        GetMoreLegendDlg.GetMoreSlotDialogParamer paramer = new GetMoreLegendDlg.GetMoreSlotDialogParamer();
        // Passes Refresh to the popup so it can rebuild the grid with the new slot count when it
        // calls back.
        paramer.RefreshHandler = Refresh;
        UIManager.inst.OpenPopup("GetMoreLegend", paramer);
    }

    public void OnCloseBtnClicked()
    {
        UIManager.inst.CloseDlg();

        Clear();
    }
}
