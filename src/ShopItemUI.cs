/*
 * Shows one consumable item row, built from a shop row (SetShopStaticInfo) or from a player item
 * record (SetItemData). Both setters go through UpdateUINew, which fills the owned count, name,
 * icon and price. While a limited-time discount is running, it also hooks Process onto the
 * Oscillator update event so the price label refreshes every tick. Clear detaches that hook,
 * releases the icon texture and drops the shop row. SwitchLocation swaps between the buy and use
 * buttons. The click handlers buy, use, or buy-and-use one unit through ItemBag.
 */
using System;
using DB;
using I2.Loc;
using UnityEngine;

public class ShopItemUI : MonoBehaviour
{
    public UITexture itemIconTexture;

    public UILabel itemName;

    public UILabel itemPrice;

    public UILabel ownNum;

    public UIButton buyBtn;
    public UIButton useBtn;

    public Action<ShopItemUI> onItemClicked;

    /// <summary>
    /// True while Process is attached to Oscillator.Instance.updateEvent. It stops UpdateUINew from
    /// attaching the handler twice and tells Clear whether to detach it.
    /// </summary>
    private bool isAddedEventHandler;

    /// <summary>
    /// Follows the chain from the shop row's item id to the static item and then to the player's
    /// record. Returns null when no shop row is set.
    /// </summary>
    public ConsumableItemData item
    {
        get
        {
            if (ShopStaticInfo != null)
            {
                var staticItem = ConfigManager.inst.DB_Items.GetItem(ShopStaticInfo.Item_InternalId);
                return DBManager.inst.DB_Item.Get(staticItem.internalId);
            }
            return null;
        }
    }

    public ShopStaticInfo ShopStaticInfo { get; protected set; }

    /// <summary>
    /// Record passed to SetItemData. UpdateUINew falls back to it when no shop row is set or the
    /// live lookup finds nothing.
    /// </summary>
    private ConsumableItemData _data;

    public int GetQuantity() {
        if (item != null) {
            return item.quantity;
        }
        return 0;
    }

    public string GetCategory()
    {
        if (ShopStaticInfo != null)
        {
            return ShopStaticInfo.Category;
        }
        return string.Empty;
    }

    public void SetShopStaticInfo(ShopStaticInfo info)
    {
        ShopStaticInfo = info;
        UpdateUINew();
    }

    public void Clear()
    {
        if (isAddedEventHandler)
        {
            isAddedEventHandler = false;
            if (Oscillator.IsAvailable)
            {
                Oscillator.Instance.updateEvent -= Process;
            }
        }

        // Releases the texture built by HandyBuild. Once the shop row is dropped, item returns
        // null and GetQuantity returns 0.
        BuilderFactory.Instance.Release(itemIconTexture);
        ShopStaticInfo = null;
    }

    public void SetItemData(ConsumableItemData data)
    {
        _data = data;
        UpdateUINew();
    }

