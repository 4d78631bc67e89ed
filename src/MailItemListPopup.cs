/*
 * Lists item records from DB_Item whose config entry has isPost == 1 in a sorted grid and hands
 * the chosen item to the caller. OnOpen stores the parameter and builds one MailItemListRenderer
 * row per matching item. A click closes the popup and then passes the item to the parameter's
 * callback, if one is set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UI;

public class MailItemListPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public Action<DB.ConsumableItemData> callback;
	}

	#region Prefab
	public GameObject m_ItemPrefab;
	#endregion

	#region UI
	public UIScrollView m_ScrollView;
	public UIGrid m_Grid;
	#endregion

	#region private fields
	private Parameter m_Parameter = null;
	private List<GameObject> m_ItemList = new List<GameObject>() ;
	#endregion

	#region override
	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		m_Parameter = orgParam as Parameter;

		UpdateUI ();
	}
	#endregion

	#region Event Handlers
	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup (ID);
	}

	void OnItemClicked(DB.ConsumableItemData itemData)
	{
		OnClosePressed ();

		// The popup closes before the callback runs; with a null callback a click only closes it.
		if (m_Parameter.callback != null)
			m_Parameter.callback (itemData);
	}
	#endregion

	#region private functions
	void UpdateUI()
	{
		
		Dictionary<long, DB.ConsumableItemData>.Enumerator iter = DB.DBManager.inst.DB_Item.Datas.GetEnumerator ();
		DB.ConsumableItemData itemData;
		ItemStaticInfo itemInfo;

		while (iter.MoveNext ()) {
			// Item keys are long but the config lookup takes an int; items with no config entry
			// are skipped.
			var info = ConfigManager.inst.DB_Items.GetItem((int)iter.Current.Key);
			if (info != null && info.isPost == 1)
			{
				itemData = iter.Current.Value;
				itemInfo = info;
				GameObject go = UnityEngine.Object.Instantiate (m_ItemPrefab) as GameObject;
				go.SetActive (true);
				go.transform.parent = this.m_Grid.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				
				var comp = go.GetComponent<MailItemListRenderer> ();
				comp.SetData(itemData, itemInfo, this.OnItemClicked);
				
				m_ItemList.Add (go);
			}
		}
		
		// Set before Reposition so the grid orders its rows with OnCustomSort.
		m_Grid.sorting = UIGrid.Sorting.Custom;
		m_Grid.onCustomSort = this.OnCustomSort;
		m_Grid.Reposition ();

		m_ScrollView.ResetPosition ();

	}

	int OnCustomSort(Transform x, Transform y)
	{
		MailItemListRenderer mx = x.GetComponent<MailItemListRenderer>();
		MailItemListRenderer my = y.GetComponent<MailItemListRenderer>();

		// Sorts by ascending Priority: x = 3 and y = 1 give 2, so x goes after y.
		return (mx.ItemInfo.Priority - my.ItemInfo.Priority);
	}
	#endregion
}
