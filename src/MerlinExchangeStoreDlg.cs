/*
 * Lists the Merlin coin shop as pooled slots, filtered by a category button bar and sorted by
 * ascending priority. OnCreate binds the pool and bar, subscribes to user data updates, shows the
 * coin balance and hides category buttons that have no items. It then builds the "all" list.
 * OnClose returns the slots, unsubscribes and detaches the bar handler. A user data update redraws
 * the balance for the current player and recolors every slot's price.
 */
using DB;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class MerlinExchangeStoreDlg : Dialog
{
    [SerializeField]
    private UIButtonBar _buttonBar;
    [SerializeField]
    private UILabel _labelMerlinCoinCount;
    [SerializeField]
    private UITexture _textureMerlinCoin;
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UITable _table;
    [SerializeField]
    private GameObject _itemPrefab;

    Dictionary<int, MerlinExchangeSlot> _itemDict = new Dictionary<int, MerlinExchangeSlot>();
    GameObjectPool _itemPool = new GameObjectPool();

    /// <summary>
    /// Index i matches button-bar selection index i. Each entry other than "all" is compared with
    /// ItemStaticInfo.Category.
    /// </summary>
    private readonly string[] MERLIN_SHOPITEM_CATEGORIES = new string[] { "all", "general", "resources", "speed up", "combat", "chest"};

    public override void OnCreate(UIControler.UIParameter orgParam)
    {
        base.OnCreate(orgParam);

        _itemPool.Initialize(_itemPrefab, _table.gameObject);
        _buttonBar.SelectedIndex = 0;
        // Out-of-range indices from the bar are ignored by OnCategorySelected.
        _buttonBar.OnSelectedHandler = OnCategorySelected;      //type match delegate 

        AddEventHandler();
        ShowMainContent();
        UpdateButtonStatus();
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        ClearData();
        RemoveEventHandler();
        _buttonBar.OnSelectedHandler = null;
    }

    void OnCategorySelected(int index)
    {
        if (index >= 0 && index < MERLIN_SHOPITEM_CATEGORIES.Length)
        {
            UpdateUI(MERLIN_SHOPITEM_CATEGORIES[index]);
        }
    }

    private void ShowMainContent()
    {
        _labelMerlinCoinCount.text = Utils.FormatThousands(PlayerData.inst.userData.MerlinCoin.ToString());

        BuilderFactory.Instance.HandyBuild(_textureMerlinCoin, MerlinTrialsPayload.Instance.MerlinCoinImagePath);
    }

    /// <summary>
    /// Category i maps to _buttonBar.buttons[i * 2], whose parent object is hidden when no shop
    /// item has that category. "all" is never hidden. The bar's own UITable is then laid out again,
    /// so the remaining buttons close the gaps. The check does nothing if the bar has no UITable.
    /// </summary>
    private void UpdateButtonStatus()
    {
        UITable table = _buttonBar.GetComponent<UITable>();
        if (table != null)
        {
            for (int i = 0; i < MERLIN_SHOPITEM_CATEGORIES.Length; i++)
            {
                List<MerlinTrialsShopInfo> shopList = ConfigManager.inst.DB_MerlinTrialsShop.GetInfoList();
                string category = MERLIN_SHOPITEM_CATEGORIES[i];
                bool hasItem = false;
                switch (category)
                {
                    case "all":
                        {
                            hasItem = true;         //"all" standalone is true 
                            break;
                        }
                    default:
                        {
                            for (int j = 0; j < shopList.Count; j++)
                            {
                                ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopList[j].itemId);
                                if (item != null && item.Category == category)
                                {
                                    hasItem = true;
                                }
                            }
                            break;
                        }
                }
                if (!hasItem && _buttonBar.buttons != null && i * 2 < _buttonBar.buttons.Length)
                {
                    NGUITools.SetActive(_buttonBar.buttons[i * 2].transform.parent.gameObject, false);
                }
            }
            table.repositionNow = true;
            table.Reposition();
        }
    }

    /// <summary>
    /// Rebuilds the slots for one category. Items whose config is missing are left out of every
    /// category except "all". The dictionary key is the slot's position after sorting by ascending
    /// priority.
    /// </summary>
    private void UpdateUI(string category = "all")
    {
        ClearData();
        List<MerlinTrialsShopInfo> shopList = ConfigManager.inst.DB_MerlinTrialsShop.GetInfoList();
        List<MerlinTrialsShopInfo> shopInfos = new List<MerlinTrialsShopInfo>();
        switch (category)
        {
            case "all":
                {
                    shopInfos = shopList;
                    break;
                }
            default:
                {
                    for (int i = 0; i < shopList.Count; i++)
                    {
                        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(shopList[i].itemId);
                        if (item != null && item.Category == category)
                        {
                            shopInfos.Add(shopList[i]);
                        }
                    }
                    break;
                }
        }

        // List.Sort is not stable, so entries with equal priority may appear in any order.
        shopInfos.Sort((a, b) => a.priority.CompareTo(b.priority));         //sorting by priority

        for (int i = 0; i < shopInfos.Count; i++)
        {
            MerlinExchangeSlot itemSlot = GenerateSlot(shopInfos[i]);
            _itemDict.Add(i, itemSlot);
        }

        Reposition();
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;
    }

    /// <summary>
    /// Only the current player's update changes the balance label. Every update recolors each slot,
    /// because the slot compares the price with the player's coins.
    /// </summary>
    private void OnUserDataUpdate(long userId)
    {
        if (userId == PlayerData.inst.uid)
        {
            ShowMainContent();
        }

        foreach (KeyValuePair<int, MerlinExchangeSlot> kvp in _itemDict)
        {
            kvp.Value.RefreshUI();
        }
    }

    /// <summary>
    /// Hides and pools every slot, then empties the dictionary and the pool. UpdateUI and OnClose
    /// both rely on this to start from an empty table.
    /// </summary>
    private void ClearData()
    {
        foreach (KeyValuePair<int, MerlinExchangeSlot> kvp in _itemDict)
        {
            GameObject itemInstance = kvp.Value.gameObject;
            itemInstance.SetActive(false);

            _itemPool.Release(itemInstance);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        _table.repositionNow = true;
        _table.Reposition();
        _scrollView.ResetPosition();
    }

    private MerlinExchangeSlot GenerateSlot(MerlinTrialsShopInfo shopInfo)
    {
        GameObject obj = _itemPool.AddChild(_table.gameObject);
        obj.SetActive(true);

        MerlinExchangeSlot slot = obj.GetComponent<MerlinExchangeSlot>();
        slot.SetData(shopInfo);
        return slot;
    }
}
