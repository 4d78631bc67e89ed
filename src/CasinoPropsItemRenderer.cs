/*
 * Shows one casino item's icon, owned count and shop price, and switches between a use panel and a
 * buy panel. SetShopItemData or SetItemData binds the item and subscribes to item and user data
 * changes, each of which re-runs Refresh. Dispose clears the icon and unsubscribes.
 */
using DB;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class CasinoPropsItemRenderer : MonoBehaviour
{
	public Icon item;

	public GameObject useContent;
	public GameObject buyContent;

	public UILabel price;
	public UILabel count;

	public Color normalColor = Color.white;

	/// <summary>
	/// Keeps the handlers from being subscribed twice when data is bound more than once.
	/// </summary>
	bool init = false;

	int item_id;
	/// <summary>
	/// 0 means the item has no shop entry, which hides the price and the buy panel.
	/// </summary>
	int shop_id;


	public void SetShopItemData(int shopItem)
	{
		Clear ();
		shop_id = shopItem;
		ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId (shop_id);
		// Throws if no shop entry exists for shop_id, because shopInfo is not null-checked.
		item_id = shopInfo.Item_InternalId;	
		Initialize ();
		UpdateUI ();
	}

	/// <summary>
	/// Unlike SetShopItemData, this does not clear the icon first.
	/// </summary>
	public void SetItemData(int item_interId)
	{
		item_id = item_interId;
		ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId (item_interId);
		if (shopInfo != null)
			shop_id = shopInfo.internalId;
		else
			shop_id = 0;

		Initialize ();
		UpdateUI ();
	}

	void Initialize()
	{
		AddEventHandler ();
	}


	public void Dispose ()
	{
		Clear ();
		RemoveEventHandler ();
	}
		

	/// <summary>
	/// If the item cannot be used yet, a toast shows the required level. When exactly one copy is
	/// owned it is used directly; any other count opens ItemUseOrBuyPopup.
	/// </summary>
	public void OnUseItem()
	{
		if (!ItemBag.Instance.CheckCanUse (item_id)) {
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem (item_id);
			Dictionary<string,string> para = new Dictionary<string,string> ();
			para.Add ("num", item.RequireLev.ToString());
			var content = ScriptLocalization.GetWithPara ("toast_item_requirement_tip", para, true);

			UIManager.inst.toast.Show (content, null, 4f, false);
			return;
		}
		int itemCount = ItemBag.Instance.GetItemCount (item_id);


		if (itemCount == 1) {
			ItemBag.Instance.UseItem (item_id, 1, null, null);
		} else {
			ItemUseOrBuyPopup.Parameter param = new ItemUseOrBuyPopup.Parameter ();
			param.item_id = item_id;
			UIManager.inst.OpenPopup ("ItemUseOrBuyPopup", param);
		}
	}

	/// <summary>
	/// Checks the player's currency against the shop price before opening the purchase popup.
	/// </summary>
	public void OnBuyAndUseItem()
	{
		if (!ItemBag.Instance.CheckCanUse (item_id)) {
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem (item_id);
			Dictionary<string,string> para = new Dictionary<string,string> ();
			para.Add ("num", item.RequireLev.ToString());
			var content = ScriptLocalization.GetWithPara ("toast_item_requirement_tip", para, true);

			UIManager.inst.toast.Show (content, null, 4f, false);
			return;
		}
		int price = ItemBag.Instance.GetShopItemPrice (shop_id);
		if (PlayerData.inst.hostPlayer.Currency < price) {
			Utils.ShowNotEnoughGoldTip ();
		} else {
			ItemUseOrBuyPopup.Parameter p = new ItemUseOrBuyPopup.Parameter ();
			p.shop_id = shop_id;
			UIManager.inst.OpenPopup ("ItemUseOrBuyPopup", p);
		}
	}

	#region private method

	void Clear()
	{
		item.Dispose ();
	}

	private void AddEventHandler()
	{
		if (!init) {
			init = true;
			DBManager.inst.DB_Item.onDataChanged += OnDataChange;
			DBManager.inst.DB_Item.onDataRemoved += OnDataChange;
			DBManager.inst.DB_User.onDataChanged += OnUerDataChange;
		}
	}
	private void UpdateUI()
	{
		ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem (item_id);
		this.item.SetData (item.ImagePath, new string[] { item.LocName, item.LocDescription});


		Refresh ();
	}

	void OnUerDataChange(long user_id)
	{
		if (user_id == PlayerData.inst.uid) {
			Refresh ();
		}
	}
	/// <summary>
	/// Hides both panels, then shows the use panel when any copy is owned, or the buy panel only
	/// when a shop entry exists. The price turns red when currency is short and is hidden when it
	/// is 0.
	/// </summary>
	void Refresh()
	{
		int itemCount = ItemBag.Instance.GetItemCount (item_id);

		NGUITools.SetActive (useContent, false);
		NGUITools.SetActive (buyContent, false);

		count.text = itemCount.ToString();
		int p = 0;
		if (shop_id > 0)
			p = ItemBag.Instance.GetShopItemPrice (shop_id);

		price.text = p.ToString();
		if (PlayerData.inst.hostPlayer.Currency >= p)
			price.color = normalColor;
		else
		{
			price.color = Color.red;
		}
		NGUITools.SetActive (price.gameObject, p > 0);

		if (itemCount <= 0) {
			NGUITools.SetActive (buyContent, shop_id > 0);
		} else {
			NGUITools.SetActive (useContent, true);
		}
	}

	/// <summary>
	/// Changes to other items are ignored.
	/// </summary>
	void OnDataChange(int item_id)
	{
		if (this.item_id == item_id) {
			Refresh ();
		}
	}

	void RemoveEventHandler()
	{
		DBManager.inst.DB_Item.onDataChanged -= OnDataChange;
		DBManager.inst.DB_Item.onDataRemoved -= OnDataChange;
		DBManager.inst.DB_User.onDataChanged -= OnUerDataChange;
		init = false;
	}

	#endregion
}
