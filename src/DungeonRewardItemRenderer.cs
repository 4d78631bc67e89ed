/*
 * One reward tier in a ranking reward list: a title with the rank, and a table of pooled cells
 * with one cell for each reward entry that resolves to a known item. SetData initializes the pool
 * with the prefab and root, then rebuilds the list. Each rebuild first returns the previous cells
 * to the pool and clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonRewardItemRenderer : MonoBehaviour
{
    public UILabel rewardItemTitle;
    public GameObject itemPrefab;
    public GameObject itemRoot;
    public UITable table;

    private DungeonRankingRewardInfo _rewardInfo;

    private Dictionary<int, DungeonRewardSubItemRenderer> _itemDict = new Dictionary<int, DungeonRewardSubItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();
    
    public void SetData(DungeonRankingRewardInfo rewardInfo)
    {
        _rewardInfo = rewardInfo;
        _itemPool.Initialize(itemPrefab, itemRoot);
        UpdateUI();
    }

    public void ClearData()
    {
        // Each cell is deactivated and released to the pool before the dictionary and the pool are
        // cleared.
        foreach (KeyValuePair<int, DungeonRewardSubItemRenderer> kvp in _itemDict)
        {
            GameObject item = kvp.Value.gameObject;
            item.SetActive(false);
            _itemPool.Release(item);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
    }

    private DungeonRewardSubItemRenderer CreateItemRenderer(ItemStaticInfo itemInfo, int itemCount, int itemIndex)
    {
        GameObject item = _itemPool.AddChild(table.gameObject);
        item.SetActive(true);
       
        DungeonRewardSubItemRenderer renderer = item.GetComponent<DungeonRewardSubItemRenderer>();
        renderer.SetData(itemInfo, itemCount, itemIndex);

        return renderer;
    }

    private void UpdateUI()
    {
        ClearData();

        rewardItemTitle.text = string.Format(Utils.XLAT("event_rank_num"), _rewardInfo.ranking);
        if (_rewardInfo != null && _rewardInfo.Rewards != null)
        {
            int index = 0;
            foreach (KeyValuePair<string, int> kvp in _rewardInfo.Rewards.rewards)
            {
                // A key that fails to parse gives id 0, because TryParse writes 0 on failure.
                // Entries whose id has no item info get no cell.
                int itemID = 0;
                int.TryParse(kvp.Key, out itemID);
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemID);
                if (itemInfo != null)
                {
                    // index++ passes the current index to the cell and then increments, so each
                    // dictionary key is one higher: the first cell is drawn with index 0 and
                    // stored under 1. Skipped entries do not advance the index, so the frames keep
                    // alternating even with gaps.
                    DungeonRewardSubItemRenderer item = CreateItemRenderer(itemInfo, kvp.Value, index++);
                    _itemDict.Add(index, item);
                }
            }
        }
        // Repositioning runs once, after all the cells exist, so the table lays them out in a
        // single pass.
        Reposition();
    }
}
