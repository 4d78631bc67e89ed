/*
 * Base popup that lists the rewards of one trials reward config row in a scrolling grid. OnShow
 * prepares the pool, asks the subclass for the reward id through GetRewardId, and builds one slot
 * for the coin score (if positive) and one for each item entry. OnHide returns all slots to the
 * pool. ShowCollectEffect builds the same coin and item list as collect-effect data for subclasses
 * to call after a claim.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;

public class MerlinTrialsRewardBasePopup : Popup
{
    [SerializeField] UIScrollView _scrollView;
    [SerializeField] UIGrid _grid;
    [SerializeField] GameObject _itemPrefab;

    /// <summary>
    /// Keyed by item id, with -1 reserved for the coin slot, so the coin never clashes with an item
    /// id.
    /// </summary>
    protected Dictionary<int, MerlinTrialsRewardSlot> _itemDict = new Dictionary<int, MerlinTrialsRewardSlot>();
    
    /// <summary>
    /// Set from GetRewardId on each show, so a subclass's reward id is read again every time the
    /// popup appears.
    /// </summary>
    protected int _merlinTrialsRewardId;
    GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        _itemPool.Initialize(this._itemPrefab, this._grid.gameObject);

        // The override is called here, so a subclass must have its own data ready before
        // base.OnShow runs.
        _merlinTrialsRewardId = GetRewardId();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        ClearData();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Default of 0 for subclasses that do not override it.
    /// </summary>
    protected virtual int GetRewardId()
    {
        return 0;
    }

    protected void ShowCollectEffect()
    {
        List<Item2RewardInfo.Data> collection = new List<Item2RewardInfo.Data>();
        MerlinTrialsRewardsInfo info = ConfigManager.inst.DB_MerlinTrialsRewards.Get(_merlinTrialsRewardId);
        // If the row, its reward block or the item dictionary is missing, an empty list is still
        // passed to the collect effect.
        if (info != null && info.rewards != null && info.rewards.rewards != null)
        {
            if (info.score > 0)
            {
                Item2RewardInfo.Data data = new Item2RewardInfo.Data();
                data.image = MerlinTrialsPayload.Instance.MerlinCoinImagePath;
                // The coin entry uses the coin image path and no item id.
                data.count = info.score;
                collection.Add(data);
            }

            using (Dictionary<string, int>.Enumerator enumerator = info.rewards.rewards.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int itemId = 0;
                    int count = enumerator.Current.Value;
                    // Reward keys are item ids stored as strings; a key that does not parse
                    // becomes item 0.
                    int.TryParse(enumerator.Current.Key, out itemId);
                    Item2RewardInfo.Data data = new Item2RewardInfo.Data();
                    data.itemid = itemId;
                    data.count = count;
                    collection.Add(data);
                }
            }
        }

        DicePayload.Instance.ShowCollectEffect(collection);
    }

    void UpdateUI()
    {
        ClearData();

        MerlinTrialsRewardsInfo info = ConfigManager.inst.DB_MerlinTrialsRewards.Get(_merlinTrialsRewardId);
        if (info != null && info.rewards != null && info.rewards.rewards != null)
        {
            if (info.score > 0)
            {
                // The coin slot takes the score as its count and is flagged as coin, so it draws
                // the coin icon and not item 0.
                MerlinTrialsRewardSlot slot = GenerateSlot(0, info.score, true);
                _itemDict.Add(-1, slot);
            }

            using (Dictionary<string, int>.Enumerator enumerator = info.rewards.rewards.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int itemId = 0;
                    int count = enumerator.Current.Value;
                    int.TryParse(enumerator.Current.Key, out itemId);
                    MerlinTrialsRewardSlot slot = GenerateSlot(itemId, count);
                    // Only the first slot for a given item id is stored in the dictionary.
                    if (!_itemDict.ContainsKey(itemId))
                    {
                        _itemDict.Add(itemId, slot);
                    }
                }
            }
        }

        Reposition();
    }

    void ClearData()
    {
        using (var enumerator = _itemDict.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                // Each tracked slot is hidden and released before the dictionary and pool are
                // cleared.
                GameObject go = enumerator.Current.Value.gameObject;
                go.SetActive(false);
                _itemPool.Release(go);
            }
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    void Reposition()
    {
        _grid.repositionNow = true;
        _grid.Reposition();
        _scrollView.ResetPosition();
    }

    MerlinTrialsRewardSlot GenerateSlot(int itemId, int count, bool isCoin = false)
    {
        // New slots are parented to the grid, so Reposition can lay them out.
        GameObject go = this._itemPool.AddChild(this._grid.gameObject);
        go.SetActive(true);

        MerlinTrialsRewardSlot item = go.GetComponent<MerlinTrialsRewardSlot>();
        item.SetData(itemId, count, isCoin);
        return item;
    }

}
