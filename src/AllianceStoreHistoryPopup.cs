/*
 * Popup listing alliance store purchase records taken from a server payload. The payload is
 * expected to be an ArrayList of Hashtables, one row for each record. Each row is a prefab
 * instance placed under the table and filled by its renderer. A placeholder shows when the list is
 * empty. The title and the row text depend on whether the history is for the fund or the honor
 * store.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class AllianceStoreHistoryPopup : Popup
{
	public class Parameter : PopupParameter
	{
		public object payload;
		public AllianceStoreType type;
	}

	public GameObject m_ItemPrefab;
	public GameObject m_NoRecord;
	public UILabel m_Title;
	public UITable m_Table;
	public UIScrollView m_ScrollView;

	/// <summary>
	/// Every row renderer created in OnOpen; rows are not removed here.
	/// </summary>
	private List<AllianceStoreHistoryRenderer> m_ItemList = new List<AllianceStoreHistoryRenderer>();

	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);

		Parameter parameter = orgParam as Parameter;
		// A payload of another type makes the cast return null.
		ArrayList recordList = parameter.payload as ArrayList;
		m_NoRecord.SetActive(recordList.Count == 0);
		m_Title.text = parameter.type == AllianceStoreType.Fund ? Utils.XLAT("alliance_store_fund_history_title") : Utils.XLAT("alliance_store_honor_history_title");
		for (int i = 0; i < recordList.Count; i++)
		{
			Hashtable itemData = recordList[i] as Hashtable;
			GameObject itemObject = GameObject.Instantiate(m_ItemPrefab) as GameObject;
			itemObject.SetActive(true);
			itemObject.transform.parent = m_Table.transform;
			itemObject.transform.localPosition = Vector3.zero;
			itemObject.transform.localScale = Vector3.one;
			
			AllianceStoreHistoryRenderer itemRenderer = itemObject.GetComponent<AllianceStoreHistoryRenderer>();
			itemRenderer.SetData(parameter.type, itemData);
			m_ItemList.Add(itemRenderer);
		}

		// Layout runs after a short delay instead of straight away. Any exception thrown during
		// repositioning is ignored.
		Utils.ExecuteInSecs(0.01f, delegate {
			try
			{
				m_Table.Reposition();
				m_ScrollView.ResetPosition();
			}
			catch {}
		});
	}

	public void OnClosePressed()
	{
		UIManager.inst.ClosePopup(ID);
	}
}
