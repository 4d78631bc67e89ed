/*
 * A popup that lets the player pick a count of an item and then use it from the bag, buy it, or
 * buy and use it. OnOpen runs InitParam, which resolves the given item or shop ids into one
 * internal id and picks the mode (useItem, buyAndUse). UpdateUI then shows the matching panel and
 * sets the limits. The chosen count lives in _useCount and is mirrored into the progress bar, the
 * text input and the price labels by RefreshProgressBar. The action buttons call ItemBag and send
 * the result through UseCallBack, which forwards it to the caller and closes the popup.
 */
using UnityEngine;
using UI;
using System;
using I2.Loc;

public class ItemUseOrBuyPopup : Popup {

	/// <summary>
	/// The int ids are tried before the string ids. A price above zero replaces the shop price, a
	/// maxCount above zero caps the count, and canZero lets the count go down to 0.
	/// </summary>
	public class Parameter : Popup.PopupParameter
	{
		public enum Type
		{
			UseItem,
			BuyItem
		}
		public Type type;
		public int item_id;
		public int shop_id;
		public string itemID;
		public string shopID;
		public int maxCount;
		public int price;
		public bool canZero;
		public Action<bool ,object> onUseOrBuyCallBack;
		/// <summary>
		/// When set, OnUseItem hands the id and count to this callback and closes the popup instead
		/// of using the item.
		/// </summary>
		public Action<int ,int> onSelectItemsCallBack;
	}

	public UILabel title;
	public Icon icon;
	public GameObject userCountContent;
	public UIButton leftButtton;
	public UIButton rightButton;
	public UIProgressBar progressBar;
	public UILabel countLabel;
	public UIInput inputCountLabel;
	public UILabel maxCountLabel;
	public UIButton useBt;
	public GameObject useContent;

	public UILabel buytitle;
	public Icon buyIcon;
	public UILabel itemDesc;
	public UIProgressBar buyProgressBar;
	public UILabel buyCountLabel;
	public UIInput buyInputCountLabel;
	public UILabel price;
	public UILabel buyAndUsePrice;
	public GameObject buyContent;
	public UIButton buyAndUseBt;
	public UIButton buybutton;
	/// <summary>
	/// Colour of the price labels when the total is affordable; they turn red otherwise.
	/// </summary>
	public Color normalColor = new Color(247f/255, 204f/255, 1f/255);

	public Action<bool, object> onUseOrBuyCallBack;

	/// <summary>
	/// Holds either an item internal id or a shop entry internal id, depending on what InitParam
	/// resolved.
	/// </summary>
	private int id;
	private int _useCount = 1;
	private bool useItem;
	private bool useOne;
	private bool buyAndUse;
	/// <summary>
	/// While false, OnProgressBarChange does not copy the bar position into _useCount, so a count
	/// set from code or text is not overwritten; RefreshProgressBar sets it back to true.
	/// </summary>
	private bool autoFix = true;
	private bool _canZero;
	private ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();
	/// <summary>
	/// Set to false while an add or remove button is held, so the tween can drive the bar without
	/// OnProgressBarChange snapping it.
	/// </summary>
	private bool autoFixProgressBar = true;
	public Action<int, int> onSelectItemsCallBack;

	private int UseCount
	{
		get
		{
			return _useCount;
		}
		set
		{
			// Values outside 1..MaxCount are ignored, so this setter can never store 0 even when
			// zero is allowed; the input handlers write _useCount directly instead.
			if(_useCount != value && value > 0 && value <= MaxCount)
			{
				_useCount = value;
				RefreshProgressBar(true);
			}
		}
	}
	private int _maxCount;
	private int _price;
	/// <summary>
	/// In use mode this is the count in the bag, capped by _maxCount when that is positive: holding
	/// 30 with a cap of 10 gives 10. In buy mode it is gold divided by the unit price, floored and
	/// capped: 250 gold at 100 gives 2. A result of 0 is raised to 1, so the bar ratios always have
	/// a non-zero divisor.
	/// </summary>
	private int MaxCount
	{
		get
		{
			if(useItem)
			{
				if(_maxCount > 0)
				{
					return Mathf.Min(ItemBag.Instance.GetItemCount(id), _maxCount);
				}	
				return ItemBag.Instance.GetItemCount(id);
			}
			else
			{
				// When a shop entry exists, its live price from ItemBag replaces the caller's
				// _price.
				ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
				int price1 = _price;
				if(shopInfo != null)
				{
					price1 = ItemBag.Instance.GetShopItemPrice(shopInfo.ID);
				}
				int tmpMaxValue = Mathf.FloorToInt(PlayerData.inst.userData.currency.gold / price1);
				if(_maxCount > 0)
				{
					tmpMaxValue = Mathf.Min(tmpMaxValue, _maxCount);
				}
				if(tmpMaxValue == 0)
					tmpMaxValue = 1;
				return tmpMaxValue;
			}
		}
	}

