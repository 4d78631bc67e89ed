/*
 * Lets the player pick how many of an item to use with a slider, a text input or +/- buttons. All
 * of them go through SetUseCount, which clamps the count and writes it back to both controls.
 * OnUse closes the popup, then asks the bag to use that many and passes the result to the caller's
 * callback.
 */
using UnityEngine;
using System.Collections;
using UI;

public class UseItemPopup: Popup {

	public class Parameter: Popup.PopupParameter {
		public ItemStaticInfo itemStaticInfo;
		public System.Collections.Hashtable param;
		public System.Action<bool, object> callback;
	}

	public UILabel m_ItemName;
	public UILabel m_ItemDesc;
	public UITexture m_ItemIcon;

	public UISlider m_Slider;
	public UIInput m_Input;
	public UIButton m_UseButton;

	private int m_UseCount;
	private EventDelegate onSliderChanged;
	private EventDelegate onInputChanged;
	private Parameter m_Parameter;

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		m_Parameter = orgParam as Parameter;

		m_ItemName.text = m_Parameter.itemStaticInfo.LocName;
		m_ItemDesc.text = m_Parameter.itemStaticInfo.LocDescription;

		BuilderFactory.Instance.HandyBuild (m_ItemIcon, m_Parameter.itemStaticInfo.ImagePath, null, true, false, string.Empty);


		SetUseCount (0);

		onSliderChanged = new EventDelegate (OnSliderChanged);
		onInputChanged = new EventDelegate (OnInputChanged);

		m_Input.onChange.Clear ();
		m_Slider.onChange.Clear ();
		m_Input.onChange.Add (onInputChanged);
		m_Slider.onChange.Add (onSliderChanged);
	}
   

	void OnLeave()
	{
		OnCloseButtonClick ();
	}

	public void OnSliderChanged()
	{
		int itemCount = ItemBag.Instance.GetItemCount (m_Parameter.itemStaticInfo.internalId);

		// The handler detaches itself while SetUseCount writes the slider, so that write doesn't
		// call it again. The input handler does the same.
		m_Slider.onChange.Clear ();

		// For example, 10 owned at slider 0.34 gives 3. Math.Round rounds halves to even, so 0.25
		// gives 2.
		SetUseCount ((int)System.Math.Round ((double)(itemCount * m_Slider.value)));
		
		m_Slider.onChange.Add (onSliderChanged);
	}

	public void OnInputChanged()
	{
		int count = 0;

		// Unparsable text leaves count at 0, which SetUseCount raises to 1.
		int.TryParse (m_Input.value, out count);

		m_Input.onChange.Clear ();

		SetUseCount (count); 

		m_Input.onChange.Add (onInputChanged);
	}

	public void OnSubstract()
	{
		SetUseCount (m_UseCount - 1);
	}

	public void OnAdd()
	{
		SetUseCount (m_UseCount + 1);
	}

	public void OnUse()
	{
		OnCloseButtonClick ();
		ItemBag.Instance.UseItem (m_Parameter.itemStaticInfo.internalId, m_UseCount, m_Parameter.param, (bool ret, object data) =>
			{
				if (m_Parameter.callback != null)
				{
					m_Parameter.callback (ret, data);
				}
			});
	}

	public void OnCloseButtonClick() {
		UIManager.inst.ClosePopup (ID, null);
	}

	private void SetUseCount(int count)
	{
		int itemCount = ItemBag.Instance.GetItemCount (m_Parameter.itemStaticInfo.internalId);

		// Caps the count at the owned amount, then raises it to at least 1. With 10 owned, 15
		// becomes 10 (slider 1.0) and 0 becomes 1 (slider 0.1). With none owned, the count is 1
		// and the slider 0.
		m_UseCount = System.Math.Max (1, System.Math.Min (count, itemCount));

		m_UseButton.isEnabled = m_UseCount > 0;

		m_Slider.value = itemCount > 0 ? (float)m_UseCount / (float)itemCount : 0;

		m_Input.value = m_UseCount.ToString ();
	}
}
