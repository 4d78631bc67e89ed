/*
 * One row for a VIP item that shows its name, description, icon, owned count and price, and offers
 * buy when none are owned or use otherwise. The owning dialog sets the shop entry first and then
 * calls SetItem. The first SetItem subscribes to item database changes and to both buttons, and
 * Clear removes these subscriptions. Both buttons open ItemUseOrBuyPopup with the shop entry's
 * internal id. While a limited-time discount is still running, the price label is rewritten on
 * each Oscillator update.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using System;
using I2.Loc;

public class VIPListItem : MonoBehaviour
{
	public UILabel itemName;
	public UITexture itemIcon;
	public UILabel itemDesc;
	public UILabel ownNum;
	public UIButton buyBtn;
	public UIButton useBtn;
	public UILabel itemPrice;
	public Texture missingIcon;

    ItemStaticInfo item;
    
    /// <summary>
    /// Records whether Process is subscribed to the Oscillator, so it is added at most once and
    /// removed only if it was added.
    /// </summary>
    bool isAddedEventHandler = false;
    public void SetItem(ItemStaticInfo info, System.Action callback)
    {
        item = info;
        this.callback = callback;
        UpdateUI();
        // isInit keeps repeated SetItem calls from adding duplicate handlers; RemoveEventHandler
        // resets it, so a reused pooled row subscribes again.
        if (isInit == false)
        {
            isInit = true;
            AddEventHandler();
        }
    }

    ShopStaticInfo shopInfo;
    public void SetShopItem(ShopStaticInfo info)
    {
        shopInfo = info;
    }

    bool isInit = false;
    System.Action callback = null;

    void AddEventHandler()
    {
        DBManager.inst.DB_Item.onDataChanged += OnItemChangeHandler;
        DBManager.inst.DB_Item.onDataRemoved += OnItemChangeHandler;
        EventDelegate.Add(buyBtn.onClick, OnBuyHandler);
        EventDelegate.Add(useBtn.onClick, OnUseItemHandler);
    }          

    void OnBuyHandler()
    {
		int price = ItemBag.Instance.GetShopItemPrice (shopInfo.ID);
		// The currency check comes before the popup. For example, a price of 500 with a currency
		// of 400 shows the not-enough-gold tip and stops.
		if (price > PlayerData.inst.hostPlayer.Currency) {
			Utils.ShowNotEnoughGoldTip();
			CloseWindow ();
			return;
		}
        ItemUseOrBuyPopup.Parameter parameter = new ItemUseOrBuyPopup.Parameter();
        parameter.shop_id = shopInfo.internalId;
        UIManager.inst.OpenPopup("ItemUseOrBuyPopup", parameter);
	}

	void BuyAndUserConfirmHandler()
	{
		int vipPrice = ItemBag.Instance.GetShopItemPrice (shopInfo.Item_InternalId);
		if (PlayerData.inst.hostPlayer.Currency < vipPrice) {
			Utils.ShowNotEnoughGoldTip ();
			return;
		}
        ItemUseOrBuyPopup.Parameter parameter = new ItemUseOrBuyPopup.Parameter();
        parameter.shop_id = shopInfo.internalId;
        UIManager.inst.OpenPopup("ItemUseOrBuyPopup", parameter);
    }

	void OnUseItemHandler()
	{	
		ItemUseOrBuyPopup.Parameter parameter = new ItemUseOrBuyPopup.Parameter();
		parameter.shop_id = shopInfo.internalId;
        // Only the use path sets a type; the buy path leaves the parameter's default.
        parameter.type = ItemUseOrBuyPopup.Parameter.Type.UseItem;
		UIManager.inst.OpenPopup( "ItemUseOrBuyPopup", parameter ) ;
	}
        
    void BackConfirm()
    {
	    ItemBag.Instance.UseItem(item.ID, null, OnUseOrBuyCallback);
		CloseWindow ();
    }

	void OnUseOrBuyCallback(bool ret, object data)
	{
		if (ret && callback != null) {
			this.callback();
		}
	}

	void CloseWindow()
	{
	}

    void OnItemChangeHandler(int internalId)
    {
        // Database events fire for any item, so only a change to this row's item refreshes it.
        if (internalId == item.internalId)
        {
            UpdateUI();
        }
    }

    void UpdateUI()
    {
		// The dialog passes a null item, so the item is looked up from the shop entry and kept for
		// later refreshes; shopInfo must already be set.
		if(item == null)
			item = ConfigManager.inst.DB_Items .GetItem(shopInfo.Item_InternalId);
        ConsumableItemData ownItem = DBManager.inst.DB_Item.Get(item.internalId);
        int ownAmount = ItemBag.Instance.GetItemCount(item.internalId);
        ownNum.text = string.Format("x{0}", ownAmount);
        string name = ScriptLocalization.Get(item.Loc_Name_Id);
        string description = ScriptLocalization.Get(item.Loc_Description_Id);
        itemName.text = name;
        itemDesc.text = description;
		string path = string.Format( "Texture/ItemIcons/{0}", item.ID ) ;
		BuilderFactory.Instance.HandyBuild (itemIcon, path, null, true);
        // The price label is only written when none are owned, and a price of 0 or less shows the
        // free text.
        if (ownAmount <= 0)
        {
			if(shopInfo.Price <= 0)
			{
				itemPrice.text = ScriptLocalization.Get("shop_buy_free");
			}else{
				Utils.SetPriceToLabel(itemPrice ,ItemBag.Instance.GetShopItemPrice (shopInfo.ID));
			}
		}
         if (ownAmount > 0)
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
        
        // Process is subscribed only for a nonzero discount whose end time is still after the
        // current server time, and only once.
        if (shopInfo != null && shopInfo.Discount_In_Limit_Time != 0f && shopInfo.Limit_Discount_End_Time > NetServerTime.inst.ServerTimestamp && isAddedEventHandler == false)
        {
            isAddedEventHandler = true;
            Oscillator.Instance.updateEvent += Process;
        }
    }

    void Process(double time)
    {
        if(shopInfo.Price <= 0)
            itemPrice.text = ScriptLocalization.Get("shop_buy_free");
        else
            itemPrice.text = ItemBag.Instance.GetShopItemPrice(shopInfo.ID).ToString();
    }

    void RemoveEventHandler()
    {
        DBManager.inst.DB_Item.onDataChanged -= OnItemChangeHandler;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemChangeHandler;
        EventDelegate.Remove(buyBtn.onClick, OnBuyHandler);
        EventDelegate.Remove(useBtn.onClick, OnUseItemHandler);
        isInit = false;
        if(isAddedEventHandler)
        {
            isAddedEventHandler = false;
            // The availability check is made before Instance is read, so unsubscribing does not
            // touch an Oscillator that is no longer available.
            if(Oscillator.IsAvailable)
            {
                Oscillator.Instance.updateEvent -= Process;
            }
        }
    }

    public void Clear()
    {
        RemoveEventHandler();
        BuilderFactory.Instance.Release(itemIcon);
    }
}
