/*
 * Lets the player choose how many of a dungeon bag item to discard, then sends the discard
 * request. OnOpen reads the item id and stack size from Parameter; the stack size becomes
 * MaxCount, and UpdateUI fills the icon and labels. The chosen amount lives in _useCount.
 * RefreshProgressBar keeps it in step with the progress bar, the text input and the weight label.
 * The autoFix and autoFixProgressBar flags stop these updates from writing back into each other
 * while one of them is changing. Pressing and holding the add or remove button drives the bar
 * through a tween proxy.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;

public class DungeonInventoryDiscardPopup : Popup
{
    public const string POPUP_TYPE = "DragonKnight/DungeonInventoryDiscardPopup";
    public UILabel title;
    public Icon icon;
    public GameObject userCountContent;
    public UIButton leftButtton;
    public UIButton rightButton;

    private int id;
    private bool useOne = false;
	private bool buyAndUse = false;
	private ItemStaticInfo ItemInfo;
	private int MaxCount;
	private int _useCount = 1;
	private bool useItem = true;

    public UIProgressBar progressBar;
    public UILabel countLabel;
    public UIInput inputCountLabel;
    public UILabel maxCountLabel;

    public UIButton useBt;

	public GameObject useContent;
	public UILabel weight;
    public Action<bool,object> onUseOrBuyCallBack;

	/// <summary>
	/// The setter ignores an unchanged value and anything outside 1..MaxCount; in that case the
	/// count stays as it was.
	/// </summary>
	private int UseCount
	{
		get { return _useCount; }
		set
		{
			if (_useCount != value
			    && value > 0
			    && value <= MaxCount)
			{
				_useCount = value;
				RefreshProgressBar();
			}
		}
	}
    
    private UIProgressBar ProgressBar 
    {
        get { return progressBar; }
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void OnCloseHandler()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter parameter = orgParam as Parameter;
        InitParam(parameter);
        UpdateUI();
    }
	private ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();
	private bool autoFixProgressBar = true;
	/// <summary>
	/// Holding the button hands the bar to the proxy and turns off autoFixProgressBar, so the bar
	/// is not snapped back while the tween moves it. The matching up handler turns it back on.
	/// </summary>
	public void OnAddItemDownHandler()
	{
		proxy.Slider = progressBar;
		autoFixProgressBar = false;
		proxy.MaxSize = MaxCount;
		proxy.Play(1, -1);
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
		proxy.Slider = progressBar;
		autoFixProgressBar = false;
		// One step is one item's share of the bar. For example, MaxCount 4 gives a step of 0.25.
		float stepPercent = 1.0f / MaxCount;
		proxy.MaxSize = MaxCount;
		proxy.Play(-1, stepPercent);
	}
	public void OnRemoveItemUpHandler()
	{
		autoFixProgressBar = true;
		proxy.Stop();
	}

    void UpdateUI()
    {
        ItemStaticInfo item = ItemInfo;

        NGUITools.SetActive(useContent, true);
        icon.SetData(item.ImagePath, new string[] { item.LocName });
        maxCountLabel.text = "/" + MaxCount;
        title.text = I2.Loc.ScriptLocalization.Get("item_uppercase_use_item_title", true);
        // autoFix is cleared before the refresh, and RefreshProgressBar sets it back to true at
        // its end. A bar change raised while the bar is being set therefore does not overwrite
        // _useCount.
        autoFix = false;
        RefreshProgressBar();
    }

	private int ShopItemPrice
	{
		get
		{
			ShopStaticInfo shopStaticInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
			int price = ItemBag.Instance.GetShopItemPrice(shopStaticInfo.ID);
			return UseCount * price;
		}
	}
    
	private bool autoFix = true;
	private void RefreshProgressBar(bool needToChangeBar = true)
	{
		if (useItem)
		{
			if (needToChangeBar)
			{
				// The bar position is the count divided by the maximum, clamped to 0..1. For
				// example, 3 of 12 gives 0.25.
				progressBar.value = Mathf.Clamp01((float) _useCount/ MaxCount);
				
			}
			inputCountLabel.value = _useCount.ToString();
		    weight.text = Utils.FormatThousands((_useCount*ItemInfo.DungeonWeight).ToString());
		}
		autoFix = true;
	}

    public void OnProgressBarChange()
    {
        // Turns the bar position back into a count. For example, 0.26 with MaxCount 12 rounds 3.12
        // to 3. A result below 1 becomes 1, and the bar is snapped to 1/MaxCount unless a hold is
        // in progress.
        int changeValue = Mathf.RoundToInt(ProgressBar.value * MaxCount);
 
        if (changeValue <= 0)
        {
            changeValue = 1;
            if (autoFixProgressBar)
            {
                ProgressBar.value = (float)changeValue / MaxCount;
            }
        }

        if (changeValue > MaxCount)
        {
            changeValue = MaxCount;
        }
        if (autoFix)
        {
            _useCount = changeValue;
        }
        // Passing false leaves the bar as it is inside its own change handler; only the input text
        // and the weight are refreshed.
        RefreshProgressBar(false);
    }

    public UIInput TextInput
    {
        get { return inputCountLabel; }
    }

	/// <summary>
	/// On commit, text that does not parse or is not positive becomes 1, and values above MaxCount
	/// become MaxCount. For example, "50" with 12 items becomes 12. The bar is moved only when no
	/// hold is active.
	/// </summary>
	public void OnTextInputCommit()
	{
		int count = 1;
		if (!int.TryParse(TextInput.value, out count))
		{
			count = 1;
		}
		if (count <= 0)
		{
			count = 1;
		}
		if (count > MaxCount)
		{
			count = MaxCount;
		}
		_useCount = count;
		autoFix = false;
		RefreshProgressBar(autoFixProgressBar);
	}

    /// <summary>
    /// This runs while the user types. Unparsable text and values below 1 are ignored so that half-typed input
    /// survives, but larger values are still clamped to MaxCount.
    /// </summary>
    public void OnTextInputHandler()
    {
        int count = 1;
        if (!int.TryParse(TextInput.value, out count))
        {
            return;
        }
        if (count <= 0)
        {
            return;
        }
        if (count > MaxCount)
        {
            count = MaxCount;
        }
        _useCount = count;
        autoFix = false;
        RefreshProgressBar(autoFixProgressBar);
    }

    /// <summary>
    /// 直接使用
    /// </summary>
    public void OnUseItem()
    {
        ItemBag.Instance.UseItem(id, UseCount, null, UseCallBack);
    }

    /// <summary>
    /// 买了然后使用
    /// </summary>
    public void OnBuyAndUseItem()
    {
        // If the total price is more than the player's currency, the popup closes and a
        // not-enough-gold tip is shown; the request is not sent.
        if (ShopItemPrice > PlayerData.inst.hostPlayer.Currency)
        {
            OnCloseHandler();
            Utils.ShowNotEnoughGoldTip();
            return;
        }
        ItemBag.Instance.BuyAndUseShopItem(id, UseCount, null, UseCallBack);
    }

	/// <summary>
	/// Passes the result to the callback from Parameter, then closes the popup whatever the
	/// outcome.
	/// </summary>
	private void UseCallBack(bool success, object result)
	{
		if (onUseOrBuyCallBack != null)
        {
            onUseOrBuyCallBack(success, result);
        }

        OnCloseHandler();
	}

    /// <summary>
    /// 丢弃物品
    /// </summary>
    public void OnBuyItem()
    {
        // Sends the item's internal id and the chosen count. The popup closes only when the
        // request reports success, and stays open otherwise.
        Hashtable hash = Utils.Hash("item", ItemInfo.internalId, "count", _useCount);
        RequestManager.inst.SendRequest("dragonKnight:discardBagItem", hash, (ret, data) =>
        {
            if(ret)
            {
               UI.UIManager.inst.ClosePopup(ID);
            }
        }, true);
    }
    
    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // The callback is dropped on close so that it is not kept beyond this opening of the
        // popup.
        onUseOrBuyCallBack = null;
    }

    private void InitParam(Parameter param)
    {
        ItemInfo = ConfigManager.inst.DB_Items.GetItem(param.item_id);
        // The stack size becomes the upper limit for every count control.
        MaxCount = param.amount;
        onUseOrBuyCallBack = param.onUseOrBuyCallBack;
    }  

    public class Parameter : Popup.PopupParameter
    {
        public int item_id = 0;
        public int amount = 0;
        public Action<bool,object> onUseOrBuyCallBack;
    }
}
