using System.Collections.Generic;

using UI;
using UnityEngine;

/// <summary>
/// Lists the reward history of the mini-game, using pooled item renderers.
/// </summary>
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
		// Keys in the item dictionary are list positions, so the display follows slot order.
		List<MarksmanData.RewardData> rewardDataList =MarksmanPayload.Instance.TempMarksmanData.RewardDataList;
		if (rewardDataList != null)
		{
			for (int i = 0; i < rewardDataList.Count; i++)
			{
				MarksmanRewardItemRenderer value = this.CreateItemRenderer(rewardDataList[i], MarksmanData.RewardType.RECORD);
				this._itemDict.Add(i, value);
			}
		}

		this.Reposition();
	}

	private void ClearData()
	{
		foreach (KeyValuePair<int, MarksmanRewardItemRenderer> current in this._itemDict)
		{
			GameObject gameObject = current.Value.gameObject;
			gameObject.SetActive(false);
			this._itemPool.Release(gameObject);
		}
		this._itemDict.Clear();
		// The pool is cleared after releasing, so items are not reused between opens.
		this._itemPool.Clear();
	}

	private void Reposition()
	{
		this.grid.repositionNow = true;
		this.grid.Reposition();
		this.scrollView.ResetPosition();
		// Toggling the scroll view forces NGUI to redraw it after the grid changes.
		this.scrollView.gameObject.SetActive(false);
		this.scrollView.gameObject.SetActive(true);
	}

	private MarksmanRewardItemRenderer CreateItemRenderer(MarksmanData.RewardData rewardData, MarksmanData.RewardType rewardType)
	{
		GameObject gameObject = this._itemPool.AddChild(this.grid.gameObject);
		gameObject.SetActive(true);
		MarksmanRewardItemRenderer component = gameObject.GetComponent<MarksmanRewardItemRenderer>();
		component.SetData(rewardData, rewardType);
		return component;
	}
}
