/*
 * Dialog for getting more of one item. OnOpen takes the shop entry and the needed amount from its
 * Parameter, shows the item's localized name with the owned and needed counts, and asks the base
 * GetMoreDialog to list only the matching shop entry. While the dialog is open it listens to item
 * data changes and redraws when that item changes, and OnClose removes the listener.
 */
using System;
using UnityEngine;
using UI;
using DB;
using I2.Loc;

public class GetMoreItemDialog : GetMoreDialog
{
	public class Parameter : Dialog.DialogParameter
	{
		public ShopStaticInfo shopInfo;
		public double needed;
	}
	
	[SerializeField]
	private UILabel m_Title;
	[SerializeField]
	private UILabel m_Require;
	[SerializeField]
	private UILabel m_Amount;

	private ShopStaticInfo m_ShopInfo;
	private double m_Needed;
	
	/// <summary>
	/// Filter for the base UpdateData that keeps only shop entries whose internalId matches the one
	/// passed on open. extra is ignored, so OnOpen passes null.
	/// </summary>
	private bool Compare(ShopStaticInfo shopInfo, object extra)
	{
		return shopInfo.internalId == m_ShopInfo.internalId;		
	}
	
	private void UpdateUI()
	{
		var itemInfo = ConfigManager.inst.DB_Items.GetItem(m_ShopInfo.Item_InternalId);
		var itemName = ScriptLocalization.Get(itemInfo.Loc_Name_Id, true);
		int count = ItemBag.Instance.GetItemCount(itemInfo.ID);
		m_Title.text = itemName.ToUpper();
		m_Require.text = string.Format("{0} Required:", itemName);
		// needed is truncated, so 3 owned against 9.7 needed shows "3/9".
		m_Amount.text = string.Format("{0}/{1}", count, (int)m_Needed);
	}
	
	private void OnDataChanged(int itemId)
	{
		// Changes to other items are ignored.
		if (itemId == m_ShopInfo.Item_InternalId)
		{
			UpdateUI();
		}
	}

	public override bool CanBuyAndUse()
	{
		return false;
	}
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
	}
	
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		Parameter param = orgParam as Parameter;
		m_ShopInfo = param.shopInfo;
		m_Needed = param.needed;

		DBManager.inst.DB_Item.onDataChanged += OnDataChanged;
		UpdateUI();
		UpdateData(Compare, null);
	}
	
	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		DBManager.inst.DB_Item.onDataChanged -= OnDataChanged;
	}
}
