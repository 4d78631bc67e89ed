/*
 * Builds a scrollable list of DKArena score-reward tiers and shows the player's current score.
 * UpdateUI reads every tier from config and adds one row for each tier whose reward list is
 * non-empty, passing the row the tier id and the stored max score. Each row calls back into
 * OnRefresh, which deactivates the current rows and rebuilds the whole list. OnOpen builds the
 * list once, and OnShow only re-lays out the grid and resets the scroll position.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class DKArenaScoreRewardsPopup : Popup
{
	public UILabel title;

	public UILabel score;

	public UIGrid grid;

	public UIScrollView scrollView;

	public DKArenaScoreRewardItem itemPrefab;

	/// <summary>
	/// Holds the rows created by GetItem; Dispose walks this list to deactivate each row and then
	/// empties it.
	/// </summary>
	private List<DKArenaScoreRewardItem> list = new List<DKArenaScoreRewardItem>();

	private void UpdateUI()
	{
		title.text = ScriptLocalization.Get("event_uppercase_score_rewards", true);
		List<DKArenaTitleReward> totals = ConfigManager.inst.DB_DKArenaTitleReward.GetTotals();
		Dictionary<string, string> para = new Dictionary<string, string>();
		long currentScore = DBManager.inst.DB_DKArenaDB.GetCurrentData().score;
		para.Add("0", currentScore.ToString());
		this.score.text = ScriptLocalization.GetWithPara("event_current_score_num", para, true);
		// Rows get the stored max score, not the current score shown in the label above.
		long maxScore = DBManager.inst.DB_DKArenaDB.GetCurrentData().maxScore;
		for (int i = 0; i < totals.Count; i++)
		{
			if (totals[i].Rewards != null)
			{
				if (totals[i].Rewards.rewards.Count > 0)
				{
					DKArenaScoreRewardItem item = GetItem();
					item.SetData(totals[i].internalId, maxScore);
				}
			}
		}
		grid.Reposition();
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(base.ID, null);
	}

	private DKArenaScoreRewardItem GetItem()
	{
		// Each call creates a new copy of the prefab under the grid and wires its refresh
		// callback.
		GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
		DKArenaScoreRewardItem item = go.GetComponent<DKArenaScoreRewardItem>();
		item.OnRefreshDelegate = OnRefresh;
		NGUITools.SetActive(go, true);
		list.Add(item);
		return item;
	}

	public void OnRefresh()
	{
		Dispose();
		UpdateUI();
	}

	private void AddEventHandler()
	{
	}

	private void RemoveEventHandler()
	{
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		UpdateUI();
		AddEventHandler();
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		grid.Reposition();
		scrollView.ResetPosition();
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		RemoveEventHandler();
	}

	private void Dispose()
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Dispose();
			NGUITools.SetActive(list[i].gameObject, false);
		}
		list.Clear();
	}
}
