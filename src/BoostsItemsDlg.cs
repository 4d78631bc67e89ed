/*
 * Lists the items that can start one item-based boost type, each with buy and use buttons.
 * BoostMenuItem opens the dialog with a BuffFromItemData. When the parameter carries only a
 * category and subtype, CreateUIData finds the matching boost config itself. OnShow fills a pooled
 * grid with one BoostsListItem per item from FindItems, each paired with its shop entry, and
 * OnClose returns every row to the pool. Rows refresh themselves when item counts change. Buying
 * or using an item returns to BoostMenuDlg with its scroll position kept.
 */
using System.Collections.Generic;
using DB;
using UnityEngine;
using I2.Loc;
using UI;

public class BoostsItemsDlg : UI.Dialog
{
    /// <summary>
    /// Takes the first Item2Boosts entry whose category and type match the parameter. If none
    /// matches, Data stays unset and Refresh is not called.
    /// </summary>
    private void CreateUIData()
    {
        _data = new BuffFromItemData();
        _data.Category = _param.Type;
        _data.Type = _param.SubType;

        foreach(var boost in ConfigManager.inst.DB_Boosts.Item2Boosts.Values)
        {
            if(boost.Category == _data.Category && _data.Type == boost.Type)
            {
                _data.Data = boost;
                _data.Refresh();
                break;
            }
        }
    }


    public class BoostListDialogParameter : Dialog.DialogParameter
    {
        public BoostCategory Type;
        public BoostType SubType;
        public BuffUIData data;
    }

    BuffUIData _data;

    public BoostsListItem itemPrefab;
    public UILabel title;
    public UIGrid grid;
    public UIScrollView scrollView;
    BoostCategory Type;
    BoostType SubType;

    /// <summary>
    /// Not serialized, so it is assigned in Awake rather than taken from the scene.
    /// </summary>
    [System.NonSerialized]
    public GameObject itemRoot;

    private BoostsItemsDlg.BoostListDialogParameter _param;
    public BetterList<BoostsListItem> items = new BetterList<BoostsListItem>();
    private GameObjectPool pools = new GameObjectPool();

    void Awake()
    {
        itemRoot = this.gameObject;
        // Pooled rows are cloned from the item prefab and parented under this dialog's object.
        pools.Initialize(itemPrefab.gameObject, itemRoot);
    }

    public void OnBackBtPress()
    {
        BoostMenuDlg.BoostMenuDlgParameter param = new BoostMenuDlg.BoostMenuDlgParameter();
        param.DisplayCategory = BoostCategory.none;
        // Asks BoostMenuDlg to show all categories and keep its scroll position.
        param.IsResetPosition = false;
        UIManager.inst.BackToPreDlg(param);
    }

    public void OnCloseBackBtPress()
    {
        UIManager.inst.CloseDlg();
    }


    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        _param = (orgParam as BoostsItemsDlg.BoostListDialogParameter);
        // The parameter must be a BoostListDialogParameter. Its data may be null, in which case
        // UpdateUI builds the data from Type and SubType.
        _data = _param.data;
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
    }

    private void UpdateUI()
    {
        // The scroll view stays hidden while rows are added; ResetTabel shows it again after the
        // grid is laid out.
        scrollView.gameObject.SetActive(false);

        if(_data == null)
        {
            CreateUIData();
        }

        if( _data != null && _data is BuffFromItemData)
        {
            var boostData = _data as BuffFromItemData;
            var list = boostData.FindItems();
            for(int i=0;i<list.Count;i++)
            {
                var item = list[i];
                // Looks up the boost config by the item's internal id to get its shop item id,
                // then the shop entry that prices the row.
                var boost = ConfigManager.inst.DB_Boosts.Item2Boosts[item.internalId];
                var shop = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(boost.ShopItemID);

                CreateBoostListItem(item, shop);
            }

        }

        // The title key is the boost type name followed by "_description".
        title.text = ScriptLocalization.Get(_data.Type.ToString()+"_description", true);
        ResetTabel();
    }
    void ResetTabel()
    {
        scrollView.gameObject.SetActive(true);
        // The grid is laid out before the scroll view resets, so the scroll bounds match the final
        // rows.
        grid.Reposition();
        scrollView.ResetPosition();
    }


    private void CreateBoostListItem(ItemStaticInfo info, ShopStaticInfo shopInfo = null)
    {
        // The prefab is active while the pool clones it, so the row starts active; the prefab is
        // then hidden again.
        itemPrefab.gameObject.SetActive(true);
        GameObject go = pools.AddChild(grid.gameObject);

        BoostsListItem item = NGUITools.AddMissingComponent<BoostsListItem>(go);
        // SetShopItem must come before SetItem, because SetItem runs UpdateUI, which reads the
        // shop entry for the price and for the item fallback.
        item.SetShopItem(shopInfo);
        item.SetItem(info);
        // owner lets the row close the dialog after an item is bought or used.
        item.owner = this;
        itemPrefab.gameObject.SetActive(false);

        items.Add(item);
    }

    void OnRepositionHandler()
    {
        grid.onReposition -= OnRepositionHandler;
        scrollView.ResetPosition();
    }

    private void Clear()
    {

        foreach (var item in items)
        {
            // Each row is cleared (handlers removed, icon disposed) before it goes back to the
            // pool, so a reused row starts unsubscribed.
            item.gameObject.SetActive(false);
            item.Clear();
            pools.Release(item.gameObject);
        }

        items.Clear();
        
    }
    
}

