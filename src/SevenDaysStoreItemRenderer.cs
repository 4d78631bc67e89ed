/*
 * One sale item in the seven-day store: name and icon, normal or discounted price, remaining
 * stock, a status label and a buy button. SetData rebuilds the name and icon through UpdateUI when
 * the day or data changes, and always ends in CheckStatus, which re-reads the stock and event
 * state. Data-change events, a successful purchase and SetData all run CheckStatus. User updates
 * recolour the prices against the player's gold. OnBuyHandler checks stock and gold before it
 * opens the purchase popup.
 */
using UnityEngine;
using DB;
using I2.Loc;
using UI;
using System.Collections.Generic;

public class SevenDaysStoreItemRenderer : MonoBehaviour 
{
	private SaleItemData _data;
	private int _day;
	
	public ItemIconRenderer itemRenderer;
	
	public UILabel itemName;
	
	public UIButton buyBt;
	
	public GameObject discountGo;
	public GameObject normal;
	
	public UILabel status;
	
	public GameObject gayGo;
	public GameObject statusGo;
	
	public UILabel price;
	public UILabel discountPrice;
	public UILabel normalPrice;
	public UILabel storageLabel;
	public UILabel discount;
	
	public Color normalColor;
	
	/// <summary>
	/// Once set by OnDestroy, CheckStatus returns without touching the UI.
	/// </summary>
	private bool _isDestroy = false;

	/// <summary>
	/// The same day with the same data only refreshes the status; other data rebuilds the rendered
	/// item from the new SaleItemData.
	/// </summary>
	public void SetData(int day,SaleItemData data)
	{
		if (_day == day && _data == data)
		{
			CheckStatus();
			return;
		}
		_day = day;
		_data = data;
		
		UpdateUI();
		
		CheckStatus();
	}
	
	/// <summary>
	/// With no event data, the buy button is hidden and the label is green "not started". If the
	/// sale has not started, the label is red and the button hidden. If it has started, the button
	/// shows only while stock remains and the sale is not expired. Sold out replaces the label, and
	/// expired replaces it again. The icon greys when the sale is expired or the stock is exactly
	/// 0.
	/// </summary>
	private void CheckStatus()
	{
		if (_isDestroy)
		{
			return;
		}
		_data.Remain = DBManager.inst.DB_SevenDays.GetSaleItemDataRemain(_day, _data.ItemId, _data.MaxCount);
		string status = "event_7_days_sale_not_started";
		bool shouldGray = false;
		bool isStart = false;
		bool isSellOut = false;
		// A discount of zero or less shows the normal price group; above zero, the discount group
		// is shown.
		bool isNormal = _data.Discount <= 0;
		
		Color statusColor = Color.green;
		
		SevenDaysData saleData = DBManager.inst.DB_SevenDays.GetSevenDaysData(_day);
		SevenDayRewardInfo infoDb = ConfigManager.inst.DB_SevenDayRewards.GetRewardInfo(_day);
		
		string scriptKey = "tag_in_stock";
		Dictionary<string, string> _para = new Dictionary<string, string>();
		string add = string.Empty;
		if (saleData != null)
		{
			statusColor = Color.green;
			_data.Remain = DBManager.inst.DB_SevenDays.GetSaleItemDataRemain(_day, _data.ItemId, _data.MaxCount);
			isStart = saleData.IsStart;
			isSellOut = (_data.Remain <= 0);
			
			shouldGray = saleData.IsExpired;
			if (!shouldGray)
			{
				//Without server push, check when remain count arrives 0
				shouldGray = _data.Remain == 0;
			}
			
			if (!saleData.IsStart)
			{
				statusColor = Color.red;
				NGUITools.SetActive(buyBt.gameObject, false);
			}
			else
			{
				statusColor = Color.green;
				NGUITools.SetActive(buyBt.gameObject, !isSellOut && !saleData.IsExpired);
			}
			
			if (isSellOut)
			{
				status = "id_uppercase_sold_out";
				statusColor = Color.red;
				add = string.Empty;
			}
			
			if (saleData.IsExpired)
			{
				status = "id_expired";
				statusColor = Color.red;
			}
		}
		else
		{
			NGUITools.SetActive(buyBt.gameObject, false);
		}

		// The status group is shown exactly when the buy button is hidden.
		NGUITools.SetActive(statusGo, !buyBt.gameObject.activeSelf);
		
		if (shouldGray)
		{
			GreyUtility.Grey(itemRenderer.gameObject);
		}
		else
		{
			GreyUtility.Normal(itemRenderer.gameObject);
		}

		this.status.text = ScriptLocalization.Get(status,true);
		this.status.color = statusColor;
		
		NGUITools.SetActive(normal,isNormal);
		NGUITools.SetActive(discountGo,!isNormal);
        this.normalPrice.text = (this.price.text = _data.Price.ToString());
        this.discountPrice.text = _data.NowPrice.ToString();
		// The stock label fills parameter "0" of tag_in_stock with the remaining count.
		_para.Add("0",add + _data.Remain + string.Empty);
		storageLabel.text = ScriptLocalization.GetWithPara(scriptKey,_para,true);
		
		// Re-applies the price colours against the player's current gold.
		OnUserDataUpdate(PlayerData.inst.uid);
		
		string discountKey = "id_uppercase_hot";
		_para.Clear();
		if (_data.Discount > 0)
		{
			discountKey = "tag_percentage_off";
			// Share of the price that is paid, rounded up; the rest is shown as off.
			int discountPercentage = Mathf.CeilToInt(_data.Discount * 100);
			// Example: a Discount of 0.25 gives 25, so "75" is shown as the percentage off.
			discountPercentage = 100 - discountPercentage;
			_para.Add("0",discountPercentage.ToString());
		}
		discount.text = ScriptLocalization.GetWithPara(discountKey,_para,true);
	}
	
