/*
 * Fills a table with one AllianceStorageSlotItem row per entry in a warehouse's Resource map,
 * numbering the rows from 1 in enumeration order. Each row is told which table to reposition when
 * it expands. New rows are added without removing earlier ones; Clear destroys every row this
 * container has created.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllianceStorageSlotItemContainer : MonoBehaviour {

	public GameObject m_itemTemplate;
	public UITable m_resourceTable;
	public UIScrollView m_resourceScrollView;
	
	protected List<GameObject> m_allItems = new  List<GameObject>();
	
	public void SetWarehouseData(DB.AllianceWareHouseData warehouseData)
	{
		int index = 1;
		foreach( KeyValuePair<long, DB.AllianceWareHouseData.ResourceData> dic in warehouseData.Resource)
		{
			AllianceStorageSlotItem item = CreateItem();
			item.SetData(index++, dic.Key, dic.Value);
			item.ParentTable = m_resourceTable;
		}
		// The table is laid out once, after all rows exist, and the scroll view is then reset to
		// its start.
		m_resourceTable.Reposition();
		m_resourceScrollView.ResetPosition();
	}
	
	private AllianceStorageSlotItem CreateItem()
	{
		GameObject itemGob = Utils.DuplicateGOB(m_itemTemplate);
		itemGob.transform.SetParent(m_resourceTable.transform);
		// The row is tracked so that Clear can destroy it later.
		m_allItems.Add(itemGob);

		AllianceStorageSlotItem item = itemGob.GetComponent<AllianceStorageSlotItem>();
		NGUITools.SetActive(itemGob, true);
		return item;
	}
	
	public void Clear()
	{
		foreach(GameObject gob in m_allItems)
		{
			Destroy(gob);
		}
		m_allItems.Clear();
	}
}
