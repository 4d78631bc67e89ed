/*
 * Shows one resource item as an icon with its owned count and shop price, plus either a "use" or a
 * "buy" area. It is set up from a shop row (SetShopItemData) or from an item id (SetItemData).
 * Both resolve item_id and shop_id, subscribe once to item and user data events, feed the icon,
 * and call Refresh. Refresh runs again whenever this item's record changes or is removed, or the
 * host user's data changes. Dispose must be called to detach those events.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class ShortCutItemRenderer : MonoBehaviour
{
    /// <summary>
    /// Child icon that receives the item's IconData in UpdateUI and is disposed in Clear.
    /// </summary>
    public Icon item;
    public GameObject useContent;
    public GameObject buyContent;
    public UILabel price;
    public UILabel count;
    public Color normalColor = Color.white;

    /// <summary>
    /// Guards AddEventHandler so repeated Set calls subscribe only once. RemoveEventHandler resets
    /// it.
    /// </summary>
    private bool init = false;
    /// <summary>
    /// Internal ids of the item and of the shop row selling it. shop_id is 0 when the item has no
    /// shop row.
    /// </summary>
    int item_id;
    int shop_id;

    public void SetShopItemData(int shopItem)
    {
        Clear();
        shop_id = shopItem;
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shop_id);
        item_id = info.Item_InternalId;
        Init();
        UpdateUI();
    }

    public void SetItemData(int item_interId)
    {
        item_id = item_interId;
        // Looks up the shop row that sells this item. Without one, shop_id is 0, which Refresh
        // treats as not for sale.
        var temp_shop = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(item_interId);
        if (temp_shop != null)
        {
            shop_id = temp_shop.internalId;
        }
        else
        {
            shop_id = 0;
        }
        Init();
        UpdateUI();
    }

    void Init()
    {
        AddEventHandler();
    }

    public void Dispose()
    {
        Clear();
        RemoveEventHandler();
    }

    public void OnUseItem()
    {
        // When CheckCanUse refuses, a four-second toast showing the item's RequireLev appears
        // instead of using the item.
        if (!ItemBag.Instance.CheckCanUse(item_id))
        {
            //require level tip
            ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("num", staticInfo.RequireLev.ToString());
            string content = ScriptLocalization.GetWithPara("toast_item_requirement_tip", para, true);
            UIManager.inst.toast.Show(content, null, 4f, false);
            return;
        }
        int itemCount = ItemBag.Instance.GetItemCount(item_id);
        // With exactly one unit owned, that unit is used at once. Any other count opens
        // ItemUseOrBuyPopup so the player can choose.
        if (itemCount == 1)
        {
            ItemBag.Instance.UseItem(item_id, 1, null, null);
        }
        else
        {
            ItemUseOrBuyPopup.Parameter pp = new ItemUseOrBuyPopup.Parameter();
            pp.item_id = item_id;
            UIManager.inst.OpenPopup("ItemUseOrBuyPopup", pp);
        }
    }

    public void OnBuyAndUseItem()
    {
        if (!ItemBag.Instance.CheckCanUse(item_id))
        {
            //require level tip
            ItemStaticInfo staticInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("num", staticInfo.RequireLev.ToString());
            string content = ScriptLocalization.GetWithPara("toast_item_requirement_tip", para, true);
            UIManager.inst.toast.Show(content, null, 4f, false);
            return;
        }
        // The popup opens in shop mode only if the host player's currency covers the shop price.
        // Otherwise the not-enough-gold tip is shown.
        int token = ItemBag.Instance.GetShopItemPrice(shop_id);
        if (PlayerData.inst.hostPlayer.Currency < token)
        {
            Utils.ShowNotEnoughGoldTip();   
            return;
        }
        ItemUseOrBuyPopup.Parameter pp = new ItemUseOrBuyPopup.Parameter();
        pp.shop_id = shop_id;
        UIManager.inst.OpenPopup("ItemUseOrBuyPopup", pp);
    }

    void Clear()
    {
        item.Dispose();
    }


    /// <summary>
    /// Item changes and removals are filtered by item id in OnDataChange, and user changes are
    /// filtered by the host uid.
    /// </summary>
    void AddEventHandler()
    {
        if (!init)
        {
            init = true;
            DB.DBManager.inst.DB_Item.onDataChanged += OnDataChange;
            DB.DBManager.inst.DB_Item.onDataRemoved += OnDataChange;
            DB.DBManager.inst.DB_User.onDataChanged += OnUerDataChange;
        }
    }

    void UpdateUI()
    {
        ItemStaticInfo sInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
        // The icon's contents carry the name and description keys, and Data carries item_id.
        IconData iconT = new IconData(sInfo.ImagePath, new string[] { sInfo.LocName, sInfo.LocDescription });
        iconT.Data = item_id;
        item.FeedData(iconT);
        Refresh();
    }


    void OnUerDataChange(long user_id)
    {
        if (user_id == PlayerData.inst.uid)
        {
            Refresh();
        }
    }


    void Refresh()
    {
        // Both areas are hidden first. Owning any units shows useContent; owning none shows
        // buyContent only when shop_id > 0. The price label is hidden at price 0 and turns red
        // when currency is below the price. For example, 0 owned, shop_id 12, price 500 and
        // currency 300 gives the buy area with a red 500.
        int itemCount = ItemBag.Instance.GetItemCount(item_id);
        NGUITools.SetActive(useContent, false);
        NGUITools.SetActive(buyContent, false);

        count.text = itemCount.ToString();
        int price_temp = 0;
        if (shop_id > 0)
        {
            price_temp = ItemBag.Instance.GetShopItemPrice(shop_id);
        }
        price.text = price_temp.ToString();
        if (PlayerData.inst.hostPlayer.Currency >= price_temp)
        {
            price.color = normalColor;
        }
        else
        {
            price.color = Color.red;
        }
        NGUITools.SetActive(price.gameObject, price_temp > 0);
        if (itemCount <= 0)
        {
            NGUITools.SetActive(buyContent, shop_id > 0);
        }
        else
        {
            NGUITools.SetActive(useContent, true);
        }

    }

    void OnDataChange(int item_id)
    {
        if (this.item_id == item_id)
        {
            Refresh();
        }
    }

    void RemoveEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataChanged -= OnDataChange;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnDataChange;
        DB.DBManager.inst.DB_User.onDataChanged -= OnUerDataChange;
        // Clearing init lets a later Set call subscribe again.
        init = false;
    }
}
