/*
 * Lists the VIP point items as pooled rows in the same way as VIPItemsDlg. Here the items are
 * ordered by Priority and the list uses the vip_title text. Rows are built on show and released on
 * close. A created JOB_VIP job returns to the previous dialog.
 */
using UnityEngine;
using DB;
using System.Collections.Generic;
using UI;
using I2.Loc;

public class VIPPointItemsDlg : Dialog {
    public VIPListItem itemPrefab;
    public UILabel title;
    public UIGrid grid;
    public UIScrollView scrollView;
    public GameObject itemRoot;
    public BetterList<VIPListItem> items = new BetterList<VIPListItem>();
    GameObjectPool pools = new GameObjectPool();

    void Awake()
    {
        itemRoot = gameObject;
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
        // The scroll view stays hidden while rows are added; ResetTabel shows it again and lays
        // the rows out.
        scrollView.gameObject.SetActive(false);        

		List<ItemStaticInfo> allPackage = ItemBag.Instance.GetVIPPointItems();
        allPackage.Sort(CompareItem);
		for (int j = 0; j < allPackage.Count; j++) {
			ItemStaticInfo itemInfo = allPackage [j];
            // Each current shop entry of an item gets its own row, and an item with no entries
            // gets none.
            List<ShopStaticInfo> subShopInfo = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(itemInfo.internalId);
            CreateBoostListItem(subShopInfo);
        }
        title.text = ScriptLocalization.Get("vip_title");
        ResetTabel();
    }
	

    private int CompareItem(ItemStaticInfo a, ItemStaticInfo b)
    {
        // Ascending order, so a lower Priority value is listed first.
        return a.Priority.CompareTo(b.Priority);
    }

    void OnJobCreated(long jobId)
    {
        JobHandle handle = JobManager.Instance.GetJob(jobId);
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
        // The template is active only while the pool adds a row, then switched off again.
        itemPrefab.gameObject.SetActive(true);
        GameObject item = pools.AddChild(grid.gameObject);
		VIPListItem owned = NGUITools.AddMissingComponent<VIPListItem>(item);
        // Must come before SetItem, which looks up the null item from this shop entry.
        owned.SetShopItem(shopInfo);
        owned.SetItem(info, null);
        itemPrefab.gameObject.SetActive(false);
        items.Add(owned);
    }

    void Clear()
    {
		// Each row's handlers and icon are released before the row goes back to the pool.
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
