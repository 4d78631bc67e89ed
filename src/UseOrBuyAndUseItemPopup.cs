/*
 * Offers one item either from the bag or bought from the shop. With none owned, the button shows
 * the shop price and buys and uses one; otherwise it uses one owned item. The shop entry is looked
 * up by item when the popup is shown. The result goes to the caller's callback and the popup
 * closes. Too little currency instead shows a tip, closes, and calls goldNotEnoughCallback.
 */
using UnityEngine;
using System.Collections;
using UI;

public class UseOrBuyAndUseItemPopup: Popup {

	public class Parameter: Popup.PopupParameter {
		public string titleText;
		public string btnText;
		public System.Collections.Hashtable param;
		public ItemStaticInfo itemStaticInfo;
		public System.Action<bool, object> callback;
		public System.Action goldNotEnoughCallback;
	}

	public UILabel titleLabel;
	public UILabel itemNameLabel;
	public UILabel itemDescLabel;
	public UITexture itemIconTexture;
	public UIButton actionBtn;
	public UITexture btnItemIconTexture;
	public GameObject goldGameobject;
	public UILabel ownedValueLabel;
	public UILabel useValueLabel;
	public UILabel actionBtnLabel;

	private UseOrBuyAndUseItemPopup.Parameter m_Parameter;
	private ItemStaticInfo itemStaticInfo;
	private ShopStaticInfo shopStaticInfo;


	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		m_Parameter = orgParam as UseOrBuyAndUseItemPopup.Parameter;
		itemStaticInfo = m_Parameter.itemStaticInfo;
		// The buy path reads this for the price and the shop ID.
		shopStaticInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(itemStaticInfo.internalId);
		UpdateUI ();
	}
  

	private void UpdateUI ()
	{
		titleLabel.text = m_Parameter.titleText;
		actionBtnLabel.text = m_Parameter.btnText;

		itemNameLabel.text = itemStaticInfo.LocName;
		itemDescLabel.text = itemStaticInfo.LocDescription;

		int ownValue = ItemBag.Instance.GetItemCount (itemStaticInfo.internalId);
		// An owned count of 0 or less selects the buy layout and gives the owned label the first
		// colour tag.
		string color = ownValue <= 0 ? "[FF0000FF]" : "[00FF00FF]";
		ownedValueLabel.text = color + ownValue + "[-]";

		BuilderFactory.Instance.HandyBuild (itemIconTexture, m_Parameter.itemStaticInfo.ImagePath, null, true, false, string.Empty);
		if (ownValue <= 0)
		{
			//购买
			btnItemIconTexture.gameObject.SetActive (false);
			goldGameobject.SetActive (true);
			Utils.SetPriceToLabel(useValueLabel, ItemBag.Instance.GetShopItemPrice(shopStaticInfo.ID));
			actionBtn.onClick.Clear ();
			actionBtn.onClick.Add (new EventDelegate (OnGetAndUseBtnPressed));
		}
		else
		{
			//使用
			useValueLabel.color = Color.white;
			useValueLabel.text = "1";
			btnItemIconTexture.gameObject.SetActive (true);
			BuilderFactory.Instance.HandyBuild (btnItemIconTexture, m_Parameter.itemStaticInfo.ImagePath, null, true, false, string.Empty);
			goldGameobject.SetActive (false);
			actionBtn.onClick.Clear ();
			actionBtn.onClick.Add (new EventDelegate (OnUseBtnPressed));
		}
	}

	public void OnUseBtnPressed() {
		ItemBag.Instance.UseItem(itemStaticInfo.internalId, 1, m_Parameter.param, (bool arg1, object arg2) => {
			OnUse(arg1, arg2);
		});
	}

	public void OnGetAndUseBtnPressed() {
		// The price is read again at press time and compared with the player's currency before any
		// request is made.
		int price = ItemBag.Instance.GetShopItemPrice(shopStaticInfo.ID);

		if (price > PlayerData.inst.hostPlayer.Currency)
		{
			Utils.ShowNotEnoughGoldTip ();
			OnCloseButtonClick ();
			if (m_Parameter.goldNotEnoughCallback != null)
			{
				m_Parameter.goldNotEnoughCallback ();
			}
			return;
		}
		// Buys and uses a single unit; the result goes through OnUse, as on the owned path.
		ItemBag.Instance.BuyAndUseShopItem(shopStaticInfo.ID, m_Parameter.param, (bool arg1, object arg2) => {
			OnUse(arg1, arg2);
		}, 1);
	}

	public void OnUse(bool arg1, object arg2)
	{
		if (m_Parameter.callback != null)
		{
			m_Parameter.callback(arg1, arg2);
		}
		OnCloseButtonClick();
	}

	public void OnCloseButtonClick() {
		// Both textures are released whichever layout was shown.
		BuilderFactory.Instance.Release(btnItemIconTexture);
		BuilderFactory.Instance.Release(itemIconTexture);
		actionBtn.onClick.Clear ();
		UIManager.inst.ClosePopup(ID, null);
	}

}
