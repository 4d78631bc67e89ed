/*
 * Popup that confirms using an item. OnOpen copies the Parameter fields, and UpdateUI shows the
 * item's icon, name, owned count and shop price. The use button is shown when at least one item is
 * owned, the buy button otherwise. Either handler performs its action, runs onUseCallBack at most
 * once and closes.
 */
using System;
using System.Collections;

using UnityEngine;
using DB;
using UI;

/// <summary>
/// 使用道具确认弹出窗口。
/// 用来在使用道具之前，确认用户是否真的要执行使用操作。也可以扩展成限时物品的续期确认之类的功能。
/// 目前只限道具、物品相关。
/// </summary>
public class UseItemConfirmPopUp : Popup
{
	#region const value
	private const string HORN_ITEM_ID = "10006";            // 远东喇叭道具id
	#endregion

	/// <summary>
	/// 物品icon
	/// </summary>
	public Icon itemIcon;

	/// <summary>
	/// 按钮上的说明文字
	/// </summary>
	public UILabel buttonLabel;

	/// <summary>
	/// 金额
	/// </summary>
	public UILabel priceLabel;
    public UISprite goldTypeIcon;
    
    /// <summary>
	/// 点击确定后执行的续费操作
	/// 将会有DB模块来处理此次操作
	/// </summary>
	private Action onUseCallBack;
    public UIButton useButton;
    public UIButton buyButton;
    /// <summary>
    /// use item function id parameter
    /// </summary>
    private Hashtable useItemParam;

    public UILabel title;
    #region data members
    private string itemID = string.Empty;
	#endregion
	#region UI response
	public void OnCloseHandler()
	{
		UI.UIManager.inst.ClosePopup(ID);
	}
	#endregion

	#region override methods
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);

		// orgParam must be a Parameter. buttonLabel replaces the button text only when non-empty;
		// otherwise the label keeps its current text.
		Parameter param = orgParam as Parameter;
		this.itemID = param.itemID;
		this.onUseCallBack = param.onUseCallBack;
		if (!string.IsNullOrEmpty(param.buttonLabel))
        {
            buttonLabel.text = param.buttonLabel;
        }           
		this.useItemParam = param.param;

		UpdateUI();
	}
    
	private void UpdateUI()
	{
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(this.itemID);
		int itemCount = ItemBag.Instance.GetItemCount(this.itemID);
        // Items without a shop entry leave priceLabel unchanged.
        ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(item.internalId);
        title.text = item.LocName;

        // The icon receives the description and the owned count as its two text values.
        IconData data = new IconData(item.ImagePath, new string[] { item.LocDescription, itemCount.ToString() });
		this.itemIcon.FeedData(data);

        if (shopInfo != null)
        {
            Utils.SetPriceToLabel(priceLabel, ItemBag.Instance.GetShopItemPrice(shopInfo.internalId));
        }

        NGUITools.SetActive(useButton.gameObject, itemCount > 0);
        NGUITools.SetActive(buyButton.gameObject, itemCount <= 0);
    }

	public void OnUseItemHandler()
	{	
		ItemBag.Instance.UseItem(this.itemID, this.useItemParam);
		if (this.onUseCallBack != null)
		{
			this.onUseCallBack();
			// Cleared after the call so a second trigger before the popup closes does not run it
			// again.
			this.onUseCallBack = null;
		}
		this.OnCloseHandler();
	}
    
    public void OnBuyItemHandler()
	{	
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(this.itemID);
        ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(item.internalId);
        // With no shop entry, nothing is bought and the callback is not run; the popup just
        // closes.
        if (shopInfo == null)
        {
            this.OnCloseHandler();
            return;
        }
        // Buys one unit and passes useItemParam through, as OnUseItemHandler does with UseItem.
        ItemBag.Instance.BuyAndUseShopItem(shopInfo.internalId, 1, useItemParam);
		if (this.onUseCallBack != null)
		{
			this.onUseCallBack();
			this.onUseCallBack = null;
		}
		this.OnCloseHandler();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
	}
	#endregion

	/// <summary>
	/// Filled by the opener: itemID and param feed the ItemBag calls, onUseCallBack runs after
	/// either action, and buttonLabel is optional.
	/// </summary>
	public class Parameter : Popup.PopupParameter
	{
		public string itemID;
		public Action onUseCallBack;
		public string buttonLabel;
		public Hashtable param;
	}
}
