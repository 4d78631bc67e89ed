/*
 * Lets the player end the current dungeon by consuming one "item_dungeon_finish", either from
 * stock or by buying it with gold. UpdateUI runs once on show: it caches the item's static info
 * and its shop entry, shows the item, and displays one of the two buttons depending on the owned
 * quantity. Both buttons are disabled unless the knight is in a dungeon. Each button handler
 * re-checks the level requirement, then consumes directly or opens ItemUseOrBuyPopup limited to
 * one, and closes this popup on success.
 */
using UI;
using System.Collections.Generic;
using DB;

public class DragonKnightDungeonFinishPopup : Popup
{
    public UILabel itemName;
    public UILabel itemDesc;
    public UILabel itemCountText;
    public UITexture itemTexture;
    public UIButton useItemButton;
    public UIButton useGoldButton;
    public UILabel useGoldAmount;

    /// <summary>
    /// Cached by UpdateUI. When a config lookup returns null, the matching button handlers return
    /// early.
    /// </summary>
    private ItemStaticInfo _itemStaticInfo;
    private ShopStaticInfo _shopStaticInfo;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnUseItemBtnPressed()
    {
        if(_itemStaticInfo == null)
        {
            return;
        }

        // If the item cannot be used yet, a toast shows the required level in its "num" slot and
        // nothing is consumed.
        if (!ItemBag.Instance.CheckCanUse(_itemStaticInfo.internalId))
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("num", _itemStaticInfo.RequireLev.ToString());
            string content = I2.Loc.ScriptLocalization.GetWithPara("toast_item_requirement_tip", para);
            UIManager.inst.toast.Show(content, null, 4f, false);
            return;
        }

        var count = ItemBag.Instance.GetItemCount(_itemStaticInfo.internalId);

        // With stock, one item is used at once and the popup closes without waiting for a result.
        // With none, the purchase goes through the use-or-buy popup.
        if (count >= 1)
        {
            ItemBag.Instance.UseItem(_itemStaticInfo.internalId, 1, null, null);
            OnCloseBtnPressed();
        }
        else
        {
            var param = new ItemUseOrBuyPopup.Parameter();
            param.item_id = _itemStaticInfo.internalId;
            param.onUseOrBuyCallBack += OnUseOrBuyCallback;
            param.maxCount = 1;
            UIManager.inst.OpenPopup("ItemUseOrBuyPopup", param);
        }
    }

    public void OnUseGoldBtnPressed()
    {
        if (_itemStaticInfo == null || _shopStaticInfo == null)
        {
            return;
        }

        if (!ItemBag.Instance.CheckCanUse(_itemStaticInfo.internalId))
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("num", _itemStaticInfo.RequireLev.ToString());
            string content = I2.Loc.ScriptLocalization.GetWithPara("toast_item_requirement_tip", para);
            UIManager.inst.toast.Show(content, null, 4f, false);
            return;
        }

        // This check reads PlayerData.inst.hostPlayer.Currency, while the red price colouring in
        // UpdateUI reads userData.currency.gold.
        if (PlayerData.inst.hostPlayer.Currency < _shopStaticInfo.Price)
        {
            Utils.ShowNotEnoughGoldTip();
            return;
        }

        var param = new ItemUseOrBuyPopup.Parameter();
        param.shop_id = _shopStaticInfo.internalId;
        param.onUseOrBuyCallBack += OnUseOrBuyCallback;
        param.maxCount = 1;
        UIManager.inst.OpenPopup("ItemUseOrBuyPopup", param);
    }

    /// <summary>
    /// The popup closes only when the use or purchase reports success.
    /// </summary>
    private void OnUseOrBuyCallback(bool ret, object data)
    {
        if (ret)
        {
            OnCloseBtnPressed();
        }
    }

    private void UpdateUI()
    {
        DragonKnightData dragonData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
        if (dragonData == null)
        {
            return;
        }

        _itemStaticInfo = ConfigManager.inst.DB_Items.GetItem("item_dungeon_finish");
        
        if(_itemStaticInfo != null)
        {
            itemName.text = _itemStaticInfo.LocName;
            itemDesc.text = _itemStaticInfo.LocDescription;
            BuilderFactory.Instance.HandyBuild(itemTexture, _itemStaticInfo.ImagePath, null, true, false, string.Empty);

            ConsumableItemData data = DBManager.inst.DB_Item.Get(_itemStaticInfo.internalId);
            if(data != null)
            {
                itemCountText.text = data.quantity.ToString();
                // Exactly one button is visible: use when quantity is above 0, gold otherwise. A
                // missing record counts as 0.
                NGUITools.SetActive(useItemButton.gameObject, data.quantity > 0);
                NGUITools.SetActive(useGoldButton.gameObject, data.quantity <= 0);
            }
            else
            {
                itemCountText.text = "0";
                NGUITools.SetActive(useItemButton.gameObject, false);
                NGUITools.SetActive(useGoldButton.gameObject, true);
            }

            _shopStaticInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(_itemStaticInfo.internalId);
            if(_shopStaticInfo != null)
            {
                useGoldAmount.text = _shopStaticInfo.Price.ToString();
                // The price turns red when gold is below the shop price.
                if(PlayerData.inst.userData.currency.gold < _shopStaticInfo.Price)
                {
                    useGoldAmount.color = UnityEngine.Color.red;
                }
            }
        }

        // Applied after the visibility is chosen, so the visible button is greyed out outside a
        // dungeon. With no knight record, UpdateUI returns before any label is set.
        useItemButton.isEnabled = useGoldButton.isEnabled = dragonData.IsInDungeon;
    }
}