	void OnDestroy()
	{
		_isDestroy = true;
	}

	private void OnBuyCallback(bool success, object result)
	{
		if(success)
		{
			CheckStatus();
		}
	}

	void OnEnable()
	{
		DBManager.inst.DB_SevenDays.onDataChanged += OnDataChange;
		DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;
	}

	void OnUserDataUpdate(long uid)
	{
		// For the host player only, a price turns red when gold is below it. The price and
		// discounted labels are checked against NowPrice, and the normal price against Price.
		if (PlayerData.inst.uid == uid)
		{
			Color color = normalColor;
			
			if (_data.NowPrice > PlayerData.inst.userData.currency.gold)
			{
				color = Color.red;
			}
			price.color = discountPrice.color = color;

			color = normalColor;
			
			if (_data.Price > PlayerData.inst.userData.currency.gold)
			{
				color = Color.red;
			}
			normalPrice.color = color;
		}
	}

	void OnDisable()
	{
		// Unsubscribes only while GameEngine.IsAvailable is true.
		if (GameEngine.IsAvailable)
		{
			DBManager.inst.DB_SevenDays.onDataChanged -= OnDataChange;
			DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;
		}
	}
	
	private void OnDataChange(long config_id)
	{
		CheckStatus();
	}
	
	public void OnBuyHandler()
	{
		// Returns with no stock. With too little gold for NowPrice it shows a tip. Otherwise it
		// opens the popup capped at the remaining stock, and a successful buy refreshes the
		// status.
		if (_data.Remain <= 0)
		{
			return;
		}
		int worth = _data.NowPrice;
		if (worth > PlayerData.inst.userData.currency.gold)
		{
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		
		ItemUseOrBuyPopup.Parameter info = new ItemUseOrBuyPopup.Parameter();
		info.item_id = _data.ItemId;
		info.maxCount = _data.Remain;
		info.price = _data.NowPrice;
		info.type = ItemUseOrBuyPopup.Parameter.Type.BuyItem;
		info.onUseOrBuyCallBack = OnBuyCallback;

		UIManager.inst.OpenPopup("ItemUseOrBuyPopup", info);
	}

	private void UpdateUI()
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_data.ItemId);
		// An unknown item leaves the name and icon unchanged.
		if (info == null)
		{
			return;
		}
		IconData iconData = new IconData(info.ImagePath,new string[]{info.LocName});
		itemName.text = info.LocName;
		itemRenderer.SetData(_data.ItemId,string.Empty,false);
	}
}
