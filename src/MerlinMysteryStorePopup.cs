/*
 * Shows a shop popup with a scrolling list of shop entries on one side and a detail panel for the
 * entry the player presses on the other, plus a per-second countdown to the shop's end time.
 * OnShow stores the trials main id, subscribes to the per-second tick, fills the countdown at once
 * and builds the list. Pressing a slot fills the detail panel and rebuilds the reward grid beneath
 * it. One object pool creates both the list slots and the reward slots. OnHide empties both,
 * releasing their objects to the pool, and drops the tick subscription.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class MerlinMysteryStorePopup : Popup
{
    /// <summary>
    /// Carries the trials main id that picks which entries the shop lists; zero or less keeps the
    /// full shop table.
    /// </summary>
    public class Parameter : PopupParameter
    {
        public int merlinTrialsMainId;
    }

    [SerializeField] private UILabel _labelExpiredTime;
    [SerializeField] private ItemIconRenderer _itemIcon;
    [SerializeField] private UILabel _labelItemName;
    [SerializeField] private UILabel _labelItemDescription;
    [SerializeField] private UILabel _labelNoSelectedHint;
    [SerializeField] private UISprite _spriteSelectedFrame;
    [SerializeField] private UIScrollView _scrollView;
    [SerializeField] private UITable _table;
    [SerializeField] private GameObject _itemPrefab;

    [SerializeField] private UIScrollView _rewardScrollView;
    [SerializeField] private UIGrid _rewardGrid;
    [SerializeField] private GameObject _rewardItemPrefab;

    private int _merlinTrialsMainId;
    /// <summary>
    /// List slots keyed by their position in the source list (0, 1, 2, ...), so keys are unique for
    /// one build.
    /// </summary>
    private Dictionary<int, MerlinMysterySlot> _itemDict = new Dictionary<int, MerlinMysterySlot>();
    /// <summary>
    /// Reward slots keyed by parsed item id, so each reward item gets at most one tracked entry.
    /// </summary>
    private Dictionary<int, MerlinTrialsRewardSlot> _rewardItemDict = new Dictionary<int, MerlinTrialsRewardSlot>();
    /// <summary>
    /// Serves both the list slots and the reward slots; each builder calls Initialize with its own
    /// prefab and parent before it adds children.
    /// </summary>
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            _merlinTrialsMainId = param.merlinTrialsMainId;
        }
        AddEventHandler();
        // Fills the countdown label at once instead of leaving it empty until the first tick;
        // OnSecond ignores its argument.
        OnSecond(0);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Hides the panel, then returns reward slots and list slots to the pool, then stops the
        // tick, so nothing left over appears when the popup opens again.
        HideLeftContent();
        ClearReward();
        ClearData();
        RemoveEventHandler();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecond;
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= OnSecond;
    }

    private void OnSecond(int time)
    {
        // Remaining seconds are end time minus server time, e.g. end 10000 and now 9400 give 600
        // seconds, which FormatTime turns into text.
        _labelExpiredTime.text = Utils.FormatTime(MerlinTrialsHelper.inst.GetMysteryShopEndTime(_merlinTrialsMainId) - NetServerTime.inst.ServerTimestamp, true, false);
    }

    private void UpdateUI()
    {
        _itemPool.Initialize(_itemPrefab, _table.gameObject);
        ClearData();
        List<MerlinTrialsShopSpecificInfo> shopSpecificInfos = ConfigManager.inst.DB_MerlinTrialsShopSpecific.GetInfoList();
        // Starts from the full shop table and uses the main entry's own list only when the id is
        // positive and the entry exists.
        if (_merlinTrialsMainId > 0)
        {
            MerlinTrialsMainInfo merlinMainInfo = ConfigManager.inst.DB_MerlinTrialsMain.Get(_merlinTrialsMainId);
            if (merlinMainInfo != null)
            {
                shopSpecificInfos = merlinMainInfo.MerlinTrialsIapInfoList;
            }
        }
        if (shopSpecificInfos != null)
        {
            // A null list leaves the table empty, and Reposition still runs.
            for(int i = 0; i < shopSpecificInfos.Count; i++)
            {
                MerlinMysterySlot slot = GenerateSlot(shopSpecificInfos[i]);
                _itemDict.Add(i, slot);
            }
        }
        Reposition();
        _labelNoSelectedHint.text = Utils.XLAT("trial_mystery_shop_no_good");
        // Nothing is selected after a rebuild, so only the hint shows until a slot is pressed.
        HideLeftContent();
    }

    private void HideLeftContent()
    {
        NGUITools.SetActive(_labelNoSelectedHint.gameObject, true);
        NGUITools.SetActive(_spriteSelectedFrame.gameObject, false);
        NGUITools.SetActive(_itemIcon.gameObject, false);
        NGUITools.SetActive(_labelItemName.gameObject, false);
        NGUITools.SetActive(_labelItemDescription.gameObject, false);
    }

    private void ShowLeftContent(MerlinTrialsShopSpecificInfo shopInfo)
    {
        // With a null entry the widgets still appear and keep their previous texts, and ShowReward
        // only clears the grid.
        if (shopInfo != null)
        {
            _itemIcon.SetData(shopInfo.ImagePath);
            _labelItemName.text = shopInfo.Name;
            _labelItemDescription.text = shopInfo.Description;
        }
        NGUITools.SetActive(_labelNoSelectedHint.gameObject, false);
        NGUITools.SetActive(_spriteSelectedFrame.gameObject, true);
        NGUITools.SetActive(_itemIcon.gameObject, true);
        NGUITools.SetActive(_labelItemName.gameObject, true);
        NGUITools.SetActive(_labelItemDescription.gameObject, true);
        ShowReward(shopInfo);
    }

    private void ShowReward(MerlinTrialsShopSpecificInfo shopInfo)
    {
        // Points the shared pool at the reward prefab and grid before clearing and adding reward
        // slots.
        _itemPool.Initialize(_rewardItemPrefab, _rewardGrid.gameObject);
        ClearReward();
        if (shopInfo != null && shopInfo.rewards != null && shopInfo.rewards.rewards != null)
        {
            foreach (var pair in shopInfo.rewards.rewards)
            {
                // Reward keys are strings holding item ids and values are counts, e.g. "1001" with
                // 5 gives item 1001 times 5; a key that does not parse gives item id 0.
                int itemId = 0;
                int count = pair.Value;
                int.TryParse(pair.Key, out itemId);
                MerlinTrialsRewardSlot slot = GenerateRewardSlot(itemId, count);
                if (!_rewardItemDict.ContainsKey(itemId))
                {
                    _rewardItemDict.Add(itemId, slot);
                }
            }
        }
        RepositionReward();
    }

    private void ClearReward()
    {
        foreach (var pair in _rewardItemDict)
        {
            GameObject go = pair.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _rewardItemDict.Clear();
        _itemPool.Clear();
    }

    private void RepositionReward()
    {
        _rewardGrid.repositionNow = true;
        _rewardGrid.Reposition();
        _rewardScrollView.ResetPosition();
    }

    private MerlinTrialsRewardSlot GenerateRewardSlot(int itemId, int count)
    {
        GameObject child = _itemPool.AddChild(_rewardGrid.gameObject);
        child.SetActive(true);
        MerlinTrialsRewardSlot slot = child.GetComponent<MerlinTrialsRewardSlot>();
        slot.SetData(itemId, count, false);
        return slot;
    }



    private void OnItemPressed(MerlinTrialsShopSpecificInfo shopInfo)
    {
        ShowLeftContent(shopInfo);
    }

    private void ClearData()
    {
        foreach (var pair in _itemDict)
        {
            // Unsubscribes before the object goes back to the pool; GenerateSlot subscribes again
            // on reuse, so without this a reused slot would call OnItemPressed more than once per
            // press.
            pair.Value.OnItemPressCallback -= OnItemPressed;
            GameObject go = pair.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        // Sets repositionNow and also calls Reposition, then resets the scroll view so the list
        // starts at its top.
        _table.repositionNow = true;
        _table.Reposition();
        _scrollView.ResetPosition();
    }

    private MerlinMysterySlot GenerateSlot(MerlinTrialsShopSpecificInfo shopInfo)
    {
        GameObject child = _itemPool.AddChild(_table.gameObject);
        child.SetActive(true);
        MerlinMysterySlot slot = child.GetComponent<MerlinMysterySlot>();
        slot.SetData(shopInfo);
        slot.OnItemPressCallback += OnItemPressed;
        return slot;
    }
}
