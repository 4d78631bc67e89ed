/*
 * One cell in the fund store grid. It draws a shop entry's icon, name, background, price and
 * required alliance level from the current alliance data. The price turns red when the alliance
 * fund cannot cover it. The icon is tinted and a lock panel replaces the price panel when the
 * alliance level is too low. Clicking checks level, then fund, then store permission, and opens
 * the fund buy popup only if all three pass. Press, click and release drive the item tooltip.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AllianceStoreFundItem : MonoBehaviour
{
	public UITexture m_ItemIcon;
	public UILabel m_ItemPrice;
	public UILabel m_ItemName;
	public UILabel m_LevelLimit;
	public GameObject m_PricePanel;
	public GameObject m_LockPanel;
	public Transform m_border;
	public UITexture m_backgroud;

	/// <summary>
	/// Item id cached by UpdateUI, so the tooltip handlers can use it.
	/// </summary>
	private int _itemId;
	private AllianceShopInfo m_ShopInfo;

	public void SetData(AllianceShopInfo shopInfo)
	{
		m_ShopInfo = shopInfo;
		
		UpdateUI();
	}
	
	public AllianceShopInfo ShopInfo
	{
		get
		{
			return m_ShopInfo;
		}
	}
	
	/// <summary>
	/// Re-reads fund and level on every call, so the owning panel calls it again when alliance or
	/// store data changes.
	/// </summary>
	public void UpdateUI()
	{
		BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ShopInfo.ImageIconPath, null);
		m_ItemIcon.color = Locked() ? Color.blue : Color.white;
		
		_itemId = m_ShopInfo.ItemId;
		Utils.SetItemName(m_ItemName, m_ShopInfo.ItemId);
		Utils.SetItemBackground(m_backgroud, m_ShopInfo.ItemId);

		m_ItemPrice.text = Utils.FormatThousands(m_ShopInfo.FundPrice.ToString());
		// Gold when the alliance fund covers one unit, red otherwise.
		m_ItemPrice.color = CanBuy() ? new Color(0.956862745098039f, 0.792156862745098f, 0.00392156862745098f) : Color.red;

		Dictionary<string, string> localizationDictionary = new Dictionary<string, string>();
		localizationDictionary["num"] = m_ShopInfo.AllianceLevel.ToString();
		m_LevelLimit.text = ScriptLocalization.GetWithPara("item_alliance_store_requirement_description", localizationDictionary);
		m_PricePanel.SetActive(!Locked());
		m_LockPanel.SetActive(Locked());
	}
	public void OnClickHandler()
	{
		Utils.ShowItemTip(_itemId, m_border);
	}
	
	public void OnReleaseHandler()
	{
		Utils.StopShowItemTip();
	}
	
	/// <summary>
	/// Press schedules a delayed tooltip, click shows it at once, and release stops it.
	/// </summary>
	public void OnPressHandler()
	{
		Utils.DelayShowTip(_itemId, m_border);
	}

	public void OnItemClick()
	{
		// Checks run in order, so only the first failing reason is shown as a toast.
		if (Locked())
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_level"));
		}
		else if (!CanBuy())
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_funds"));
		}
		else if (!SufficientPermission())
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_permission"));
		}
		else
		{
			AllianceFundBuyDialog.Parameter parameter = new AllianceFundBuyDialog.Parameter();
			parameter.allianceShopInfo = m_ShopInfo;
			UIManager.inst.OpenPopup("AllianceFundBuyDialog", parameter);
		}
	}
	
	private bool CanBuy()
	{
		// Compares against the price of a single unit, not a larger quantity.
		return m_ShopInfo.FundPrice <= PlayerData.inst.allianceData.allianceFund;
	}
	
	private bool Locked()
	{
		// Locked while the entry's required alliance level is above the alliance's current level.
		return m_ShopInfo.AllianceLevel > PlayerData.inst.allianceData.allianceLevel;
	}
	
	private bool SufficientPermission()
	{
		if (PlayerData.inst.allianceData == null)
		{
			return false;
		}
		
		var memberData = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid);
		return memberData != null && memberData.HasAllianceStoreAccess();
	}
}
