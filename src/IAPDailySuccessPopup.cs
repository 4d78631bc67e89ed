/*
 * Shows the mail for a successful daily IAP package purchase, with its rewards and, on some
 * channels and platforms, a subscription section. OnShow reads the "data" hashtable and
 * deserializes its "rewards" and "subRewards" entries into item-id to amount maps. It then builds
 * the labels and one reward render per item, and hooks the table reposition events. The reposition
 * handlers form a chain: the rewards table triggers the rewards content table, which triggers the
 * content table at the end of the frame, and the sub-rewards table triggers the subscribe table.
 * OnHide unhooks, cancels invokes and destroys the created renders.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UI;

public class IAPDailySuccessPopup : BaseReportPopup
{
	public UITable rewardsTable;
	public UITable rewardsContentTable;
	public UITable subRewardsTable;
	public UITable subscribeTable;
	public UITable contentTable;
	public UITable messageTable;

	public GameObject rewardRender;
	public UILabel messageLabel;
	public UILabel subscribeLabel;
	public UILabel subBtnLabel;
	public UIButton subscribeButton;

	private const string GOOGLE_CHANEL = "google";
	/// <summary>
	/// Set in OnShow and cleared by Clean.
	/// </summary>
	private Hashtable cachedTable;

	private IAPDailySuccessData iapdDailyRewards;
	private IAPDailySuccessData iapDailySubRewards;
	/// <summary>
	/// Every render created is tracked here so that Clean can destroy it on hide.
	/// </summary>
	private List<RewardRender> rewardsrenders = new List<RewardRender>();

	private bool hasSubscribed
	{
		get
		{
			// Subscription status comes only from the mail type.
			return maildata.type == MailType.MAIL_TYPE_SYSTEM_PAYMENT_DAILY_PACKAGE_WITH_SUBSCRIPTION_SUCCESS;
		}
	}

	private void UpdateUI()
	{
		UpdateMessage ();
		UpdateReward ();
	}

	private void UpdateMessage()
	{
		messageLabel.text = maildata.GetBodyString ();
	}

	private void UpdateReward()
	{
		UpdateItems ();
	}
  
	private void UpdateItems()
	{
		// The subscription section appears on the google channel, on iPhone and in the editors,
		// and is hidden elsewhere.
		if (CustomDefine.GetChannel () == GOOGLE_CHANEL ||
			Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.WindowsEditor) 
		{
			subscribeTable.gameObject.SetActive (true);
			// On these platforms the data must contain "subKey"; a missing key gives null, and
			// ToString on it throws.
			subscribeLabel.text = Utils.XLAT (cachedTable ["subKey"].ToString());

			if (hasSubscribed) 
			{
				subscribeButton.gameObject.SetActive (false);
				subRewardsTable.gameObject.SetActive (true);
				if (iapDailySubRewards != null) 
				{
					UpdateRewardsItems (iapDailySubRewards, subRewardsTable);
				}
			}
			else
			{
				subscribeButton.gameObject.SetActive (true);
				subRewardsTable.gameObject.SetActive (false);
				subBtnLabel.text = Utils.XLAT ("id_uppercase_subscribe");
			}
		}
		else 
		{
			subscribeTable.gameObject.SetActive (false);
		}

		if(iapdDailyRewards != null) 
		{
			UpdateRewardsItems (iapdDailyRewards, rewardsTable);
		}
	}
  
	private void UpdateRewardsItems(IAPDailySuccessData data, UITable parent)
	{
		foreach (KeyValuePair<string, int> kvp in data.items) 
		{
			// Each item clones the rewardRender template under the given table, and the clone is
			// activated.
			GameObject go = NGUITools.AddChild (parent.gameObject, rewardRender);
			go.SetActive (true);
			RewardRender render = go.GetComponent<RewardRender> ();
			SystemMessage.ItemReward reward = new SystemMessage.ItemReward ();
			// Keys are item ids stored as digit strings; int.Parse throws on anything else.
			reward.internalID = int.Parse (kvp.Key);
			reward.amount = kvp.Value;
			render.Feed (reward);

			rewardsrenders.Add (render);
		}
	}

	private void Clean()
	{
		foreach (RewardRender render in rewardsrenders) 
		{
			GameObject.Destroy (render.gameObject);
		}

		cachedTable = null;
		rewardsrenders.Clear ();
	}

	protected virtual void AddEventHandlers()
	{
		rewardsTable.onReposition += HandleRewardsTableReposition;
		rewardsContentTable.onReposition += HandleRewardsContentTableReposition;
		subRewardsTable.onReposition += HandleSubRewardsTableReposition;
	}
  
	private void RemoveEventHandlers()
	{
		// Assigning null drops every handler on these two tables.
		rewardsTable.onReposition = null;
		rewardsContentTable.onReposition = null;
	}

	private void HandleSubRewardsTableReposition()
	{
		// The handler removes itself, so only the first reposition continues the chain.
		subRewardsTable.onReposition -= HandleSubRewardsTableReposition;
		subscribeTable.repositionNow = true;
	}
  
	protected void HandleRewardsTableReposition()
	{
		rewardsTable.onReposition -= HandleRewardsTableReposition;
		rewardsContentTable.repositionNow = true;
	}
  
	protected void HandleRewardsContentTableReposition()
	{
		rewardsContentTable.onReposition -= HandleRewardsContentTableReposition;
		// Deferred to the end of the frame, after the inner tables have laid out their children.
		Utils.ExecuteAtTheEndOfFrame(RepositionContentTable);
	}
  
	public void OnSubscribeBtnPressed()
	{
		UIManager.inst.OpenPopup ("SubscibePopup", null);
	}

	private void RepositionContentTable()
	{
		contentTable.repositionNow = true;
	}

	private void DeserializeDailyRewards(out IAPDailySuccessData rewards, Hashtable hash, string key)
	{
		Hashtable h = new Hashtable ();
		// Wraps the list under "items" so that the JSON matches the IAPDailySuccessData field, for
		// example {"items":{"1001":5}}.
		h.Add ("items", hash [key]);

		string json = Utils.Object2Json (h);
		rewards = JsonReader.Deserialize<IAPDailySuccessData> (json);
	}

	#region override

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		// param comes from the base class; a non-Hashtable "data" entry gives null, and the popup
		// shows nothing further.
		cachedTable = param.hashtable["data"] as Hashtable;
		if (cachedTable == null) 
		{
			return;
		}

		if (cachedTable.ContainsKey("rewards"))
		{
			// subRewards are read only when "rewards" is also present.
			if (cachedTable.ContainsKey ("subRewards"))
			{
				DeserializeDailyRewards (out iapDailySubRewards, cachedTable, "subRewards");
			}
			DeserializeDailyRewards (out iapdDailyRewards, cachedTable, "rewards");
		}
		UpdateUI ();
		// The handlers are hooked after the renders exist, so the first reposition starts the
		// chain.
		AddEventHandlers ();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		RemoveEventHandlers ();
		CancelInvoke ();
		Clean ();
	}

	#endregion

	public class IAPDailySuccessData
	{
		/// <summary>
		/// Maps item id strings to amounts.
		/// </summary>
		public Dictionary<string, int> items = new Dictionary<string, int>();
	}
}
