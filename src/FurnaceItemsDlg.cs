/*
 * Lists the disbandable items for the tab chosen on the button bar, taken from DB_MagicSelter
 * config, and lets the player pick amounts to feed into FurnaceRewards. One FurnaceItem cell per
 * item id is created on first need and cached in totals. Switching tabs reuses cached cells and
 * hides those not in the new list. A picked amount becomes a reward entry through the config's
 * disband-to-reward mapping, and rewards events flow back to clear cells. Handlers are attached in
 * OnOpen and detached in OnClose, which also releases textures and empties the cache.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

public class FurnaceItemsDlg : Dialog
{
    public UILabel title;
    public UIGrid[] contents;
    public UIScrollView[] scrolls;
    public UIButtonBar bar;
    public FurnaceItem itemPrefab;
    public FurnaceRewards rewards;
    public GameObject empty;

    /// <summary>
    /// Only the first grid and scroll view are used, whatever tab is selected.
    /// </summary>
    private UIGrid Content { get { return contents[0]; } }
    private UIScrollView Scroll { get { return scrolls[0]; } }
    /// <summary>
    /// Keyed by item id. Cells are hidden rather than destroyed, so entries survive tab switches
    /// until OnClose clears the map.
    /// </summary>
    private Dictionary<int, FurnaceItem> totals = new Dictionary<int, FurnaceItem>();

    private void OnViewChange(int index)
    {
        NGUITools.SetActive(Scroll.gameObject, true);
        var data = GetData();
        NGUITools.SetActive(empty, data.Count == 0);
        UpdateUI();
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        AddEventHandler();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Returns to the first tab each time the dialog is shown.
        this.bar.SelectedIndex = 0;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        RemoveEventHandler();
        var e = totals.Values.GetEnumerator();
        while (e.MoveNext())
        {
            if(e.Current != null)
                e.Current.Dispose();
        }
        rewards.Dispose();
        totals.Clear();
    }

    private void RefreshLeftArea()
    { 
    }

    private List<ItemStaticInfo> FilterData(List<ItemStaticInfo> sources, ItemBag.ItemType type)
    {
        List<ItemStaticInfo> result = new List<ItemStaticInfo>();
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].Type == type && ItemBag.Instance.GetItemCount(sources[i].internalId) > 0)
            {
                result.Add(sources[i]);
            }
        }
        return result;
    }


    private List<ItemStaticInfo> GetData()
    {
        var data = ConfigManager.inst.DB_MagicSelter.GetAllDisbandItems(bar.SelectedIndex);
        return data;
    }

    /// <summary>
    /// Each cell's OnItemSelected is reassigned on every pass, so handlers never pile up. Example:
    /// tab 0 lists ids A and B, and tab 1 lists B and C. After switching, B's cell is reused, C's
    /// cell is created, and A's cell is hidden by the loop below.
    /// </summary>
    private void UpdateUI()
    {
        var list = GetData();
        NGUITools.SetActive(empty, list.Count == 0);
        var dic = new Dictionary<int, bool>();
        for (int i = 0; i < list.Count; i++)
        {
            FurnaceItem tmpItem = GetItem(list[i].internalId);
            tmpItem.OnItemSelected = OnItemSelectedHandler;
            // Add throws if the config list repeats an id.
            dic.Add(list[i].internalId, true);
            tmpItem.SetData(list[i].internalId);
        }

        var e = totals.Keys.GetEnumerator();
        while (e.MoveNext())
        {
            var k = e.Current;
            if (!dic.ContainsKey(k))
            {
                NGUITools.SetActive(totals[k].gameObject, false);
            }
        }

        Content.Reposition();
        Scroll.ResetPosition();
    }

    private void OnItemSelectedHandler(int itemId, int count)
    {
        // Items with no configured reward are ignored. A count of 0 reaches rewards.Add when a
        // selection is cancelled.
        var rewardInfo = ConfigManager.inst.DB_MagicSelter.GetRewardItem(itemId);
        if(rewardInfo != null)
            rewards.Add(rewardInfo.internalId , itemId , count);
    }

    private FurnaceItem GetItem(int itemId)
    {
        if (totals.ContainsKey(itemId))
        {
            NGUITools.SetActive(totals[itemId].gameObject, true);
            return totals[itemId];
        }
        
        GameObject go = NGUITools.AddChild(Content.gameObject, itemPrefab.gameObject);
        FurnaceItem item = go.GetComponent<FurnaceItem>();
        // A new cell records the tab that first needed it.
        item.containIndex = bar.SelectedIndex;
        NGUITools.SetActive(go, true);
        totals.Add(itemId, item);

        return item;
    }

    private void AddEventHandler()
    {
        bar.OnSelectedHandler += OnViewChange;
        rewards.OnSelterDelegate += OnSelterHandler;
        rewards.OnItemUnSelected += OnUnSelectedItemFromReward;
        DBManager.inst.DB_Item.onDataRemove += OnItemDataRemove;
        DBManager.inst.DB_Item.onDataUpdated += OnItemDataUpdate;
    }

    /// <summary>
    /// Several disband items can map to one reward. Each of them that has a cell gets its selection
    /// cleared and reports a count of 0 back to rewards.
    /// </summary>
    private void OnUnSelectedItemFromReward(int rewardId)
    {
        var disbandItemIds = ConfigManager.inst.DB_MagicSelter.GetDisbandItemFromRewardItem(rewardId);
        for (int i = 0; i < disbandItemIds.Count; i++)
        {
            if (totals.ContainsKey(disbandItemIds[i]))
            {
                totals[disbandItemIds[i]].Clear();
                rewards.Add(rewardId, disbandItemIds[i], 0);
            }
        }
    }

    /// <summary>
    /// Clears every cell. A cell whose stock reached zero hides itself and returns false, and only
    /// then is the grid repositioned.
    /// </summary>
    private void OnSelterHandler()
    {
        bool needReposition = false;
        var e = totals.Values.GetEnumerator();
        while (e.MoveNext())
        {
            if (e.Current != null && !e.Current.Clear())
            {
                needReposition = true;
            }
        }

        if (needReposition)
        {
            Content.Reposition();
        }
    }

    private void RemoveEventHandler()
    {
        rewards.OnSelterDelegate -= OnSelterHandler;
        rewards.OnItemUnSelected -= OnUnSelectedItemFromReward;
        bar.OnSelectedHandler -= OnViewChange;
        rewards.OnItemUnSelected = null;
        DBManager.inst.DB_Item.onDataRemove -= OnItemDataRemove;
        DBManager.inst.DB_Item.onDataUpdated -= OnItemDataUpdate;
    }

    private void OnInventoryDataRemove(long uid, long itemId)
    {
        if (uid == PlayerData.inst.uid)
        {
        }
    }

    private void OnInventoryDataUpdate(long uid, long itemId)
    {
        if (uid == PlayerData.inst.uid)
        {
        }
    }

    private void OnItemDataRemove(int itemId)
    {
        RemoveItem(itemId);
    }

    private void OnItemDataUpdate(int itemId)
    {
        RefreshItem(itemId);
    }
    private void RefreshItem(int itemId)
    {
        if (totals.ContainsKey(itemId))
        {
            var item = totals[itemId];
            item.Refresh();
        }
    }

    /// <summary>
    /// Only the cell is hidden. The empty marker still follows the config list count, not the
    /// number of visible cells.
    /// </summary>
    private void RemoveItem(int itemId)
    {
        if (totals.ContainsKey(itemId))
        {
            var item = totals[itemId];
            NGUITools.SetActive(item.gameObject, false);
            var data = GetData();
            NGUITools.SetActive(empty, data.Count == 0);
            Content.Reposition();
        }
    }

}
