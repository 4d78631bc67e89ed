/*
 * Popup listing kingdom treasury records, either distribution or tax history. OnShow takes the
 * record type and raw record list from its parameter, readies the item pool and builds one pooled
 * renderer per record, newest first. OnHide hands every renderer back to the pool. The table and
 * scroll view are laid out a moment after the items are built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class KingdomTreasuryRecordPopup : Popup {
	public class Parameter : Popup.PopupParameter {
		public string recordType;
		public ArrayList recordData;
	}

	public GameObject noRecordNode;
	public UILabel panelTitle;
	public UIScrollView scrollView;
	public UITable table;
	public GameObject itemPrefab;
	public GameObject itemRoot;

	private Dictionary<int, KingdomTreasuryRecordItemRenderer> _itemDict = new Dictionary<int, KingdomTreasuryRecordItemRenderer>();
	private GameObjectPool _itemPool = new GameObjectPool();
	private string _recordType;
	private ArrayList _recordData;

	#region implemented abstract members of Popup

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		// If the parameter is not this popup's Parameter type, the record type and data from the
		// previous show are kept.
		Parameter tmpParam = orgParam as Parameter;
		if (tmpParam != null)
		{
			_recordType = tmpParam.recordType;
			_recordData = tmpParam.recordData;
		}

		_itemPool.Initialize(itemPrefab, itemRoot);

		ShowRecordContent();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);

		ClearData();
	}

	#endregion

	public void OnCloseBtnPressed()
	{
		UIManager.inst.ClosePopup(ID, null);
	}

	private void ShowRecordContent()
	{
		// Any record type other than "assign_log" gets the tax history title.
		if (_recordType == "assign_log")
		{
			panelTitle.text = Utils.XLAT("throne_treasury_uppercase_distribution_history");
		}
		else
		{
			panelTitle.text = Utils.XLAT("throne_treasury_uppercase_tax_history");
		}

		// Clears renderers left from an earlier build before adding new ones.
		ClearData();

		if (_recordData != null)
		{
			// 时间排序
			List<KeyValuePair<int, Hashtable>> tmpSortList = new List<KeyValuePair<int, Hashtable>> ();
			for (int i=0; i<_recordData.Count; ++i)
			{
				Hashtable tmpRecord = _recordData[i] as Hashtable;
				// Entries that are not Hashtables, or have no "time", sort with time 0 and still
				// get a renderer.
				int tmpTime = 0;
				if (tmpRecord != null)
				{
					DB.DatabaseTools.UpdateData(tmpRecord, "time", ref tmpTime);
				}

				tmpSortList.Add(new KeyValuePair<int, Hashtable>(tmpTime, tmpRecord));
			}
			// Sorts descending by time: times 100, 300 and 200 become 300, 200, 100.
			tmpSortList.Sort((KeyValuePair<int, Hashtable> a, KeyValuePair<int, Hashtable> b) => {
				return b.Key.CompareTo(a.Key);
			});

			for (int i=0; i<tmpSortList.Count; ++i)
			{
				KingdomTreasuryRecordItemRenderer tmpItem = CreateItemRenderer(_recordType, tmpSortList[i].Key, tmpSortList[i].Value);
				// Keyed by position in the sorted list, starting at 0.
				_itemDict.Add(i, tmpItem);
			}
		}

		NGUITools.SetActive(noRecordNode, (_recordData == null || !(_recordData.Count > 0)));

		// Layout is deferred by 0.01 seconds instead of running straight after the items are
		// added.
		Utils.ExecuteInSecs(0.01f, () => { 
			Reposition(); 
		});
	}

	/// <summary>
	/// Deactivates each renderer, returns it to the pool, then empties both the dictionary and the
	/// pool.
	/// </summary>
	private void ClearData()
	{
		foreach (KeyValuePair<int, KingdomTreasuryRecordItemRenderer> item in _itemDict)
		{
			var go = item.Value.gameObject;
			go.SetActive(false);
			_itemPool.Release(go);
		}

		_itemDict.Clear();
		_itemPool.Clear();
	}

	private void Reposition()
	{
		table.repositionNow = true;
		table.Reposition();
		scrollView.ResetPosition();
		scrollView.gameObject.SetActive(false);
		scrollView.gameObject.SetActive(true);
	}

	private KingdomTreasuryRecordItemRenderer CreateItemRenderer(string recordType, int recordTime, Hashtable recordData)
	{
		var go = _itemPool.AddChild(table.gameObject);
		go.SetActive(true);
		var tmpItem = go.GetComponent<KingdomTreasuryRecordItemRenderer>();
		tmpItem.SetData(recordType, recordTime, recordData);
		return tmpItem;
	}
}
