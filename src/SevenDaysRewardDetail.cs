/*
 * Shows a day's bonus reward: a table of reward items from config, plus either a claim button or a
 * status label based on the player's seven-day data. SetData clears the old items and the
 * data-change subscription, rebuilds the items, updates the status and subscribes again, so one
 * subscription is held per day that is set. OnGetReward sends the claim request and starts the
 * collect animation from config without waiting for a reply. Dispose clears the items and the
 * subscription and resets the day.
 */
using DB;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class SevenDaysRewardDetail : MonoBehaviour 
{
	public UIButton rewardbt;
	public UITable tabel;
	public GameObject statusGo;
	public UILabel label;
	
	public SevenDaysRewardItemRenderer itemPrefab;
	
	public GameObject itemRoot;
	public GameObject grayObject;
	
	private int _day;
	private bool _init = false;
	private GameObjectPool pool = new GameObjectPool();
	private List<SevenDaysRewardItemRenderer> _items = new List<SevenDaysRewardItemRenderer>();
	
	public void SetData(int day)
	{
		// The same day returns early and also skips resubscribing.
		if (_day == day)
		{
			return;
		}
		_day = day;
		
		Clear();
		RefreshItems();
		UpdateSrtatus();
		AddEventHandler();
	}
	
	private SevenDaysRewardItemRenderer GetItem()
	{
		if (!_init)
		{
			_init = true;
			pool.Initialize(itemPrefab.gameObject,itemRoot);
		}
		var go = pool.AddChild(tabel.gameObject);
		var item = go.GetComponent<SevenDaysRewardItemRenderer>();
		NGUITools.SetActive(go, true);
		return item;
	}
	
	private void RefreshItems()
	{
		SevenDayRewardInfo infoDb = ConfigManager.inst.DB_SevenDayRewards.GetRewardInfo(_day);
		
		// With no rewards configured, the item list stays empty and the table is not repositioned.
		if (infoDb.Rewards == null)
			return;

		List<Reward.RewardsValuePair> rewards = infoDb.Rewards.GetRewards();
		for (int i = 0; i < rewards.Count; i++)
		{
			Reward.RewardsValuePair info = rewards[i];
			// Entries with a non-positive id or amount are skipped. OnGetReward uses the same
			// filter, so the animation matches the items shown.
			if (info.internalID <= 0 || info.value <= 0)
			{
				continue;
			}
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(info.internalID);
			SevenDaysRewardItemRenderer tmpItem = GetItem();
			tmpItem.SetData(info.internalID,info.value);
			_items.Add(tmpItem);
		}

		tabel.Reposition();
	}

	private void AddEventHandler()
	{
		DBManager.inst.DB_SevenDays.onDataChanged += OnDataChange;
	}
	
	private void RemoveEventHandler()
	{
		DBManager.inst.DB_SevenDays.onDataChanged -= OnDataChange;
	}
	
	private void OnDataChange(long configId)
	{
		UpdateSrtatus();
	}
	
	/// <summary>
	/// With no data, shows the not-started label and no button. If the reward is expired, items are
	/// grey unless already claimed, the label reads expired and the button is hidden. If it is not
	/// expired, items look normal, the button shows when IsFinish is true, and the label reads
	/// claimed once claimed.
	/// </summary>
	private void UpdateSrtatus()
	{
		SevenDaysData data = DBManager.inst.DB_SevenDays.GetSevenDaysData(_day);
		bool isCanGet = false;
		
		string statusLabelKey = "event_7_days_sale_not_started";
		
		Color statusColor = Color.red;
		
		if (data != null)
		{
			if (data.IsExpired)
			{
				for (int i = 0; i < _items.Count; i++)
				{
					if (!data.IsClaim)
					{
						_items[i].Expired();
					}
					else
					{
						_items[i].Normal();
					}
				}
				statusLabelKey = "id_expired";
				isCanGet = false;
			}
			else
			{
				for (int i = 0; i < _items.Count; i++)
				{
					_items[i].Normal();
				}
				isCanGet = data.IsFinish;

				if (data.IsClaim)
				{
					statusLabelKey = "id_claimed";
				}
			}
		}
		
		// The claim button and the status group are never shown together.
		NGUITools.SetActive(rewardbt.gameObject,isCanGet);
		NGUITools.SetActive(statusGo,!isCanGet);
		
		label.color = statusColor;
		label.text = ScriptLocalization.Get(statusLabelKey,true);
	}
	
	public void OnGetReward()
	{
		// No callback is given, so the outcome is not handled here; the animation below starts
		// right away.
		RequestManager.inst.SendRequest("sevenDays:welfare", Utils.Hash (
			"uid", PlayerData.inst.uid
		), null, true);
		//Start collection animation
		SevenDayRewardInfo infoDb = ConfigManager.inst.DB_SevenDayRewards.GetRewardInfo(_day);
		List<Reward.RewardsValuePair> rewards = infoDb.Rewards.GetRewards();
		
		RewardsCollectionAnimator.Instance.Clear();
		for (int i = 0; i < rewards.Count; i++)
		{
			Reward.RewardsValuePair info = rewards[i];
			if (info.internalID <= 0 || info.value <= 0)
			{
				continue;
			}
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(info.internalID);
			ItemRewardInfo.Data newData = new ItemRewardInfo.Data ();
			newData.count = info.value;
			newData.icon = item.ImagePath;
			RewardsCollectionAnimator.Instance.items.Add(newData);
		}
		RewardsCollectionAnimator.Instance.CollectItems(true);
	}
	
	private void Clear()
	{
		// Also drops the data-change subscription, which SetData adds back.
		RemoveEventHandler();
		for (int i = 0; i < _items.Count; i++)
		{
			pool.Release(_items[i].gameObject);
		}
		_items.Clear();
	}
	
	public void Dispose()
	{
		Clear();
		_init = false;
		// A day of 0 makes the next SetData rebuild.
		_day = 0;
	}
}
