/*
 * Popup for buying a shop item with alliance fund. The quantity is limited by how many units the
 * current fund can pay for. The slider, the text input and the plus and minus buttons all go
 * through SetPurchaseCount. That method clamps the count and writes it back to the price label,
 * the slider and the input. Buying sends the item id and quantity to the server after a
 * store-access check on the local member. The popup closes itself when the player leaves the
 * alliance.
 */
using UnityEngine;
using System.Collections;
using UI;

public class AllianceFundBuyDialog : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public AllianceShopInfo allianceShopInfo;
	}

	public UILabel m_ItemName;
	public UILabel m_ItemDesc;
	public UILabel m_FundPrice;
	public UITexture m_ItemIcon;
	public UITexture m_FundIcon;
	public UISlider m_Slider;
	public UIInput m_Input;
	public UIButton m_BuyButton;
	
	private Parameter m_Parameter;
	/// <summary>
	/// Clamped quantity; OnBuy sends it as the order quantity.
	/// </summary>
	private int m_PurchaseCount;
	/// <summary>
	/// Stored delegates, so the handlers can remove and re-add exactly these listeners.
	/// </summary>
	private EventDelegate onSliderChanged;
	private EventDelegate onInputChanged;
	
	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		m_Parameter = orgParam as Parameter;
		
		m_ItemName.text = m_Parameter.allianceShopInfo.Name;
		m_ItemDesc.text = m_Parameter.allianceShopInfo.Description;
		
		BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_Parameter.allianceShopInfo.ImageIconPath, null);
		BuilderFactory.Instance.HandyBuild(m_FundIcon, "Texture/Alliance/alliance_fund", null);
		
		// Runs before the listeners are attached, so writing the initial slider and input values
		// raises no handler.
		SetPurchaseCount(0);
		
		onSliderChanged = new EventDelegate(OnSliderChanged);
		onInputChanged = new EventDelegate(OnInputChanged);
		
		// Clears the existing listeners before adding new ones, so repeated shows do not stack
		// duplicate handlers.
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
		int price = m_Parameter.allianceShopInfo.FundPrice;
		long fund = PlayerData.inst.allianceData.allianceFund;
		// Integer division gives the affordable units: fund 2500 at price 1000 gives 2.
		long maxCount = fund / price;
		
		// SetPurchaseCount writes m_Slider.value, which can raise onChange again. Detaching first
		// keeps this handler from re-entering itself.
		m_Slider.onChange.Clear();
		// Maps the 0..1 slider onto 0..maxCount: with maxCount 10 and slider 0.34, Round(3.4)
		// gives 3.
		SetPurchaseCount((int)System.Math.Round(maxCount * m_Slider.value));
		m_Slider.onChange.Add(onSliderChanged);
	}
	
	public void OnInputChanged()
	{
		int inputNumber = 0;
		// Unparsable text leaves inputNumber at 0, which the clamp then raises to 1.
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
		// The popup closes before the request is sent; the response only reports failure, as a
		// toast.
		OnCloseButtonClick();
		if (SufficientPermission())
		{
			Hashtable postData = new Hashtable();
			postData["internalId"] = m_Parameter.allianceShopInfo.internalId;
			postData["quantity"] = m_PurchaseCount;
			MessageHub.inst.GetPortByAction("AllianceStore:addItemToStore").SendRequest(postData, delegate(bool ret, object data) {
				if (!ret) {
					UIManager.inst.toast.Show("Failed to purchase!");
				}
			});
		}
		else
		{
			UIManager.inst.toast.Show("Insufficient Purcase Permission!");
		}
	}

	private bool SufficientPermission()
	{
		if (PlayerData.inst.allianceData == null)
		{
			return false;
		}
		
		// Store access is read from the local player's own member record; no record means no
		// access.
		var memberData = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid);
		return memberData != null && memberData.HasAllianceStoreAccess();
	}
	
	public void OnCloseButtonClick ()
	{
		UIManager.inst.ClosePopup(ID);
	}
	
	void SetPurchaseCount(int count)
	{
		int price = m_Parameter.allianceShopInfo.FundPrice;
		long fund = PlayerData.inst.allianceData.allianceFund;
		long maxCount = fund / price;
		// Clamps to 1..maxCount: with maxCount 2, an input of 5 becomes 2 and 0 becomes 1.
		m_PurchaseCount = System.Math.Max(1, System.Math.Min(count, (int)maxCount));
		int fundPrice = m_PurchaseCount * price;
		
		m_FundPrice.text = Utils.FormatThousands(fundPrice.ToString());
		m_BuyButton.isEnabled = m_PurchaseCount > 0;
		// Writes the count back as a fraction of the maximum, which is the inverse of the mapping
		// in OnSliderChanged.
		m_Slider.value = maxCount > 0 ? (float)m_PurchaseCount / maxCount : 0;
		m_Input.value = m_PurchaseCount.ToString();
	}
}
