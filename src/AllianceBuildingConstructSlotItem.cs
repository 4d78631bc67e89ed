/*
 * A numbered row that shows either the joined-march content or the empty join content. SetData
 * with an index sets the number and passes the march and the open callback to joinItem; Empty
 * shows the join slot instead; Clear hides both parts and detaches the callbacks.
 */
using System;
using UnityEngine;

public class AllianceBuildingConstructSlotItem : MonoBehaviour
{
	public UILabel index;

	public GameObject emptyContent;
	public GameObject joinedContent;

	public AllianceBuildingConstructEmptySlotItem emtpyItem;
	public AllianceBuildingConstructJoinedSlotItem joinItem;

	public Action OnOpenCallBackDelegate;
	bool isEmpty = true;

	public void SetData(int index, long march_id)
	{
		this.index.text = index.ToString();
		SetData(march_id);
	}
	
	/// <summary>
	/// OnOpenCallBackDelegate must be assigned before this call, because its current value is
	/// copied to joinItem here.
	/// </summary>
	public void SetData(long march_id)
	{
		NGUITools.SetActive(emptyContent, false);
		NGUITools.SetActive(joinedContent, true);
		joinItem.SetData (march_id);
		joinItem.OnOpenCallBackDelegate = OnOpenCallBackDelegate;
		isEmpty = false;
	}

	public void Empty(int index, long rally_id)
	{
		NGUITools.SetActive(emptyContent, true);
		NGUITools.SetActive(joinedContent, false);
		this.index.text = index.ToString();
	}

	public void Clear()
	{
		OnOpenCallBackDelegate = null;
		NGUITools.SetActive(emptyContent, false);
		NGUITools.SetActive(joinedContent, false);
		joinItem.Clear();
	}
}
