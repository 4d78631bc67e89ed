/*
 * Tells the player they lack an item and offers a way to the in-app store. OnShow stores the item
 * id from its parameter. UpdateUI then looks that id up in the item config to fill the localized
 * title and text with the item's name, and sets the icon.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class GetMorePropsPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public int itemId;
	}

	[SerializeField]
	private UILabel panelTitle;

	[SerializeField]
	private UILabel panelContent;

	[SerializeField]
	private ItemIconRenderer itemIconRenderer;

	private int _itemId;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		GetMorePropsPopup.Parameter parameter = orgParam as GetMorePropsPopup.Parameter;
		if (parameter != null)
		{
			this._itemId = parameter.itemId;
		}
		this.UpdateUI();
	}

	public void OnCloseButtonClicked()
	{
		UIManager.inst.ClosePopup(this.ID, null);
	}

	public void OnGetMoreButtonClicked()
	{
		// The popup is closed before the store opens.
		this.OnCloseButtonClicked();
		Utils.ShowIAPStore(null);
	}

	private void UpdateUI()
	{
		ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(this._itemId);
		// If the id has no config entry, the labels keep whatever text they had. The icon is still
		// set from the id.
		if (item != null)
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("0", item.LocName);
			this.panelTitle.text = ScriptLocalization.GetWithPara("tavern_lucky_archer_not_enough_coins_title", para, true);
			this.panelContent.text = ScriptLocalization.GetWithPara("tavern_lucky_archer_not_enough_coins_description", para, true);
		}
		this.itemIconRenderer.SetData(this._itemId, string.Empty, false);
	}
}
