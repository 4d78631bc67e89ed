/*
 * Item row that shows either a shop entry (info) or an owned item (itemData). Clicks on its free,
 * use and buy-and-use buttons are forwarded to callbacks set by the owner. SetNormal fills the row
 * from whichever source is set, preferring info, and SetFree switches the row to the free speed-up
 * state.
 */
using UnityEngine;
using DB;

public class TypedShopItemUI : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelOwnNum;
	public UIButton btnFree;
	public UIButton btnUse;
	public UIButton btnBuyAndUse;
	public UILabel labelDesc;
	public UILabel labelPrice;
	public UI2DSprite iconTexture;
	
	public System.Action onFreePressed;
	public System.Action<TypedShopItemUI> onUsePressed;
	public System.Action<TypedShopItemUI> onBuyAndUsePressed;
	
	public ShopStaticInfo info;
	public DB.ConsumableItemData itemData;
	
	public void Clear()
	{
		onFreePressed = null;
		onUsePressed = null;
		onBuyAndUsePressed = null;
		info = null;
		itemData = null;
	}
	
	/// <summary>
	/// info wins when both are set. When neither is set, reading itemData throws.
	/// </summary>
	public int Item_ID
	{
		get
		{
			if(info != null)
			{
				return info.Item_InternalId;
			}
			return itemData.internalId;
		}
	}
	
	/// <summary>
	/// Any exception from SetNormal is swallowed, which can leave the row partly filled.
	/// </summary>
	public void Refresh()
	{
		try
		{
			SetNormal();
		}
		catch { }
	}


	public float ItemValue 
	{
		get;
		private set;
	}

	/// <summary>
	/// Does nothing when no data is set. An owned count above 0 shows Use with a white count;
	/// otherwise it shows Buy and Use with a gray count. The price appears only for shop entries,
	/// and the item's Value is cached in ItemValue.
	/// </summary>
	public void SetNormal()
	{
		if(info == null && itemData == null) {
			return;
		}
		
		btnFree.gameObject.SetActive(false);
		
		int itemId = 0;
		if(info != null)
		{
			itemId = info.Item_InternalId;
		}
		else
		{
			itemId = itemData.internalId;

		}
		ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
		ItemValue = itemInfo.Value;
		int count = ItemBag.Instance.GetItemCount(itemId);
		labelOwnNum.text = count.ToString();
		
		labelName.text = I2.Loc.ScriptLocalization.Get(itemInfo.Loc_Name_Id);
		if(info != null)
		{
			labelPrice.text = ItemBag.Instance.GetShopItemPrice(info.ID) + string.Empty;
		}
		else
		{
			labelPrice.text = string.Empty;
		}
		
		if(count > 0)
		{
			labelOwnNum.color = Color.white;
			btnBuyAndUse.gameObject.SetActive(false);
			btnUse.gameObject.SetActive(true);
		}
		else
		{
			labelOwnNum.color = Color.gray;
			btnUse.gameObject.SetActive(false);
			btnBuyAndUse.gameObject.SetActive(true);
		}
		
		BuilderFactory.Instance.HandyBuild(iconTexture, itemInfo.ImagePath, null, true, false, string.Empty);
	}
	
	/// <summary>
	/// Minutes are truncated by integer division, so 299 seconds show as 4 min. Only the free
	/// button stays visible.
	/// </summary>
	public void SetFree(int seconds)
	{
		int min = seconds / 60;
		if(labelDesc != null)
		{
			labelDesc.text = string.Format("free speed up under {0} min", min);
		}
		
		btnFree.gameObject.SetActive(true);
		btnUse.gameObject.SetActive(false);
		btnBuyAndUse.gameObject.SetActive(false);
		BuilderFactory.Instance.HandyBuild(iconTexture, "Texture/ItemIcons/item_free_speedup", null);
	}
	
	public void UseFree()
	{
		if(onFreePressed != null) {
			onFreePressed();
		}
	}
	
	/// <summary>
	/// Passes this row so the handler can read Item_ID or ItemValue.
	/// </summary>
	public void UseItem()
	{
		if(onUsePressed != null) {
			onUsePressed(this);
		}
	}
	
	public void BuyAndUseItem()
	{
		if(onBuyAndUsePressed != null) {
			onBuyAndUsePressed(this);
		}
	}	
}
