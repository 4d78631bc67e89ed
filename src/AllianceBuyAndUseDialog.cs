/*
 * Shows one shop item with its icon, localized name, description and owned count, and lets the
 * player buy one unit or use one unit. Show stores the shop entry and renders it. While the object
 * is active, item database updates and removals re-render the whole dialog so the owned count and
 * the use button stay current. Buy and use each pass a quantity of 1 to ItemBag.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using DB;
using System;

public class AllianceBuyAndUseDialog : MonoBehaviour {

	public UILabel m_ItemName;
	public UILabel m_Description;
	public UILabel m_Loyalty;
	public UILabel m_OwnCount;
	
	public UITexture m_Icon;
	public Texture2D m_MissingIcon; //not used

	public UIButton m_UseButton;
	
	/// <summary>
	/// Shop entry set by Show; every handler and UpdateNewUI reads it.
	/// </summary>
	private ShopStaticInfo info;
	Color32 GOLD_COLOR = new Color32(0xf6, 0xcb, 0x01, 0xff);

	void OnEnable() {
		// Registered on enable and removed on disable, so the dialog only refreshes while it is
		// visible.
		DBManager.inst.DB_Item.onDataUpdated += OnConsumableCountChanged;
		DBManager.inst.DB_Item.onDataRemoved += OnConsumableCountChanged;
	}
	
	void OnDisable() {
		DBManager.inst.DB_Item.onDataUpdated -= OnConsumableCountChanged;
		DBManager.inst.DB_Item.onDataRemoved -= OnConsumableCountChanged;
	}

	/// <summary>
	/// Ignores which item changed and redraws everything.
	/// </summary>
	private void OnConsumableCountChanged (int itemId)
	{
		UpdateNewUI();
	}

	/// <summary>
	/// Activating first triggers OnEnable, which subscribes before the entry is stored and drawn.
	/// </summary>
	public void Show(ShopStaticInfo info) {
		this.gameObject.SetActive(true);
		this.info = info;
		UpdateNewUI();
	}
	
	public void Hide() {

		//hide everything
		gameObject.SetActive(false);
	}
	
	public void OnClose() {
		Hide();
	}
	
	public void OnBuy() {
		// The ItemBag check gates the purchase; the buy call only runs when it passes.
		if (ItemBag.Instance.CheckCanBuyShopItem(info.ID, true)) {
			ItemBag.Instance.BuyAllianceGift(info.ID, 1, null, null);
		}
	}
	
	public void OnUse() {
		ItemBag.Instance.UseItem(info.Item_InternalId, 1, (Hashtable)null, (Action<bool, object>)null);
	}


	/// <summary>
	/// NGUI
	/// </summary>
	private void UpdateNewUI() {
		//setting the general description
		ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(info.Item_InternalId);
		
		BuilderFactory.Instance.HandyBuild(m_Icon, string.Format("Texture/ItemIcons/ui_{0}", item.ID), null);
		
		m_ItemName.text = ScriptLocalization.Get(item.Loc_Name_Id);
		m_Description.text = ScriptLocalization.Get(item.Loc_Description_Id);
		
		// setting the OWNED count
		uint colorVal = Utils.GetRGBFromColor32(GOLD_COLOR);
		int ownCount = ItemBag.Instance.GetShopStaticQuanlity(info.ID);
		// Wraps the count in NGUI colour markup, so it shows in the gold colour and "[-]" restores
		// the label colour afterwards.
		m_OwnCount.text = string.Format("Own: [{0}]{1}[-]", colorVal.ToString("X2"), ownCount);
		
		// enabling and disabling use
		if (ownCount > 0
		    && ItemBag.CanShopItemBeUsedInStore(info))
		{
			m_UseButton.isEnabled =true;
		} else
		{
			m_UseButton.isEnabled = false;
		}
	}
}