    void UpdateUINew()
    {
        int itemId = 0;
        ConsumableItemData data = null;
        // The item id comes from the shop row when one is present, otherwise from the record given
        // to SetItemData.
        if (ShopStaticInfo != null)
        {
            itemId = ShopStaticInfo.Item_InternalId;
        }
        else
        {
            itemId = _data.internalId;
        }

        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
        // Prefers the player's live record so the owned count is current, and falls back to _data
        // when that lookup yields nothing.
        data = DBManager.inst.DB_Item.Get(info.internalId);
        if(data == null)
        {
            data = this._data;
        }
        if (data == null)
        {
            data = this._data;
        }
        int quantity = 0;
        if (data != null)
            quantity = data.quantity;
        if (ownNum != null)
            ownNum.text = string.Format("x{0}", quantity);
        
        itemName.text = ScriptLocalization.Get(info.Loc_Name_Id, true);

        string icon = info.ImagePath;
        // A shop row overrides the item's own image with its Image name under Texture/ItemIcons/.
        if (ShopStaticInfo != null)
        {
            icon = "Texture/ItemIcons/" + ShopStaticInfo.Image;
        }
        BuilderFactory.Instance.HandyBuild(itemIconTexture, icon, null);

        if (ShopStaticInfo != null)
        {
            // A configured price of zero or less shows the localized free text. Otherwise the
            // number shown comes from ItemBag.GetShopItemPrice rather than the raw Price field.
            if (ShopStaticInfo.Price <= 0)
            {
                itemPrice.text = ScriptLocalization.Get("shop_buy_free", true);
            }
            else
            {
                itemPrice.text = ItemBag.Instance.GetShopItemPrice(ShopStaticInfo.ID).ToString();
            }
            if (ShopStaticInfo.Discount_In_Limit_Time != 0)
            {
                // While the discount end time is still ahead of the server clock, Process is
                // attached once to keep the price label current.
                if (ShopStaticInfo.Limit_Discount_End_Time > NetServerTime.inst.ServerTimestamp && !isAddedEventHandler)
                {
                    isAddedEventHandler = true;
                    Oscillator.Instance.updateEvent += Process;
                }
            }
        }
        else
        {
            itemPrice.text = string.Empty;
            if (Oscillator.IsAvailable)
            {
                Oscillator.Instance.updateEvent -= Process;
            }
        }

        // ownNum is checked for null here, as in the text assignment above.
        if (ownNum != null)
        {
            // Owned count above zero uses the store's non-zero colour; zero uses the zero colour.
            ownNum.color = quantity > 0 ? ItemStore.NonZeroColor : ItemStore.ZeroColor;
        }
    }

    /// <summary>
    /// Per-tick handler that repeats UpdateUINew's price rule, so the label follows the price while
    /// the discount window is open.
    /// </summary>
    void Process(double time)
    {
        if (ShopStaticInfo.Price <= 0)
        {
            itemPrice.text = ScriptLocalization.Get("shop_buy_free", true);
        }
        else
        {
            itemPrice.text = ItemBag.Instance.GetShopItemPrice(ShopStaticInfo.ID).ToString();
        }
    }

    public void OnBuyClicked()
    {
        // Checks by the shop row's ID (passing true), then buys one unit by its internalId.
        if (ItemBag.Instance.CheckCanBuyShopItem(ShopStaticInfo.ID, true))
        {
            ItemBag.Instance.BuyShopItem(ShopStaticInfo.internalId, 1);
        }
    }

    public void OnItemClicked()
    {
        if(onItemClicked != null)
        {
            onItemClicked(this);
        }
    }

    public void SwitchLocation(bool toStore)
    {
        if (toStore)
        {
            SetUseButtonActive(false);
            buyBtn.gameObject.SetActive(true);
        }
        else
        {
            SetUseButtonActive(true);
            buyBtn.gameObject.SetActive(false);
            // Outside the store the use button is shown, and it is enabled only when the player
            // owns at least one unit and ItemBag allows this shop item to be used there.
            if (GetQuantity() > 0 && ItemBag.CanShopItemBeUsedInStore(ShopStaticInfo))
            {
                SetUseButtonEnable(true);
            }
            else
            {
                SetUseButtonEnable(false);
            }
        }
    }

    private void SetUseButtonActive(bool active)
    {
        if (useBtn != null)
        {
            useBtn.gameObject.SetActive(active);
        }
    }

    private void SetUseButtonEnable(bool enable)
    {
        if (useBtn != null)
        {
            useBtn.isEnabled = enable;
        }
    }

    public void OnUse()
    {
        if(item != null)
        {
            // Uses one unit of the owned item found through the shop row. Without a record,
            // nothing happens.
            ItemBag.Instance.UseItem(item.internalId, 1, null, null);
        }
    }

    public void OnBuyAndUse()
    {
        // Buys and uses one unit in a single ItemBag call, keyed by the shop row's internal id.
        ItemBag.Instance.BuyAndUseShopItem(ShopStaticInfo.internalId, 1);
    }
}
