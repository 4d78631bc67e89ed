/*
 * Shows a purchase-success popup that lists the granted items and gold as reward rows and shows
 * the mail body as message text. OnShow turns the "data" entry of the popup parameter into an
 * IAPSuccessData by round-tripping it through JSON. It then rebuilds the reward rows and hooks a
 * one-shot chain of table repositions. The rewards table goes first, then the rewards-content and
 * message tables, and last, at the end of the frame, the outer content table. OnHide drops the
 * handlers and cancels pending Invoke calls on this component.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System;
using UI;

public class IAPSuccessPopup : BaseReportPopup
{
	public class IAPSuccessData
	{
		public int gold_number;
		/// <summary>
		/// Keys are item IDs held as text; UpdateItems parses each one with int.Parse, so a
		/// non-numeric key throws.
		/// </summary>
		public Dictionary<string,int> items = new Dictionary<string,int>();
	}

	public UITable rewardsTable;
	public UITable rewardsContentTable;
	public UITable contentTable;
	public UITable messageTable;
	public GameObject rewardRender;
	public UILabel messageLabel;

	private IAPSuccessData iapd;
	private List<RewardRender> rewardsrenders = new List<RewardRender>();

	private void UpdateUI()
	{
		UpdateReward ();
		UpdateMessage ();
	}

	private void UpdateMessage()
	{
		messageLabel.text = maildata.GetBodyString ();
	}

	private void UpdateReward()
	{
		// Destroys the rows built by an earlier show so they don't pile up when the popup is shown
		// again.
		Clean ();
		rewardsContentTable.gameObject.SetActive (true);

		UpdateItems ();
		UpdateGold ();

		rewardsTable.repositionNow = true;
		contentTable.repositionNow = true;
	}

	private void UpdateItems()
	{
		foreach (var data in iapd.items)
		{
			GameObject go = NGUITools.AddChild(rewardsTable.gameObject, rewardRender);
			go.SetActive(true);
			RewardRender render = go.GetComponent<RewardRender>();
			SystemMessage.ItemReward item = new SystemMessage.ItemReward ();
			item.internalID = int.Parse(data.Key);
			item.amount = data.Value;
			render.Feed (item);
			rewardsrenders.Add (render);
		}
	}

	private void UpdateGold()
	{
		// A gold row is added only for a nonzero amount, while every entry in items always gets
		// its own row.
		if (iapd.gold_number != 0)
		{
			GameObject go = NGUITools.AddChild(rewardsTable.gameObject, rewardRender);
			go.SetActive(true);
			RewardRender render = go.GetComponent<RewardRender>();
			SystemMessage.GoldReward item = new SystemMessage.GoldReward ();
			item.amount = iapd.gold_number;
			render.Feed (item);
			rewardsrenders.Add (render);
		}
	}

	private void Clean()
	{
		foreach (RewardRender render in rewardsrenders)
		{
			UnityEngine.Object.Destroy(render.gameObject);
		}
		rewardsrenders.Clear ();
	}

	#region Event Handlers
	protected virtual void AddEventHandlers()
	{
		rewardsTable.onReposition += HandleRewardsTableReposition;
		rewardsContentTable.onReposition += HandleRewardsContentTableReposition;
	}

	private void RemoveEventHandlers()
	{
		rewardsTable.onReposition = null;
	}

	protected void HandleBackBtnClick()
	{
		UIManager.inst.BackToPreDlg ();
	}

	protected void HandleCloseBtnClick()
	{
		UIManager.inst.CloseDlg ();
	}

	protected void HandleRewardsTableReposition()
	{
		// Each reposition handler removes itself, so the chain runs once per AddEventHandlers
		// call.
		rewardsTable.onReposition -= HandleRewardsTableReposition;
		this.rewardsContentTable.repositionNow = true;
		this.messageTable.repositionNow = true;
	}

	protected void HandleRewardsContentTableReposition()
	{
		rewardsContentTable.onReposition -= HandleRewardsContentTableReposition;
		Utils.ExecuteAtTheEndOfFrame(RepositionContentTable);
	}

	private void RepositionContentTable()
	{
		this.contentTable.repositionNow = true;
	}
	
	#endregion

	#region override
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);

		// Serializing and then deserializing converts the loosely typed hashtable value into the
		// typed fields of IAPSuccessData.
		string jsonStr = Utils.Object2Json(param.hashtable["data"]);

		iapd = JsonReader.Deserialize<IAPSuccessData> (jsonStr);

		UpdateUI ();
		AddEventHandlers ();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);

		RemoveEventHandlers ();

		CancelInvoke();
	}
	#endregion
}