/// <summary>
/// One item row: the icon with the owned count, plus a use button when the player owns the item or
/// a buy button with its price otherwise.
/// </summary>
public class BoostsListItem : MonoBehaviour
{
    public BoostsItemsDlg owner;

    public UILabel ownNum;
    public UIButton buyBtn;
    public UIButton useBtn;
    public UILabel itemPrice;
    ShopStaticInfo shopInfo;
    public Icon icon;
    private ItemStaticInfo item;
    /// <summary>
    /// True while Process is subscribed to Oscillator.updateEvent for a timed discount.
    /// </summary>
    bool isAddedEventHandler = false;
    /// <summary>
    /// Ensures repeated SetItem calls register handlers only once; RemoveEventHandler resets it so
    /// a pooled row registers again.
    /// </summary>
    bool isInit = false;


    public void SetItem(ItemStaticInfo info)
    {
        this.item = info;
        UpdateUI();

        if(!isInit)
        {
            isInit = true;
            AddEventHandler();
        }
       
        
    }
    public void SetShopItem(ShopStaticInfo info)
    {
        this.shopInfo = info;
    }

    void AddEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataChanged += OnItemChangeHandler;
        DB.DBManager.inst.DB_Item.onDataRemoved += OnItemChangeHandler;
        EventDelegate.Add(buyBtn.onClick, OnBuyHandler);
        EventDelegate.Add(useBtn.onClick, OnUseItemHandler);
    }

    void OnBuyHandler()
    {
        BuyAndUserConfirmHandler();
    }

    void BuyAndUserConfirmHandler()
    {
        var boostInfo = ConfigManager.inst.DB_Boosts.GetBoostByItemInternalId(item.internalId);
        bool hasBoost = Utils.CheckBoostIsStart(boostInfo.Type);
        string content = ScriptLocalization.Get("boost_replace_warning", true);


        // If a boost of the same type is already running, a popup asks before replacing it;
        // otherwise the item is bought and used straight away.
        if (hasBoost)
        {
            string leftBtnContent = ScriptLocalization.Get("shop_buy_yesbtlabel", true);
            string rightBtnContent = ScriptLocalization.Get("shop_buy_nobtlabel", true);
            string titleText = ScriptLocalization.Get("shop_buy_useTitle", true);

            DoubleButtonPopup.Parameter dp = new DoubleButtonPopup.Parameter();

            dp.setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT;
            dp.title = titleText;
            // The 'no' label goes on the left button, which has no action, and the 'yes' label on
            // the right button, which runs BackConfirm.
            dp.leftButtonText = rightBtnContent;
            dp.leftButtonClickEvent = null;
            dp.rightButtonText = leftBtnContent;
            dp.rightButtonClickEvent = BackConfirm;
            dp.description = content;
            UIManager.inst.OpenPopup("DoubleButtonPopup", dp);

        }
        else
        {
            int price = ItemBag.Instance.GetShopItemPrice(shopInfo.internalId);
            // If the price exceeds the player's currency, the dialog closes and the tip appears;
            // otherwise one item is bought and used.
            if (price > PlayerData.inst.hostPlayer.Currency)
            {
                CloseWindow();
                Utils.ShowNotEnoughGoldTip();
                return;
            }
           ItemBag.Instance.BuyAndUseShopItem(shopInfo.internalId, 1, null);
           
            
            CloseWindow();
            
        }
  
    }

    void OnUseItemHandler()
    {
        ItemBaseUse itemUse = ItemBaseUse.Create(item.internalId);
        // The callback ignores both arguments and only closes the dialog.
        itemUse.UseItem((arg1, arg2) =>
        {
            CloseWindow();
        });

    }

    void CloseWindow()
    {
        // owner is null after Clear, so a callback arriving later does not navigate.
        if(owner!=null)
        owner.OnBackBtPress();
    }

    void BackConfirm()
    {
        ItemBag.Instance.BuyAndUseShopItem(shopInfo.internalId, 1, null);
        CloseWindow();
    }

    void OnItemChangeHandler(int internalId)
    {
        // The item DB events fire for any item, so only changes to this row's item trigger a
        // refresh.
        if (internalId == item.internalId)
        {
            UpdateUI();
        }
    }

    void UpdateUI()
    {
        // A row built from a shop entry without an item falls back to the item behind that entry.
        if (item == null)
        {
            item = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
        }

        int count = ItemBag.Instance.GetItemCount(item.internalId);
        var param = new IconData(item.ImagePath, new string[] { item.LocName, item.LocDescription, string.Format("x{0}", count) });
        param.Data = item.internalId;
        var itemPath = item.ImagePath;

        icon.FeedData(param);

        // A price is shown only when none are owned and a shop entry exists; a price of zero or
        // less shows the free label instead.
        if (count <= 0 && shopInfo != null)
        {
            if (shopInfo.Price <= 0)
            {
                itemPrice.text = ScriptLocalization.Get("shop_buy_free", true);
            }
            else
            {
                int price = ItemBag.Instance.GetShopItemPrice(shopInfo.ID);
                Utils.SetPriceToLabel(itemPrice, price);
            }
        }

        if (count > 0)
        {
            ownNum.color = ItemStore.NonZeroColor;

            buyBtn.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(true);
        }
        else
        {
            ownNum.color = ItemStore.ZeroColor;

            buyBtn.gameObject.SetActive(true);
            useBtn.gameObject.SetActive(false);
        }
        // While a timed discount has not yet ended, Process rewrites the price every frame. The
        // flag keeps a single subscription across refreshes.
        if (shopInfo != null && shopInfo.Discount_In_Limit_Time != 0 && shopInfo.Limit_Discount_End_Time > NetServerTime.inst.ServerTimestamp && !isAddedEventHandler)
        {
            isAddedEventHandler = true;
            Oscillator.Instance.updateEvent += Process;

        }


    }

    void Process(double time)
    {
        if (shopInfo.Price <= 0)
        {
            itemPrice.text = ScriptLocalization.Get("shop_buy_free", true);
        }
        else
        {
            itemPrice.text = ItemBag.Instance.GetShopItemPrice(shopInfo.ID).ToString();
        }
    }

    void RemoveEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataChanged -= OnItemChangeHandler;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnItemChangeHandler;
        EventDelegate.Remove(buyBtn.onClick, OnBuyHandler);
        EventDelegate.Remove(useBtn.onClick, OnUseItemHandler);
        isInit = false;
        if (isAddedEventHandler)
        {
            isAddedEventHandler = false;

            // Checked first so that clearing a row does not touch an unavailable Oscillator.
            if (Oscillator.IsAvailable)
            {
                Oscillator.Instance.updateEvent -= Process;
            }
        }
    }

    public void Clear()
    {
        RemoveEventHandler();
        icon.Dispose();
        this.owner = null;
    }

}
