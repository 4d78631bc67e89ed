/*
 * Lists the VIP items on sale as pooled rows in a scrolling grid. On show it subscribes to job
 * creation and builds one row for each current shop entry of each VIP item, with items ordered by
 * the price of their first shop entry. On close it hides, clears and releases every row back to
 * the pool, then unsubscribes. If a job with event JOB_VIP is created while the dialog is shown,
 * it goes back to the previous dialog.
 */
using UnityEngine;
using DB;
using System.Collections.Generic;
using UI;
using I2.Loc;

public class VIPItemsDlg : Dialog {
    public VIPListItem itemPrefab;
    public UILabel title;
    public UIGrid grid;
    public UIScrollView scrollView;
    public GameObject itemRoot;
    /// <summary>
    /// Holds every row created since the last Clear, so that Clear can release each one to the
    /// pool.
    /// </summary>
    public BetterList<VIPListItem> items = new BetterList<VIPListItem>();
    GameObjectPool pools = new GameObjectPool();

    void Awake()
    {
        itemRoot = gameObject;
        // itemPrefab must be assigned before Awake runs, or reading its gameObject here throws.
        pools.Initialize(itemPrefab.gameObject, itemRoot);
    }

    public void OnBackBtPress()
    {    
        UIManager.inst.BackToPreDlg();
    }

    public void OnCloseBackBtPress()
    {
        UIManager.inst.CloseDlg();
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The handler is removed in Clear, which runs from OnClose.
        JobManager.Instance.OnJobCreated += OnJobCreated;    
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
    }

    void UpdateUI()
    {  	
        // The scroll view stays hidden while rows are added; ResetTabel turns it back on and lays
        // the rows out.
        scrollView.gameObject.SetActive(false);
        

		List<ItemStaticInfo> allPackage = ItemBag.Instance.GetVIPItems();
        // The sort is ascending, and an item with no current shop entry counts as price 0. For
        // example, prices 300, none and 100 give the order none, 100, 300.
        allPackage.Sort(CompareItem);
		for (int j = 0; j < allPackage.Count; j++) {
			ItemStaticInfo itemInfo = allPackage [j];
            // An item with several current shop entries gets one row per entry, and an item with
            // none gets no row.
            List<ShopStaticInfo> subShopInfo = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(itemInfo.internalId);
            CreateBoostListItem(subShopInfo);
        }
        title.text = ScriptLocalization.Get("VIP");
        ResetTabel();
    }
	

    private int CompareItem(ItemStaticInfo a, ItemStaticInfo b)
    {
        // Only the price of each item's first shop entry is compared.
        List<ShopStaticInfo> subShopInfo = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(a.internalId);
        List<ShopStaticInfo> subShopInfoB = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(b.internalId);

        int itemAPrice = 0;
        int itemBPrice = 0;

        if (subShopInfo.Count > 0) {
            itemAPrice = ItemBag.Instance.GetShopItemPrice(subShopInfo[0].ID);
        }


        if (subShopInfoB.Count > 0) {
            itemBPrice = ItemBag.Instance.GetShopItemPrice(subShopInfoB[0].ID);
        }

        return itemAPrice.CompareTo(itemBPrice);
    }

    void OnJobCreated(long jobId)
    {
        JobHandle handle = JobManager.Instance.GetJob(jobId);
        // A job that is not found, or whose event is not JOB_VIP, is ignored.
        if (handle)
        {
            JobEvent evt = handle.GetJobEvent();
            if(evt == JobEvent.JOB_VIP)
            {
                UIManager.inst.BackToPreDlg();
            }
        }
    }

    void ResetTabel()
    {
        scrollView.gameObject.SetActive(true);
        grid.Reposition();
        scrollView.ResetPosition();
    }

    void OnRepositionHandler()
    {
        grid.onReposition -= OnRepositionHandler;
        scrollView.ResetPosition();
    }

    void CreateBoostListItem(List<ShopStaticInfo> shopInfo)
    {
        foreach (ShopStaticInfo info in shopInfo)
        {
            CreateBoostListItem(null, info);
        }
    }

    void CreateBoostListItem(ItemStaticInfo info, ShopStaticInfo shopInfo = null)
    {
        // The prefab is active only while the pool adds the row, then switched off again so the
        // template itself stays hidden.
        itemPrefab.gameObject.SetActive(true);
        GameObject item = pools.AddChild(grid.gameObject);
		// Returns the VIPListItem already on a pooled object, or adds one.
		VIPListItem owned = NGUITools.AddMissingComponent<VIPListItem>(item);
        // SetShopItem must come first: SetItem calls UpdateUI, which resolves a null item from the
        // shop entry.
        owned.SetShopItem(shopInfo);
        owned.SetItem(info, null);
        itemPrefab.gameObject.SetActive(false);
        items.Add(owned);
    }

    void Clear()
    {
		// Each row has its handlers and icon released by VIPListItem.Clear before it goes back to
		// the pool.
		foreach (VIPListItem item in items)
        {
            item.gameObject.SetActive(false);
            item.Clear();
            pools.Release(item.gameObject);
        }
        items.Clear();
        JobManager.Instance.OnJobCreated -= OnJobCreated;
    }
}
