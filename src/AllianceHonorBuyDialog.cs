/*
 * Popup for buying an alliance store item with personal honor. The quantity is capped both by the
 * honor the player has and by the stock in the store record. It follows the same clamping pattern
 * as the fund dialog: slider, text input and plus and minus buttons all go through
 * SetPurchaseCount, which writes the clamped value back to every control. After a purchase
 * request, a change to the bought item's data plays the reward collection animation. The popup
 * closes when the player leaves the alliance.
 */
using UnityEngine;
using System.Collections;
using UI;

public class AllianceHonorBuyDialog : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public AllianceShopInfo allianceShopInfo;
		/// <summary>
		/// Supplies the remaining stock quantity, used as the second cap on the count.
		/// </summary>
		public DB.AllianceStoreData allianceStoreData;
	}

	public UILabel m_ItemName;
	public UILabel m_ItemDesc;
	public UILabel m_HonorPrice;
	public UITexture m_ItemIcon;
	public UITexture m_HonorIcon;
	public UISlider m_Slider;
	public UIInput m_Input;
	public UIButton m_BuyButton;
	public UITexture m_Background;

	private Parameter m_Parameter;
	private int m_PurchaseCount;
	private EventDelegate onSliderChanged;
	private EventDelegate onInputChanged;
	
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		m_Parameter = orgParam as Parameter;
		
		m_ItemName.text = m_Parameter.allianceShopInfo.Name;
		m_ItemDesc.text = m_Parameter.allianceShopInfo.Description;
		// Overwrites the Name text assigned just above with the name resolved from the item id.
		Utils.SetItemName(m_ItemName, m_Parameter.allianceShopInfo.ItemId);
		
		BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_Parameter.allianceShopInfo.ImageIconPath, null);
		BuilderFactory.Instance.HandyBuild(m_HonorIcon, "Texture/Alliance/alliance_honor", null);
		Utils.SetItemBackground(m_Background, m_Parameter.allianceShopInfo.ItemId);
		
		SetPurchaseCount(0);
		
		// Stored delegates, so the handlers can detach and reattach exactly these listeners.
		onSliderChanged = new EventDelegate(OnSliderChanged);
		onInputChanged = new EventDelegate(OnInputChanged);
		
		m_Input.onChange.Clear();
		m_Slider.onChange.Clear();
		
		m_Input.onChange.Add(onInputChanged);
		m_Slider.onChange.Add(onSliderChanged);

		AllianceManager.Instance.onLeave += OnLeave;
	}
	
	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);

		AllianceManager.Instance.onLeave -= OnLeave;
	}

	void OnLeave () {
		OnCloseButtonClick();
	}

	public void OnSliderChanged()
	{
		int price = m_Parameter.allianceShopInfo.HonorPrice;
		int honor = (int)PlayerData.inst.userData.currency.honor;
		// Affordable units, then capped by stock: honor 900 at price 200 gives 4, and stock 3
		// lowers it to 3.
		int count = honor / price;
		count = System.Math.Min(m_Parameter.allianceStoreData.quantity, count);

		// Detached because SetPurchaseCount sets the slider value, which can raise onChange and
		// re-enter this handler.
		m_Slider.onChange.Clear();
		// Slider position scaled to the capped count and rounded: with 3 units and slider 0.5,
		// Round(1.5) gives 2.
		SetPurchaseCount((int)System.Math.Round(count * m_Slider.value));
		m_Slider.onChange.Add(onSliderChanged);
	}
	
	public void OnInputChanged()
	{
		int inputNumber = 0;
		// Text that fails to parse leaves 0, which the clamp lifts to 1.
		int.TryParse(m_Input.value, out inputNumber);
		
		m_Input.onChange.Clear();
		SetPurchaseCount(inputNumber);
		m_Input.onChange.Add(onInputChanged);
	}
	
	public void OnSubstract()
	{
		SetPurchaseCount(m_PurchaseCount - 1);
	}
	
	public void OnAdd()
	{
		SetPurchaseCount(m_PurchaseCount + 1);
	}

	public void OnBuy()
	{
		// Closes first; the item listener stays registered until the server responds.
		OnCloseButtonClick();

		// Subscribed before sending, so an item update arriving with the purchase is caught. The
		// response callback removes it whether or not the purchase succeeded.
		DB.DBManager.inst.DB_Item.onDataChanged += OnItemChanged;

		Hashtable postData = new Hashtable();
		postData["internalId"] = m_Parameter.allianceShopInfo.internalId;
		postData["quantity"] = m_PurchaseCount;
		MessageHub.inst.GetPortByAction("AllianceStore:buyAllianceStoreItem").SendRequest(postData, delegate(bool ret, object data) {
			if (!ret) {
				UIManager.inst.toast.Show("Failed to purchase!");
			}

			DB.DBManager.inst.DB_Item.onDataChanged -= OnItemChanged;
		});
	}

	void OnItemChanged(int itemId)
	{
		// Reacts only to the bought item. It shows m_PurchaseCount units of its image as a reward,
		// replacing anything queued in the animator.
		if (m_Parameter.allianceShopInfo.ItemId == itemId)
		{
			ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
			ItemRewardInfo.Data data = new ItemRewardInfo.Data();
			data.icon = info.ImagePath;
			data.count = m_PurchaseCount;
			RewardsCollectionAnimator.Instance.items.Clear();
			RewardsCollectionAnimator.Instance.items.Add(data);
			RewardsCollectionAnimator.Instance.CollectItems(true);
		}
	}

	public void OnCloseButtonClick ()
	{
		UIManager.inst.ClosePopup(ID);
	}
	
	void SetPurchaseCount(int count)
	{
		int price = m_Parameter.allianceShopInfo.HonorPrice;
		int honor = (int)PlayerData.inst.userData.currency.honor;
		int maxCount = honor / price;
		// The maximum is the smaller of the affordable units and the stock remaining in the store
		// record.
		maxCount = System.Math.Min(m_Parameter.allianceStoreData.quantity, maxCount);
		// Count kept between 1 and the maximum: with a maximum of 3, an input of 7 becomes 3 and
		// -1 becomes 1.
		m_PurchaseCount = System.Math.Max(1, System.Math.Min(count, maxCount));
		int honorPrice = m_PurchaseCount * price;
		
		m_HonorPrice.text = Utils.FormatThousands(honorPrice.ToString());
		m_BuyButton.isEnabled = m_PurchaseCount > 0;
		// Expresses the count as a fraction of the maximum, matching the slider mapping in
		// OnSliderChanged.
		m_Slider.value = maxCount > 0 ? (float)m_PurchaseCount / maxCount : 0;
		m_Input.value = m_PurchaseCount.ToString();
	}
}