	private UIProgressBar ProgressBar
	{
		get
		{
			if(useItem)
			{
				return progressBar;
			}
			return buyProgressBar;
		}
	}

	void OnIconClick(Icon icon)
	{
		IconData iconData = icon.data as IconData;
		if(iconData == null || iconData.Data == null)
			return;
		int chiefGearId = (int)iconData.Data;
		Utils.ShowItemTip(chiefGearId, icon.mBorder);
	}

	/// <summary>
	/// Pressing starts a delayed tip for the item id stored in the icon data; releasing the icon
	/// (OnIconRelease) stops it.
	/// </summary>
	void OnIconPress(Icon icon)
	{
		IconData iconData = icon.data as IconData;
		if(iconData == null || iconData.Data == null)
			return;
		int chiefGearId = (int)iconData.Data;
		Utils.DelayShowTip(chiefGearId, icon.mBorder);
	}

	void OnIconRelease(Icon icon)
	{
		Utils.StopShowItemTip();
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(ID);
	}

	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		Parameter param = orgParam as Parameter;
		InitParam(param);
		UpdateUI();
	}

	/// <summary>
	/// Holding the add button points the shared tween proxy at the visible bar and plays it upward
	/// over MaxCount units; OnAddItemUpHandler stops it and re-enables snapping.
	/// </summary>
	public void OnAddItemDownHandler()
	{
		if(useItem)
		{
			proxy.Slider = progressBar;
		}
		else
		{
			proxy.Slider = buyProgressBar;
		}
		autoFixProgressBar = false;
		proxy.MaxSize = MaxCount;
		proxy.Play(1);
	}

	public void OnAddItemUpHandler()
	{
		autoFixProgressBar = true;
		proxy.Stop();
	}

	public void OnAddItemClick()
	{

	}

	public void OnRemoveItemClick()
	{

	}

	public void OnRemoveItemDownHandler()
	{
		if(useItem)
		{
			proxy.Slider = progressBar;
		}
		else
		{
			proxy.Slider = buyProgressBar;
		}
		autoFixProgressBar = false;
		// The step is the share of one unit on the bar (a MaxCount of 4 gives 0.25) and becomes 0
		// when zero is allowed; it is passed to the downward Play.
		float step = 1f/MaxCount;
		if(_canZero)
		{
			step = 0f;
		}
		proxy.MaxSize = MaxCount;
		proxy.Play(-1, step);
	}

	public void OnRemoveItemUpHandler()
	{
		autoFixProgressBar = true;
		proxy.Stop();
	}
	
	private void UpdateUI()
	{
		ItemStaticInfo itemInfo = ItemInfo;
		if(useItem)
		{
			NGUITools.SetActive(buyContent, false);
			NGUITools.SetActive(useContent, true);
			// Without canZero, the cap becomes the smaller of the caller's maxCount and the item's
			// UseMaxCount. A caller value of 20 with a UseMaxCount of 50 gives 20, and a caller
			// value of 0 gives 50.
			if(!_canZero)
			{
				if(_maxCount > 0)
				{
					_maxCount = Mathf.Min(_maxCount, itemInfo.UseMaxCount);
				}
				else
				{
					_maxCount = itemInfo.UseMaxCount;
				}
			}
			IconData iconData = new IconData(itemInfo.ImagePath, new string[] { itemInfo.LocName});
			iconData.Data = itemInfo.internalId;	
			icon.OnIconClickDelegate = OnIconClick;		
			icon.OnIconPressDelegate = OnIconPress;	
			icon.OnIconRelaseDelegate = OnIconRelease;	
			icon.FeedData(iconData);
			// MaxCount is read after _maxCount was updated above, so the label shows the final
			// limit.
			maxCountLabel.text = "/" + MaxCount.ToString();			
			title.text= ScriptLocalization.Get("item_uppercase_use_item_title",true);
		}
		else
		{
			ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
			NGUITools.SetActive(useContent, false);
			NGUITools.SetActive(buyContent, true);		
			NGUITools.SetActive(buybutton.gameObject, !buyAndUse);
			NGUITools.SetActive(buyAndUseBt.gameObject, buyAndUse);
			IconData iconData = new IconData(itemInfo.ImagePath, new string[] { itemInfo.LocName, itemInfo.LocDescription});
			iconData.Data = itemInfo.internalId;
			buyIcon.OnIconClickDelegate = OnIconClick;			
			buyIcon.OnIconPressDelegate = OnIconPress;		
			buyIcon.OnIconRelaseDelegate = OnIconRelease;		
			buyIcon.FeedData(iconData);
			title.text = itemInfo.LocName;
			price.text = ShopItemPrice.ToString();
			if(shopInfo != null)
			{
				// In buy mode, the shop entry's MaxBuyCount replaces the caller's maxCount.
				_maxCount = shopInfo.MaxBuyCount;
			}
			if(ShopItemPrice > PlayerData.inst.userData.currency.gold)
			{
				price.color = Color.red;
			}
			else
			{
				price.color = normalColor;
			}
			buyAndUsePrice.text = price.text;
			buyAndUsePrice.color = price.color;
		}
		// Clearing autoFix keeps the bar move made by RefreshProgressBar from overwriting the
		// initial count of 1.
		autoFix = false;
		RefreshProgressBar(true);
	}

	/// <summary>
	/// Returns the total cost, which is the count times the unit price; 3 items at 100 give 300. A
	/// positive _price wins over the shop entry's price.
	/// </summary>
	private int ShopItemPrice
	{
		get
		{
			if(_price > 0)
			{
				return UseCount * _price;
			}
			ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
			int price1 = ItemBag.Instance.GetShopItemPrice(shopInfo.ID);
			return UseCount * price1;
		}
	}

	/// <summary>
	/// Copies _useCount into the bar (only when needToChangeBar), into the text field and, in buy
	/// mode, into both price labels with their affordability colour. A count of 3 with a MaxCount
	/// of 12 puts the bar at 0.25.
	/// </summary>
	private void RefreshProgressBar(bool needToChangeBar = true)
	{
		if(useItem)
		{	
			if(needToChangeBar)
			{
				progressBar.value = Mathf.Clamp01((float)UseCount/MaxCount);
			}
			inputCountLabel.value = UseCount.ToString();
		}
		else
		{
			if(needToChangeBar)
			{
				buyProgressBar.value = Mathf.Clamp01((float)UseCount/MaxCount);
			}
			buyInputCountLabel.value = UseCount.ToString();
			price.text = ShopItemPrice.ToString();

			if(ShopItemPrice > PlayerData.inst.userData.currency.gold)
			{
				price.color = Color.red;
			}
			else
			{
				price.color = normalColor;
			}
			buyAndUsePrice.text = price.text;
			buyAndUsePrice.color = price.color;
		}
		autoFix = true;
	}

	public void OnProgressBarChange()
	{
		// The bar position is turned into a count by rounding: 0.26 × 12 = 3.12 gives 3. A result
		// of 0 or less becomes 0 or 1 depending on canZero. Unless a button is being held, the bar
		// is also snapped back to that count.
		int tempValue = Mathf.RoundToInt(ProgressBar.value * MaxCount);
		if(tempValue <= 0)
		{
			if(_canZero)
			{
				tempValue = 0;
			}
			else
			{
				tempValue = 1;
			}
			if(autoFixProgressBar)
			{
				ProgressBar.value = (float)tempValue/MaxCount;
			}
		}
		if(tempValue > MaxCount)
			tempValue = MaxCount;
		if(autoFix)
		{
			_useCount = tempValue;
		}
		// False, so the bar the user is dragging is not rewritten; only the text and price follow
		// it.
		RefreshProgressBar(false);
	}

	public UIInput TextInput
	{
		get
		{
			if(useItem)
			{
				return inputCountLabel;
			}
			return buyInputCountLabel;
		}
	}

	/// <summary>
	/// On commit, text that does not parse becomes 1 and the value is clamped to the range from 0
	/// or 1 up to MaxCount. For example "abc" gives 1, and "999" with a MaxCount of 12 gives 12.
	/// The bar is moved only when no button is held.
	/// </summary>
	public void OnTextInputCommit()
	{
		int tempValue = 1;
		if(!int.TryParse(TextInput.value, out tempValue))
		{
			tempValue = 1;
		}
		if(tempValue <= 0)
		{
			if(_canZero)
			{
				tempValue = 0;
			}
			else
			{
				tempValue = 1;
			}
		}
		if(tempValue > MaxCount)
			tempValue = MaxCount;
		_useCount = tempValue;
		autoFix = false;
		RefreshProgressBar(autoFixProgressBar);
	}

	/// <summary>
	/// While typing, text that does not parse and a disallowed 0 leave the count unchanged,
	/// negatives become 0, and values above MaxCount are cut down to it.
	/// </summary>
	public void OnTextInputHandler()
	{
		int tmpUseCount = 1;
		if(!int.TryParse(TextInput.value, out tmpUseCount))
		{
			return;
		}
		if(tmpUseCount < 0)
		{
			tmpUseCount = 0;
		}
		if(tmpUseCount == 0 && !_canZero)
			return;
		if(tmpUseCount > MaxCount)
			tmpUseCount = MaxCount;
		_useCount = tmpUseCount;
		autoFix = false;
		RefreshProgressBar(autoFixProgressBar);
	}

	public void OnUseItem()
	{
		if(onSelectItemsCallBack != null)
		{
			onSelectItemsCallBack(id, UseCount);
			OnCloseHandler();
			return;
		}
		ItemBag.Instance.UseItem(id, UseCount, null, UseCallBack);
	}

	public void OnBuyAndUseItem()
	{
		// The gold check is repeated at click time; if it fails, the popup closes and the
		// not-enough-gold tip is shown.
		if(ShopItemPrice > PlayerData.inst.userData.currency.gold)
		{
			OnCloseHandler();
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		ItemBag.Instance.BuyAndUseShopItem(id, UseCount, null, UseCallBack);
	}

	private void UseCallBack(bool success,object result)
	{
		if(onUseOrBuyCallBack != null)
			onUseOrBuyCallBack(success, result);
		OnCloseHandler();
	}

	/// <summary>
	/// In buy mode, id is first looked up as a shop entry and, if none exists, treated directly as
	/// an item id.
	/// </summary>
	private ItemStaticInfo ItemInfo
	{
		get
		{
			ItemStaticInfo itemInfo = null;
			if(useItem)
			{
				itemInfo = ConfigManager.inst.DB_Items.GetItem(id);
			}	
			else
			{
				ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
				if(shopInfo != null)
					itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
				else
					itemInfo = ConfigManager.inst.DB_Items.GetItem(id);
			}
			return itemInfo;
		}
	}

	public void OnBuyItem()
	{
		if(ShopItemPrice > PlayerData.inst.userData.currency.gold)
		{
			OnCloseHandler();
			Utils.ShowNotEnoughGoldTip();
			return;
		}
		ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
		// Without a shop entry, id is an item id, so the purchase goes through BuySevenDayItem.
		if(shopInfo != null)
		{
			ItemBag.Instance.BuyShopItem(id, UseCount, null, UseCallBack);
		}
		else
		{
			ItemBag.Instance.BuySevenDayItem(id, UseCount, null, UseCallBack);
		}
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		// The callbacks are dropped so a later opening cannot fire the previous caller's handlers.
		onUseOrBuyCallBack = null;
		onSelectItemsCallBack = null;
	}

	/// <summary>
	/// For an item, id becomes the shop entry when none are held, a shop entry exists and no price
	/// override is set; otherwise id is the item. A shop id is handled afterwards and overrides
	/// this choice. If none are held, a UseItem request turns into buy-and-use. For example, asking
	/// to use an item held 0 times that has a shop entry gives id = the shop entry, useItem = false
	/// and buyAndUse = true.
	/// </summary>
	private void InitParam(Parameter param)
	{
		int count = 0;
		ItemStaticInfo itemInfo = null;
		ShopStaticInfo shopInfo = null;
		onUseOrBuyCallBack = param.onUseOrBuyCallBack;
		_canZero = param.canZero;
		onSelectItemsCallBack = param.onSelectItemsCallBack;
		if(param.item_id > 0 || !string.IsNullOrEmpty(param.itemID))
		{
			itemInfo = ConfigManager.inst.DB_Items.GetItem(param.item_id);
			if (itemInfo == null) {
				itemInfo = ConfigManager.inst.DB_Items.GetItem (param.itemID);
			}
			count = ItemBag.Instance.GetItemCount(itemInfo.internalId);
			shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(itemInfo.internalId);
			if(count == 0)
			{
				if(shopInfo != null && param.price == 0)
				{
					id = shopInfo.internalId;
				}
				else
				{
					id = itemInfo.internalId;
				}
			}
			else
			{
				id = itemInfo.internalId;
			}
		}
		if(param.shop_id > 0 || !string.IsNullOrEmpty(param.shopID))
		{
			shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(param.shop_id);
			if (shopInfo == null) {
				shopInfo = ConfigManager.inst.DB_Shop.GetShopData (param.shopID);
			}
			itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
			count = ItemBag.Instance.GetItemCount(itemInfo.internalId);
			if(count == 0)
			{
				id = shopInfo.internalId;
			}
			else
			{
				id = itemInfo.internalId;
			}
		}
		if(count > 0)
		{
			// When items are held, only a BuyItem request goes to the shop, and it uses the shop
			// entry when no price override is set.
			useItem = (param.type == Parameter.Type.UseItem);
			buyAndUse = false;
			if(!useItem && shopInfo != null && param.price == 0)
			{
				id = shopInfo.internalId;
			}
		}
		else
		{
			buyAndUse = (param.type == Parameter.Type.UseItem);
			useItem = false;
		}
		_maxCount = param.maxCount;
		_price = param.price;
		_useCount = 1;
	}
}
