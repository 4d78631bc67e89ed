/*
 * Builds the march list: SetData destroys previous rows, clones one row per march id numbered from
 * 1, optionally appends an empty join row, repositions the table and resets the scroll a moment
 * later.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllianceBuildingConstructSlotContainer : MonoBehaviour {

	public AllianceBuildingConstructSlotItem itemPrefab;
	List<AllianceBuildingConstructSlotItem> items = new List<AllianceBuildingConstructSlotItem>();
	public UIScrollView scroll;
	public UITable tabel;

	/// <summary>
	/// Example: three ids with showEmptyItem true give joined rows 1 to 3 and an empty row 4; an
	/// empty list with true gives a single empty row 1.
	/// </summary>
	public void SetData(List<long> marchIds,bool showEmptyItem = true)
	{
		Clear();

		int index = 0;
		for(int i = 0 ; i < marchIds.Count ; i++)
		{
			index ++;

			var item = GetItem();
			// Assigned before SetData because the row copies this delegate to its joined child
			// during SetData.
			item.OnOpenCallBackDelegate = OnOpenHandler;
			item.SetData(index, marchIds[i]);
			items.Add(item);
		}

		if (showEmptyItem)
		{
			index ++;
			var e = GetItem();
			e.Empty(index,0);
			items.Add(e);
		}

		tabel.Reposition();
		// The scroll reset is delayed so it runs after the table layout settles.
		Utils.ExecuteInSecs(0.01f, delegate {
			scroll.ResetPosition();
		});
	}	

	/// <summary>
	/// Called when a row expands or collapses, so the rows below it move to match.
	/// </summary>
	void OnOpenHandler()
	{
		tabel.repositionNow = true;
		tabel.Reposition();
	}

	AllianceBuildingConstructSlotItem GetItem()
	{
		GameObject go = Utils.DuplicateGOB(itemPrefab.gameObject , tabel.transform);
		var item = go.GetComponent<AllianceBuildingConstructSlotItem>();
		NGUITools.SetActive(go , true);
		return item;
	}

	/// <summary>
	/// Old rows are cleared, hidden and moved under this object; Destroy then removes each row
	/// GameObject.
	/// </summary>
	public void Clear()
	{
		for(int i = 0 ; i < items.Count ; i++)
		{
			items[i].Clear();
			NGUITools.SetActive(items[i].gameObject,false);
			items[i].transform.parent = this.transform;
			Destroy(items[i].gameObject);
		}
		items.Clear();
	}
}
