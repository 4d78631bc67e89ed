/*
 * Shows the rewards of a bought shop entry as pooled slots in a scrollable table. OnShow reads the
 * shop entry from its parameter, binds the pool to the table and rebuilds the list. OnHide gives
 * every slot back to the pool.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class MerlinBuySuccessPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public MerlinTrialsShopSpecificInfo shopInfo;
    }

    [SerializeField]
    private UIScrollView _rewardScrollView;
    [SerializeField]
    private UITable _rewardTable;
    [SerializeField]
    private GameObject _rewardItemPrefab;

    private MerlinTrialsShopSpecificInfo _shopInfo;

    private Dictionary<int, MerlinTrialsRewardSlot> _rewardItemDict = new Dictionary<int, MerlinTrialsRewardSlot>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // If the parameter is missing or of another type, the previous _shopInfo is kept and shown
        // again.
        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            _shopInfo = parameter.shopInfo;
        }
        _itemPool.Initialize(_rewardItemPrefab, _rewardTable.gameObject);

        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        ClearReward();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateUI()
    {
        ClearReward();
        if (_shopInfo != null && _shopInfo.rewards != null && _shopInfo.rewards.rewards != null)
        {
            using (var enumerator = _shopInfo.rewards.rewards.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    int itemId = 0;
                    int count = current.Value;
                    // Reward keys are item ids stored as strings; a key that does not parse gives
                    // item id 0. Only the first slot for each parsed id is kept in
                    // _rewardItemDict.
                    int.TryParse(current.Key, out itemId);
                    MerlinTrialsRewardSlot slot = GenerateRewardSlot(itemId, count);
                    if (!_rewardItemDict.ContainsKey(itemId))
                    {
                        _rewardItemDict.Add(itemId, slot);
                    }
                }
            }
        }
        RepositionReward();
    }

    /// <summary>
    /// Hides each tracked slot and returns it to the pool, then empties both the dictionary and the
    /// pool. UpdateUI calls this first, so the list is rebuilt from scratch each time.
    /// </summary>
    private void ClearReward()
    {
        foreach (KeyValuePair<int, MerlinTrialsRewardSlot> kvp in _rewardItemDict)
        {
            GameObject itemInstance = kvp.Value.gameObject;
            itemInstance.SetActive(false);

            _itemPool.Release(itemInstance);
        }
        _rewardItemDict.Clear();
        _itemPool.Clear();
    }

    private void RepositionReward()
    {
        // The table is laid out before ResetPosition, so the scroll view measures the new content
        // and starts from its top.
        _rewardTable.repositionNow = true;
        _rewardTable.Reposition();
        _rewardScrollView.ResetPosition();
    }

    private MerlinTrialsRewardSlot GenerateRewardSlot(int itemId, int count)
    {
        GameObject obj = _itemPool.AddChild(_rewardTable.gameObject);
        obj.SetActive(true);

        MerlinTrialsRewardSlot slot = obj.GetComponent<MerlinTrialsRewardSlot>();
        slot.SetData(itemId, count, false);
        return slot;
    }
}
