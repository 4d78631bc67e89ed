/*
 * Shows one seven-day quest row. The reward icon, count and description come from config; the
 * status label, claim button and grey state come from the player's quest data. SetData reads
 * config only when the quest id changes, and every path ends in CheckStatus. Data-change events
 * for this quest and a successful claim also run CheckStatus. OnClaim sends the collect request,
 * and ClaimHandler plays the reward animation unless the row has been destroyed by then.
 */
using UnityEngine;
using I2.Loc;
using UI;
using DB;

public class SevenDaysQuestRenderer : MonoBehaviour 
{
	public ItemIconRenderer itemRender;
	public UILabel count;
	public UILabel desc;
	public GameObject expired;

	public UILabel status;
	public GameObject statusGo;

	public UIButton claimBt;
	private long _questId;
	public GameObject gayGame;
	public GameObject finishGo;
	/// <summary>
	/// Set in OnDestroy so that ClaimHandler skips rows destroyed before the response arrives.
	/// </summary>
	bool _destroy = false;
	void OnDestroy()
	{
		_destroy = true;
	}
	public void SetData(int configId)
	{
		// The same quest id only refreshes the status; _questId starts at 0.
		if (_questId == configId)
		{
			CheckStatus();
			return;
		}
		_questId = configId;
		
		var infoDb = ConfigManager.inst.SevenDayQuests.GetData(configId);
		var itemInfo = ConfigManager.inst.DB_Items.GetItem(infoDb.ItemId);
		// The labels are filled only when both the quest and item config entries exist.
		if (infoDb != null && itemInfo != null)
		{
			itemRender.SetData(infoDb.ItemId, string.Empty, false);
			count.text = infoDb.ItemCount.ToString();
			desc.text = infoDb.LocalDesc;
		}
		CheckStatus();
	}

	void OnEnable()
	{
		AddEventHandler();
	}

	void OnDisable()
	{
		RemoveEventHandler();
	}
	
	private void AddEventHandler()
	{
		// Removing before adding keeps at most one subscription.
		RemoveEventHandler();
		DBManager.inst.DB_SevenQuests.onDataChanged += OnDataChange;
	}
	
	private void RemoveEventHandler()
	{
		if (GameEngine.IsAvailable)
		{
			DBManager.inst.DB_SevenQuests.onDataChanged -= OnDataChange;
		}
	}
	
	private void OnDataChange(long questId)
	{
		// Events carry a quest id; only this row's quest triggers a refresh.
		if (_questId == questId)
		{
			CheckStatus();
		}
	}
	
	private void Clear()
	{
		
	}
	
	public void OnClaim()
	{
		RequestManager.inst.SendRequest("sevenDays:collectReward", Utils.Hash (
			"uid", PlayerData.inst.uid,
			"quest_id", _questId
		), ClaimHandler, true);
	}

	private void ClaimHandler(bool success , object result )
	{
		if(success && !_destroy)
		{
			CheckStatus();
			var infoDb = ConfigManager.inst.SevenDayQuests.GetData((int)_questId);
			var itemInfo = ConfigManager.inst.DB_Items.GetItem(infoDb.ItemId);
			RewardsCollectionAnimator.Instance.Clear();
			ItemRewardInfo.Data newData = new ItemRewardInfo.Data ();
			newData.count = infoDb.ItemCount;
			newData.icon = itemInfo.ImagePath;
			RewardsCollectionAnimator.Instance.items.Add(newData);
			RewardsCollectionAnimator.Instance.CollectItems(true);
		}
	}
	private SevenQuestData Data
	{
		get {
			SevenQuestData data = DBManager.inst.DB_SevenQuests.GetSevenQuestData((int)_questId);
			return data;
		}
	}

	
	/// <summary>
	/// With no data, shows red "not started" and hides the claim button. If the quest is not
	/// expired, Status picks the label, and Finish sets isFinish. If it is expired, the label is
	/// red "expired" and the row is greyed, unless Status is Finish or Claimed; Claimed also shows
	/// the claimed text.
	/// </summary>
	private void CheckStatus()
	{
		SevenQuestData data = DBManager.inst.DB_SevenQuests.GetSevenQuestData((int)_questId);
		string status = "event_7_days_quest_not_started";
		Color statusColor = Color.green;
		bool isExpired = false;
		bool isCliamed = false;
		bool isFinish = false;
		if (data == null)
		{
			statusColor = Color.red;
			status = "event_7_days_quest_not_started";
			//not start
		}
		else
		{
			isFinish = data.IsFinish;
			isCliamed =  data.IsClaim;

			if (!data.IsExpired)
			{
				switch(data.Status)
				{
				case (int)QuestStatus.Progress:
					status = "event_7_days_quest_incomplete";
					break;
				case (int)QuestStatus.Finish:
					status = "id_completed";
					isFinish = true;
					break;
				case (int)QuestStatus.Claimed:
					status = "event_7_days_quest_claimed";
					isCliamed = true;
					break;
				}
			}

			else
			{
				status = "id_expired";
				statusColor = Color.red;
				isExpired = true;

				if (data.Status == (int)QuestStatus.Finish)
				{
					isExpired = false;
				}
				if (data.Status == (int)QuestStatus.Claimed)
				{
					status = "event_7_days_quest_claimed";
					isExpired = false;
				}
			}
		}

		this.status.color = statusColor;
		this.status.text = ScriptLocalization.Get(status,true);
		// The claim button and finish marker follow isFinish; the status group is shown in their
		// place otherwise.
		NGUITools.SetActive(claimBt.gameObject,isFinish);
		NGUITools.SetActive(finishGo, isFinish);
		NGUITools.SetActive(statusGo, !isFinish);
		if (isExpired)
		{
			GreyUtility.Grey(gayGame);
		}
		else
		{
			GreyUtility.Normal(gayGame);
		}
	}
}
