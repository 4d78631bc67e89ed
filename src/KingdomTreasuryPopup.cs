/*
 * Displays a kingdom's treasury from a Hashtable passed in the Parameter. OnShow stores it,
 * prepares the item pool and calls ShowKingdomTreasury. That method reads the coin total and the
 * per-resource amounts, and builds one pooled KingdomTreasuryItemRenderer row per resource under
 * the grid. OnHide returns the rows to the pool. The two view buttons pass the "assign_log" or
 * "tax_log" list from the same Hashtable to KingdomTreasuryRecordPopup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

/// <summary>
/// handle the ui logic of kingdom treasury
/// </summary>
public class KingdomTreasuryPopup : global::UI.Popup
{
    public UILabel kingdomSilverAmount;
    public UITexture kingdomTreasuryFrame;
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private Hashtable _kingdomTreasuryData;
    /// <summary>
    /// Rows currently on screen, keyed by the order they were created in; ClearData walks this to
    /// release them.
    /// </summary>
    private Dictionary<int, KingdomTreasuryItemRenderer> _itemDict = new Dictionary<int, KingdomTreasuryItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // handle paramter
        Parameter param = orgParam as Parameter;
        // Without a Parameter, the Hashtable from the previous showing is kept.
        if (param != null)
        {
            _kingdomTreasuryData = param.kingdomTreasuryData;
        }

        // Must run before ShowKingdomTreasury, whose ClearData and CreateItemRenderer both use the
        // pool.
        _itemPool.Initialize(itemPrefab, itemRoot);
        
        ShowKingdomTreasury();
    }

    public override void OnHide(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        ClearData();
    }

    /// <summary>
    /// handle the event when the close button be pressed
    /// </summary>
    public void OnCloseBtnPressed()
    {
        global::UI.UIManager.inst.ClosePopup(ID);
    }

    public void OnViewAllotBtnPressed()
    {
        // When no treasury data is held, the record popup gets a null list.
        global::UI.UIManager.inst.OpenPopup("Wonder/KingdomTreasuryRecordPopup", new KingdomTreasuryRecordPopup.Parameter()
        {
            recordType = "assign_log",    
            recordData = _kingdomTreasuryData != null ? _kingdomTreasuryData["assign_log"] as ArrayList : null,
        });
    }

    public void OnViewTollageBtnPressed()
    {
        global::UI.UIManager.inst.OpenPopup("Wonder/KingdomTreasuryRecordPopup", new KingdomTreasuryRecordPopup.Parameter()
        {
            recordType = "tax_log",
            recordData = _kingdomTreasuryData != null ? _kingdomTreasuryData["tax_log"] as ArrayList : null,
        });
    }

    /// <summary>
    /// show the kingdom's treasury
    /// </summary>
    private void ShowKingdomTreasury()
    {
        BuilderFactory.Instance.HandyBuild(kingdomTreasuryFrame, "Texture/GUI_Textures/treasury_top_banner", null);

        // Releases rows from a previous showing so they are not added to the grid and to _itemDict
        // a second time.
        ClearData();

        // Stays 0 when there is no data, so the silver label then shows 0.
        long kingdomCoin = 0L;

        if (_kingdomTreasuryData != null)
        {
            // The coin total fills the kingdom silver label rather than a resource row.
            DatabaseTools.UpdateData(_kingdomTreasuryData, "kingdom_coin", ref kingdomCoin);

            Hashtable kingdomResourceData = _kingdomTreasuryData["resource"] as Hashtable;
            long food = 0L;
            long wood = 0L;
            long ore = 0L;
            long silver = 0L;
            long steel = 0L;

            // Amounts start at 0, so a missing "resource" table still yields four rows showing 0.
            if (kingdomResourceData != null)
            {
                DatabaseTools.UpdateData(kingdomResourceData, "food", ref food);
                DatabaseTools.UpdateData(kingdomResourceData, "wood", ref wood);
                DatabaseTools.UpdateData(kingdomResourceData, "ore", ref ore);
                DatabaseTools.UpdateData(kingdomResourceData, "silver", ref silver);
                DatabaseTools.UpdateData(kingdomResourceData, "steel", ref steel);
            }

            // add resource item
            Dictionary<string, long> resDict = new Dictionary<string, long>();
            // Rows are built for food, wood, ore and silver.
            resDict.Add("food", food);
            resDict.Add("wood", wood);
            resDict.Add("ore", ore);
            resDict.Add("silver", silver);

            int i = 0;
            foreach (var resType in resDict.Keys)
            {
                // Zero amounts get a row here, unlike record rows, which need a positive amount;
                // only a negative amount drops a row. For example, food 0 gives a row reading 0.
                if (resDict[resType] >= 0)
                {
                    KingdomTreasuryItemRenderer item = CreateItemRenderer(resType, resDict[resType]);
                    _itemDict.Add(i++, item);
                }
            }
        }

        kingdomSilverAmount.text = Utils.FormatThousands(kingdomCoin.ToString());

        Reposition();
    }

    /// <summary>
    /// clear the old data
    /// </summary>
    private void ClearData()
    {
        // Each row is hidden and handed back to the pool, then the dictionary and the pool are
        // both cleared, so the next ShowKingdomTreasury starts with no rows.
        foreach (var item in _itemDict)
        {
            var itemObj = item.Value.gameObject;
            itemObj.SetActive(false);
            _itemPool.Release(itemObj);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    /// <summary>
    /// reposition the grid
    /// </summary>
    private void Reposition()
    {
        // Setting repositionNow and calling Reposition lays out the new rows at once. The scroll
        // view is then reset to its start so it fits the new content.
        grid.repositionNow = true;
        grid.Reposition();
        scrollView.ResetPosition();
        // refresh the scroll view
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    /// <summary>
    /// create a item renderer at runtime
    /// </summary>
    private KingdomTreasuryItemRenderer CreateItemRenderer(string resType, long resAmount)
    {
        // Takes a pooled object parented to the grid, activates it and fills it; the caller
        // records it in _itemDict.
        GameObject item = _itemPool.AddChild(grid.gameObject);
        item.SetActive(true);
        KingdomTreasuryItemRenderer itemRenderer = item.GetComponent<KingdomTreasuryItemRenderer>();
        itemRenderer.SetData(resType, resAmount);
        return itemRenderer;
    }

    #region parameter
    public class Parameter : global::UI.Popup.PopupParameter
    {
        public Hashtable kingdomTreasuryData;
    }
    #endregion
}
