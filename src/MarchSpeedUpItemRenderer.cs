/*
 * Fills one speed-up shop entry with its name, description, icon, price, owned count, and either
 * the free or the gold panel. m_ShopItemID, set in the inspector, selects the shop entry.
 * Initialize must run before UpdateUI so that the shop and item configs are loaded. Both buttons
 * hand the entry back through the callback, with a flag telling whether to buy before using.
 */
using System;
using UnityEngine;

public class MarchSpeedUpItemRenderer : MonoBehaviour
{
	public UILabel 				m_ItemName;
	public UILabel 				m_ItemDesc;
	public UILabel 				m_ItemOwned;
	public UILabel 				m_ItemPrice;
	public UITexture 			m_ItemIcon;
	public UIButton 			m_BuyButton;
	public GameObject			m_FreePanel;
	public GameObject			m_GoldPanel;
	public string				m_ShopItemID;

	ShopStaticInfo 				m_ShopItem;
	ItemStaticInfo 				m_ItemInfo;
	System.Action<ShopStaticInfo, bool> m_Callback;

	public void Initialize(System.Action<ShopStaticInfo, bool> callback)
	{
		m_Callback = callback;
		m_ShopItem = ConfigManager.inst.DB_Shop.GetShopData(m_ShopItemID);
		// The item config is found through the shop entry's Item_InternalId. If it is null,
		// UpdateUI leaves every widget untouched.
		m_ItemInfo = ConfigManager.inst.DB_Items.GetItem(m_ShopItem.Item_InternalId);
		UpdateUI();
	}

	public void UpdateUI()
	{
		if (m_ItemInfo != null)
		{
			m_ItemName.text = m_ItemInfo.LocName;
			m_ItemDesc.text = m_ItemInfo.LocDescription;
			
			BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ItemInfo.ImagePath, null);
			long price = ItemBag.Instance.GetShopItemPrice(m_ShopItem.internalId);
			m_ItemPrice.text = Utils.FormatThousands(price.ToString());

			int ownedCount = ItemBag.Instance.GetItemCountByShopID(m_ShopItem.ID);
			m_ItemOwned.text = Utils.FormatThousands(ownedCount.ToString());

			// Owning at least one item shows the free panel, and owning none shows the gold panel.
			m_FreePanel.SetActive(ownedCount > 0);
			m_GoldPanel.SetActive(ownedCount == 0);

			long playerGold = PlayerData.inst.userData.currency.gold;
			// The price turns red when the player's gold is below it; for example, a price of 500
			// with 300 gold.
			if (playerGold >= price)
				m_ItemPrice.color = Color.white;
			else
				m_ItemPrice.color = Color.red;
		}
	}

	public void OnUse()
	{
		if (m_Callback != null)
			m_Callback(m_ShopItem, false);
	}

	public void OnBuyAndUse()
	{
		if (m_Callback != null)
			m_Callback(m_ShopItem, true);
	}
}
