/*
 * Keeps the dice event's client state as one lazily created DiceData inside a singleton. It fills
 * that data from "casino:*" replies and from open/close pushes. Its properties combine that data
 * with config tables and server time to answer visibility, cost and free-play questions.
 * Initialize fetches the first data and subscribes to pushes; Dispose unsubscribes and drops the
 * data, and the TempDiceData getter then rebuilds an empty one. The ShowCollectEffect overloads
 * queue rewards or scores on RewardsCollectionAnimator and play a sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class DicePayload
{
	/// <summary>
	/// Created on the first access of Instance.
	/// </summary>
	private static DicePayload _instance;
	
	/// <summary>
	/// Set to null by Dispose. UpdateScore and UpdateTodayPlayTimes read this field directly, so
	/// they write nothing until the getter recreates it.
	/// </summary>
	private DiceData _tempDiceData = new DiceData();

	public static DicePayload  Instance
	{
		get{
			if(_instance == null)
			{
				_instance = new DicePayload();
			}
			return _instance;
		}
	}
		
	public DiceData TempDiceData
	{
		get{
			if(_tempDiceData == null)
			{
				_tempDiceData = new DiceData();
			}
			return _tempDiceData;
		}
	}

	public string Theme
	{
		get
		{
			// The theme name feeds DiceHUD's prefab path; for example themeId 3 gives
			// "dice_theme_entrance_3", and a missing group falls back to theme 1.
			DiceGroupInfo info = ConfigManager.inst.DB_DiceGroup.Get(TempDiceData.GroupId);
			if(info != null)
				return "dice_theme_entrance_" + info.themeId;

			return "dice_theme_entrance_1";
		}
	}

	public string Title
	{
		get
		{
			DiceGroupInfo info = ConfigManager.inst.DB_DiceGroup.Get(TempDiceData.GroupId);
			if(info != null)
				return info.Title;

			return string.Empty;
		}
	}

	public bool EntranceShow
	{
		get
		{
			// The event counts as active from StartTime inclusive to EndTime exclusive.
			return TempDiceData.EndTime > NetServerTime.inst.ServerTimestamp && TempDiceData.StartTime <= NetServerTime.inst.ServerTimestamp;
		}
	}

	public bool HasRewardCollectByScore
	{
		get{
			// The box index i is the key into ScoreStatusDict. The result is true if any box whose
			// score is at or below the current score has status 0; boxes with no status entry are
			// skipped.
			List<DiceScoreBoxInfo> items = ConfigManager.inst.DB_DiceScoreBox.DiceScoreBoxList;
			if(items != null)
			{
				for(int i = 0; i < items.Count; ++ i)
				{
					if(items[i].score <= TempDiceData.Score && (TempDiceData.ScoreStatusDict.ContainsKey(i)) && TempDiceData.ScoreStatusDict[i] == 0)
						return true;
				}
			}
			return false;
		}
	}

	public bool HasEnoughGold2Refresh
	{
		get
		{
			// With no cost config the cost is 0, so this is always true.
			return PlayerData.inst.userData.currency.gold >= RefreshCost;
		}
	}

	public bool IsRefreshFree
	{
		get
		{
			GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData("dice_refresh_free_daily_number");
			// Refreshes are free while today's count is below the configured number; for example 1
			// free with 0 used gives true. Missing config means not free.
			if(info != null && info.ValueInt > TempDiceData.DiceRewardRefreshTimes)
				return true;

			return false;
		}
	}

	public int RefreshCost
	{
		get
		{
			GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData("dice_refresh_costgold");
			if(info != null)
				return info.ValueInt;
			
			return 0;
		}
	}

	public bool IsDiceOneFree
	{
		get{
			GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData("dice_free_daily_number");
			// This follows the same rule as IsRefreshFree, using today's play count against
			// "dice_free_daily_number".
			if(info != null && info.ValueInt > TempDiceData.DicePlayTimes)
				return true;
			
			return false;
		}
		
	}

	public int DiceOneCost
	{
		get{
			// Without group info the cost is 0, so the HasEnoughProps checks pass.
			DiceGroupInfo info = ConfigManager.inst.DB_DiceGroup.Get(TempDiceData.GroupId);
			if(info != null)
				return info.PlayOneCost;
			
			return 0;
		}
		
	}

	public int DiceTenCost
	{
		get{
			DiceGroupInfo info = ConfigManager.inst.DB_DiceGroup.Get(TempDiceData.GroupId);
			if(info != null)
				return info.PlayTenCost;
			
			return 0;
		}
		
	}

	public bool HasEnoughProps2PlayOne
	{
		get{
			return TempDiceData.PropsCount >= DiceOneCost;
		}
	}

	public bool HasEnoughProps2PlayTen
	{
		get{
			return TempDiceData.PropsCount >= DiceTenCost;
		}
	}

	/// <summary>
	/// 返回格子剩余骰子数
	/// </summary>
	public int GetLeftDiceNum(DiceData.RewardData rewardData)
	{

		// Score rewards match by Amount and item rewards by ItemId. The result is the first
		// match's key plus 1 in dictionary enumeration order, for example key 2 returns 3, and 0
		// when nothing matches.
		foreach(var kv in TempDiceData.RewardsDict)
		{
			if(rewardData.IsRewardScore)
			{
				if(rewardData.Amount == kv.Value.Amount)
				{
					return kv.Key + 1;
				}
			}
			else
			{
				if(rewardData.ItemId == kv.Value.ItemId)
				{
					return kv.Key + 1;
				}
			}
		}
		return 0;
	}

	public void ShowDiceScene()
	{
		// The dialog opens only when the fetch succeeds.
		RequestServerData ((bool ret, object data) => {
			if(ret)
				UI.UIManager.inst.OpenDlg("Dice/DicePlayDlg", 
				                     null,
				                     true,
				                     true,
				                     true);
		});

	}

	#region Logic Function

	public void Initialize()
	{
		// With no callback this goes through the SendLoader branch.
		RequestServerData();

		MessageHub.inst.GetPortByAction("open_craps").AddEvent(DiceDataPush);
		MessageHub.inst.GetPortByAction("close_craps").AddEvent(DiceDataPush);
	}

	public void Dispose()
	{
		_tempDiceData = null;

		MessageHub.inst.GetPortByAction("open_craps").RemoveEvent(DiceDataPush);
		MessageHub.inst.GetPortByAction("close_craps").RemoveEvent(DiceDataPush);
	}

	public void ShowCollectEffect(int itemId, int count)
	{
		// Each overload clears the animator first, so items still queued from an earlier call are
		// dropped.
		RewardsCollectionAnimator.Instance.Clear ();
		
		Item2RewardInfo.Data item = new Item2RewardInfo.Data();
		item.count = count;
		item.itemid = itemId;
		
		RewardsCollectionAnimator.Instance.items2.Add(item);
		
		RewardsCollectionAnimator.Instance.CollectItems2(false);
		
		AudioManager.Instance.StopAndPlaySound("sfx_rural_resource_boost");
	}

	public void ShowCollectEffect(List<Item2RewardInfo.Data> rewards)
	{
		if(rewards != null)
		{
			RewardsCollectionAnimator.Instance.Clear ();
			
			foreach(Item2RewardInfo.Data info in rewards)
			{
				RewardsCollectionAnimator.Instance.items2.Add(info);
			}
			
			RewardsCollectionAnimator.Instance.CollectItems2(false);
			
			AudioManager.Instance.StopAndPlaySound("sfx_rural_resource_boost");
		}
	}

	public void ShowCollectEffect(List<RewardScoreInfo.Data> scores)
	{
		if(scores != null)
		{
			RewardsCollectionAnimator.Instance.Clear ();

			foreach(RewardScoreInfo.Data info in scores)
			{
				RewardsCollectionAnimator.Instance.scores.Add(info);
			}
			
			RewardsCollectionAnimator.Instance.CollectScore(false);
			
			AudioManager.Instance.StopAndPlaySound("sfx_rural_resource_boost");
		}
	}

	public void RefreshDiceData(Action<bool, object> callback = null)
	{
		Hashtable param = new Hashtable();
		param.Add("uid", PlayerData.inst.uid);

		// The reply is decoded whatever ret is; Decode returns early when data is not a Hashtable.
		MessageHub.inst.GetPortByAction("casino:refreshCraps").SendRequest(param, (bool ret, object data) => {
			Decode(data as Hashtable);

			if(callback != null)
				callback(ret, data);
		});
	}

	public void PlayDice(int playCount, Action<bool, object> callback = null)
	{
		Hashtable param = new Hashtable();
		param.Add("uid", PlayerData.inst.uid);
		param.Add("number", playCount);
		
		MessageHub.inst.GetPortByAction("casino:crap").SendRequest(param, (bool ret, object data) => {
			
			// Only the score and today's play count are taken from this reply, not a full decode.
			UpdateScore(data as Hashtable);
			UpdateTodayPlayTimes(data as Hashtable);

			if(callback != null)
				callback(ret, data);
		});
	}

	public void ExchangeDiceReward(int line, int index, Action<bool, object> callback = null)
	{
		Hashtable param = new Hashtable();
		param.Add("uid", PlayerData.inst.uid);
		param.Add("line", line);
		param.Add("index", index);

		MessageHub.inst.GetPortByAction("casino:exchangeCrapsReward").SendRequest(param, (bool ret, object data) => {
			Decode(data as Hashtable);

			if(callback != null)
				callback(ret, data);
		});
	}

	public void RequestServerData(Action<bool, object> callback = null)
	{
		Hashtable param = new Hashtable();
		param.Add("uid", PlayerData.inst.uid);
		
		// With a callback this uses SendRequest, otherwise SendLoader; both decode only on
		// success.
		if(callback != null)
		{
			MessageHub.inst.GetPortByAction("casino:getCrapsInfo").SendRequest(param, (bool ret, object data) => {
				if(ret)
					Decode(data as Hashtable);
				
				if(callback != null)
					callback(ret, data);
			});
		}
		else
		{
			MessageHub.inst.GetPortByAction("casino:getCrapsInfo").SendLoader(param, (bool ret, object data) => {
				if(ret)
					Decode(data as Hashtable);
				
			});
		}
	}

	private void DiceDataPush(object data)
	{
		// Statuses are cleared first, so boxes missing from the push have no entry and
		// HasRewardCollectByScore skips them.
		TempDiceData.ScoreStatusDict.Clear();
		Decode(data as Hashtable);
	}

	private void UpdateScore(Hashtable data)
	{
		if(data != null && data.ContainsKey("integral"))
		{
			long score = 0;
			// If parsing fails, TryParse leaves score at 0, and 0 is stored.
			long.TryParse(data["integral"].ToString(), out score);

			if(_tempDiceData != null)
				_tempDiceData.Score = score;
		}

	}

	private void UpdateTodayPlayTimes(Hashtable data)
	{
		if(data != null && data.ContainsKey("today_crap"))
		{
			int diceTimes = 0;
			int.TryParse(data["today_crap"].ToString(), out diceTimes);

			if(_tempDiceData != null)
				_tempDiceData.DicePlayTimes = diceTimes;
		}
	}
	
	private void Decode(Hashtable data)
	{
		// This covers replies whose as-cast to Hashtable gave null.
		if(data == null)
			return;
		
		TempDiceData.Decode(data);
	}
	#endregion
}
