/*
 * Lists the reward slots of the minigame data held by MarksmanPayload as record-style rows in a
 * scrolling grid. OnShow initializes the object pool with the row prefab and root, then builds one
 * pooled row per slot in stay-index order. OnHide, and every rebuild, deactivates the rows,
 * returns them to the pool and clears the pool.
 */
using System.Collections.Generic;

using UI;
using UnityEngine;

public class MarksmanHistoryPopup : Popup
{
	public UIScrollView scrollView;

	public UIGrid grid;

	public GameObject itemPrefab;

	public GameObject itemRoot;

	private Dictionary<int, MarksmanRewardItemRenderer> _itemDict = new Dictionary<int, MarksmanRewardItemRenderer>();

	private GameObjectPool _itemPool = new GameObjectPool();

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		this._itemPool.Initialize(this.itemPrefab, this.itemRoot);
		this.UpdateUI();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		this.ClearData();
	}

	public void OnCloseButtonClicked()
	{
		UIManager.inst.ClosePopup(this.ID, null);
	}

	private void UpdateUI()
	{
		this.ClearData();
		// The getter sorts by stay index, so the rows appear in slot order.
		List<MarksmanData.RewardData> rewardDataList =MarksmanPayload.Instance.TempMarksmanData.RewardDataList;
		if (rewardDataList != null)
		{
			for (int i = 0; i < rewardDataList.Count; i++)
			{
				MarksmanRewardItemRenderer itemRenderer = this.CreateItemRenderer(rewardDataList[i], MarksmanData.RewardType.RECORD);
				// Rows are keyed by their list position, which ClearData uses only to walk and
				// release them.
				this._itemDict.Add(i, itemRenderer);
			}
		}

		this.Reposition();
	}

	private void ClearData()
	{
		foreach (KeyValuePair<int, MarksmanRewardItemRenderer> entry in this._itemDict)
		{
			GameObject go = entry.Value.gameObject;
			go.SetActive(false);
			this._itemPool.Release(go);
		}
		this._itemDict.Clear();
		this._itemPool.Clear();
	}

	private void Reposition()
	{
		this.grid.repositionNow = true;
		this.grid.Reposition();
		this.scrollView.ResetPosition();
		this.scrollView.gameObject.SetActive(false);
		this.scrollView.gameObject.SetActive(true);
	}

	private MarksmanRewardItemRenderer CreateItemRenderer(MarksmanData.RewardData rewardData, MarksmanData.RewardType rewardType)
	{
		// Rows are parented under the grid so that Reposition lays them out.
		GameObject go = this._itemPool.AddChild(this.grid.gameObject);
		go.SetActive(true);
		MarksmanRewardItemRenderer itemRenderer = go.GetComponent<MarksmanRewardItemRenderer>();
		itemRenderer.SetData(rewardData, rewardType);
		return itemRenderer;
	}
}
