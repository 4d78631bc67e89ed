/*
 * Shows a march's legends and troop types in two pooled grids inside one scroll view, reading the
 * march from DB_March by the marchId passed to OnShow. On the first OnShow the two GameObjectPools
 * are bound to their templates and grids. Each OnShow returns the previous showing's items to the
 * pools through Clear, then takes one new item per legend and one per troop key and fills it. The
 * lists lstMarchLegend and lstMarchTroop are the shared state that Clear walks to release items,
 * so every pooled item added must also be added to them. The close button closes the dialog and
 * releases the items the same way.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

public class MarchDetailDlg : Dialog
{
    /// <summary>
    /// Carries the id of the march to show; OnShow casts its argument to this type.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public long marchId;
    }

    public UIGrid legendGrid;
    public UIGrid troopGrid;
    public UIScrollView scrollView;
    public GameObject legendItemTemplate;
    public GameObject troopItemTemplate;
    public UILabel troopTotalAmount;
    public UILabel legendTotalAmount;

    /// <summary>
    /// Set once the pools are bound to their templates and grids, so later showings reuse them
    /// instead of initialising again.
    /// </summary>
    private bool m_Initialized;
    private GameObjectPool m_LegendPool = new GameObjectPool();
    private GameObjectPool m_TroopPool = new GameObjectPool();

    private int trooptotalamount;
    private int legendcount = 3;
    private int trooptype;
    private List<LegendItem> lstMarchLegend = new List<LegendItem>();
    private List<MarchTroopItemUI> lstMarchTroop = new List<MarchTroopItemUI>();

    /// <summary>
    /// Resets each item's contents before handing its GameObject back to its pool, then empties
    /// both lists so the next showing starts from zero items.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < lstMarchLegend.Count; i++)
        {
            lstMarchLegend[i].Clear();
            m_LegendPool.Release(lstMarchLegend[i].gameObject);
        }

        for (int i = 0; i < lstMarchTroop.Count; i++)
        {
            lstMarchTroop[i].Clear();
            m_TroopPool.Release(lstMarchTroop[i].gameObject);
        }

        lstMarchLegend.Clear();
        lstMarchTroop.Clear();
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;

        // The pools need their template and parent grid before AddChild is called, and they are
        // set up only on the first showing.
        if (!m_Initialized)
        {
            m_LegendPool.Initialize(legendItemTemplate, legendGrid.gameObject);
            m_TroopPool.Initialize(troopItemTemplate, troopGrid.gameObject);
            m_Initialized = true;
        }
       
        Clear();

       

        List<DB.LegendData> legenddata = new List<DB.LegendData>();
        legenddata.Clear();

        // Reset to zero so that a march with null legends shows 0 and creates no legend items.
        legendcount = 0;
        MarchData marchData = DBManager.inst.DB_March.Get(param.marchId);
        trooptotalamount =  marchData.troopsInfo.totalCount;

        if (marchData.legends != null)
        {
            legendcount=  marchData.legends.Count;
        }

        trooptype = marchData.troopsInfo.troops.Count;

        troopTotalAmount.text = trooptotalamount.ToString();
        legendTotalAmount.text = legendcount.ToString();

        // Lays all legends out in one row, each cell taking an equal share of the parent widget's
        // width. For example, a width of 300 with 3 legends gives cells 100 wide, and integer
        // division drops any remainder. The step is skipped for zero legends, which would
        // otherwise divide by zero.
        if (legendcount > 0)
        {
            legendGrid.maxPerLine = legendcount;
            int dW = legendGrid.gameObject.GetComponentInParent<UIWidget>().width;
            legendGrid.cellWidth = dW / (legendcount);
        }

        // Items are created empty and hidden first, then filled below in the order of
        // marchData.legends, matched by position through index.
        for (int i = 0; i < legendcount; i++)
        {
            GameObject obj = m_LegendPool.AddChild(legendGrid.gameObject);
            obj.SetActive(true);
            LegendItem temp = obj.GetComponent<LegendItem>();
            temp.Clear();
            temp.HideInfo();
            temp.HideContent();
            lstMarchLegend.Add(temp);
        }

        legenddata.Sort(new LengendSortRule());
        int index = 0;

        if (marchData.legends != null)
        {
            long id = 0;
            foreach (var legend in marchData.legends)
            {
                // Each legend entry is read as a string holding a number, which becomes the item's
                // id; the item is drawn at three-quarter scale.
                id = int.Parse(legend as string);
                LegendItem temp  = lstMarchLegend[index++];
                temp.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                temp.SetData(id);
            }
        }

        legendGrid.Reposition();
        this.scrollView.ResetPosition();

 
        // Creates one troop item per key in the troops dictionary, since trooptype holds that key
        // count; the fill loop below then takes the items by index.
        for (int i = 0; i < trooptype; i++)
        {
            GameObject obj = m_TroopPool.AddChild(troopGrid.gameObject);
            obj.SetActive(true);
            MarchTroopItemUI temp = obj.GetComponent<MarchTroopItemUI>();
            lstMarchTroop.Add(temp);
        }

        index = 0;
        if (marchData != null)
        {
            if (marchData.troopsInfo.troops != null)
            {
                foreach (var key in marchData.troopsInfo.troops.Keys)
                { 
                    Unit_StatisticsInfo d = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
                    MarchTroopItemUI temp = lstMarchTroop[index++];
                    // Reactivates every child of the pooled item, because MarchTroopItemUI.Clear
                    // hides its content object before the item is released.
                    foreach (Transform child in temp.transform)
                    {
                        child.gameObject.SetActive(true);
                    }
                    int totalCount = marchData.troopsInfo.troops[key].Count;
                    d = ConfigManager.inst.DB_Unit_Statistics.GetData(key);

                    temp.SetTroopInfo(d, totalCount);
                }
            }
        }
        troopGrid.Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Clear runs after the dialog closes and returns the items to their pools; OnShow also calls
    /// Clear, so leftover items are released on the next showing at the latest.
    /// </summary>
    public void OnCloseBtnClicked()
    {
        UIManager.inst.CloseDlg();
        Clear();
    }

    /// <summary>
    /// Orders legends by Level, highest first, then by Power, highest first, then by LegendID,
    /// highest first. For example, a level 5 legend sorts before a level 3 legend whatever their
    /// power.
    /// </summary>
    public class LengendSortRule : IComparer<DB.LegendData>
    {
        public int Compare(LegendData x, LegendData y)
        {
            if (x.Level > y.Level)
            {
                return -1;
            }
            else if (x.Level < y.Level)
            {
                return 1;
            }
            else
            {
                if (x.Power > y.Power)
                {
                    return -1;
                }
                else if (x.Power < y.Power)
                {
                    return 1;
                }
                else
                {
                    if (x.LegendID > y.LegendID)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
        }
    }
}
