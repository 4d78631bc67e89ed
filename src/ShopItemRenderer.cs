/*
 * Shows one shop entry as an Icon whose IconData.Data holds the shop row's internal id. SetData
 * fills the name, price and background from that row and hides the selection highlight. A click
 * toggles Selected and reports to OnSelectedHandler. The buy click checks the host player's
 * currency against the shop price, then passes the id to OnCustomBuy or, when none is set, opens
 * ItemUseOrBuyPopup in buy mode.
 */
using System;
using I2.Loc;
using UI;
using UnityEngine;

public class ShopItemRenderer : Icon
{
    public UIButton buyButton;
    public UILabel priceLabel;
    public UISprite selectedBg;
    public UITexture background;

    public Action<ShopItemRenderer> OnSelectedHandler;
    public Action<int> OnCustomBuy;

    private bool _selected = false;
    /// <summary>
    /// When false, a click on an entry that is already selected is ignored, so a click can select
    /// the entry but never deselect it.
    /// </summary>
    public bool CanRevert = true;

    public bool Selected
    {
        get
        {
            return _selected;
        }

        set
        {
            // Only a real change touches the highlight object, so setting the same value again
            // costs nothing.
            if (_selected != value)
            {
                _selected = value;
                NGUITools.SetActive(selectedBg.gameObject, _selected);
            }
        }
    }

    public void SetScrollView(UIScrollView scroll)
    {
        UIDragScrollView[] drags = gameObject.GetComponentsInChildren<UIDragScrollView>();
        foreach (var d in drags)
        {
            d.scrollView = scroll;
        }
    }

    public void OnViewDetailHandler()
    {
        if (!CanRevert && Selected)
        {
            return;
        }

        IconData iTemp = data as IconData;
        int id = (int)iTemp.Data;
        Selected = !Selected;
        if (OnSelectedHandler != null)
        {
            OnSelectedHandler(this);
        }
    }
    public void OnBuyHandler()
    {
        // Shop_ID falls back to 0 when data is not IconData, and the price lookup then runs with
        // id 0.
        int price = ItemBag.Instance.GetShopItemPrice(Shop_ID);
        if (price > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            return;
        }
        // A custom handler replaces the default popup completely, but the currency check above
        // still runs first.
        if (OnCustomBuy != null)
        {
            OnCustomBuy(this.Shop_ID);
        }
        else
        {
            ItemUseOrBuyPopup.Parameter p = new ItemUseOrBuyPopup.Parameter();
            p.shop_id = Shop_ID;
            p.type = ItemUseOrBuyPopup.Parameter.Type.BuyItem;
            UIManager.inst.OpenPopup("ItemUseOrBuyPopup", p);
        }
    }

    public int Shop_ID
    {
        get
        {
            IconData iTemp = data as IconData;
            if (iTemp != null)
            {
                int id = (int)iTemp.Data;
                return id;
            }
            return 0;
        }
    }

    public override void SetData(string[] contents, string path)
    {
        base.SetData(contents, path);
        // The IconData is read after base.SetData has run, and its Data is cast to the shop row's
        // internal id.
        IconData iTemp = data as IconData;
        int id = (int)iTemp.Data;
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
        int price = ItemBag.Instance.GetShopItemPrice(info.ID);
        UILabel des = labels[0];
        Utils.SetItemName(des, info.Item_InternalId);
        Utils.SetPriceToLabel(priceLabel, price);
        Utils.SetItemBackground(background, info.Item_InternalId);
        NGUITools.SetActive(selectedBg.gameObject, false);
    }

    public override void Dispose()
    {
        base.Dispose();
        // Only the selection callback is dropped here, while OnCustomBuy stays attached.
        OnSelectedHandler = null;
    }
}
