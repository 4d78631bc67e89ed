/*
 * Lists the rewards of one daily-activity chest and lets the player claim it. OnShow stores the
 * chest id and close callback, and UpdateUI then sets the claim button and tip from the player's
 * current points and creates one row per non-zero reward. CreateRewardItem scales each reward by
 * the current reward factor, rounds it up, and queues resources and items into the shared
 * RewardsCollectionAnimator. Claiming plays those queued collections plus the stored lord XP,
 * sends the open-chest request, and closes the popup, which also invokes the close callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class DailyActiveRewardListPopup : Popup
{
	public new class Parameter : PopupParameter
	{
		public int reward_id;

		public Action onCloseHandler;
	}

	public UILabel title;

	public UIButton claimBt;

	public UITable table;

	public DailyActivyRewardItem rewardItemPrefab;

	public UIScrollView scrollView;

	public UILabel normalTip;

	private int reward_id;

	/// <summary>
	/// Scaled lord XP from the last CreateRewardItem. It is kept in a field because lord XP is not
	/// queued in the animator, so OnClaimClickHandler passes it to CollectXP directly.
	/// </summary>
	private int XPRewrds;

	private List<DailyActivyRewardItem> items = new List<DailyActivyRewardItem>();

	/// <summary>
	/// Invoked by OnCloseHandler right after the popup closes, including after a claim.
	/// </summary>
	public Action onCloseHandler;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		Parameter parameter = orgParam as Parameter;
		if (parameter != null)
		{
			reward_id = parameter.reward_id;
			onCloseHandler = parameter.onCloseHandler;
			UpdateUI();
			AddEventHandler();
		}
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		Clear();
		RemoveEventHandler();
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(base.ID, null);
		if (onCloseHandler != null)
		{
			onCloseHandler();
		}
	}

	/// <summary>
	/// Rows are destroyed rather than pooled, so each show builds its rows anew.
	/// </summary>
	private void Clear()
	{
		using (List<DailyActivyRewardItem>.Enumerator enumerator = items.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				DailyActivyRewardItem item = enumerator.Current;
				item.Clear();
				NGUITools.SetActive(item.gameObject, false);
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		items.Clear();
	}

	private void AddEventHandler()
	{
	}

	private void RemoveEventHandler()
	{
	}

	private void UpdateUI()
	{
		DailyActiveRewardInfo dailyActiveRewardInfo = ConfigManager.inst.DB_DailyActivies.GetDailyActiveRewardInfo(reward_id);
		title.text = ScriptLocalization.Get("tavern_daily_activity_rewards_title", true);
		// The claim button is enabled only when current points reach the chest's required score
		// and the chest is not recorded as opened. Otherwise the tip shows the required score.
		if ((float)dailyActiveRewardInfo.RequrieScore <= DBManager.inst.DB_DailyActives.CurrentPoint)
		{
			NGUITools.SetActive(normalTip.gameObject, false);
			claimBt.isEnabled = !DBManager.inst.DB_DailyActives.IsHadOpen(reward_id);
		}
		else
		{
			claimBt.isEnabled = false;
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("num", dailyActiveRewardInfo.RequrieScore.ToString());
			normalTip.text = ScriptLocalization.GetWithPara("tavern_daily_activity_not_enough_points_description", para, true);
			NGUITools.SetActive(normalTip.gameObject, true);
		}
		CreateRewardItem();
		// Setting repositionNow and calling Reposition lays out the new rows before the scroll
		// view is reset.
		table.repositionNow = true;
		table.Reposition();
		scrollView.ResetPosition();
	}

	private void CreateRewardItem()
	{
		DailyActiveRewardInfo dailyActiveRewardInfo = ConfigManager.inst.DB_DailyActivies.GetDailyActiveRewardInfo(reward_id);
		DailyRewardFactor currentRewardFactor = ConfigManager.inst.DB_DailyActivies.GetCurrentRewardFactor();
		// Clearing first keeps the animator's queues limited to this chest's rewards, since each
		// show queues them again.
		RewardsCollectionAnimator.Instance.Clear();
		if (dailyActiveRewardInfo.RewardFood > 0)
		{
			int foodCount = dailyActiveRewardInfo.RewardFood;
			// Without a current factor, counts are used as configured. Example: 100 food with
			// factor 1.25 gives 125, and factor 1.234 gives 123.4, which rounds up to 124.
			if (currentRewardFactor != null)
			{
				foodCount = Mathf.CeilToInt(foodCount * currentRewardFactor.RewardFoodFactor);
			}
			// A factor can bring the count to zero or below, and then no row is added.
			if (foodCount > 0)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetResource("food", foodCount);
				RewardsCollectionAnimator.Instance.Ress.Add(new ResRewardsInfo.Data
				{
					count = foodCount,
					rt = ResRewardsInfo.ResType.Food
				});
			}
		}
		if (dailyActiveRewardInfo.RewardWood > 0)
		{
			int woodCount = dailyActiveRewardInfo.RewardWood;
			if (currentRewardFactor != null)
			{
				woodCount = Mathf.CeilToInt(woodCount * currentRewardFactor.RewardWoodFactor);
			}
			if (woodCount > 0)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetResource("wood", woodCount);
				RewardsCollectionAnimator.Instance.Ress.Add(new ResRewardsInfo.Data
				{
					count = woodCount,
					rt = ResRewardsInfo.ResType.Wood
				});
			}
		}
		if (dailyActiveRewardInfo.RewardOre > 0)
		{
			int oreCount = dailyActiveRewardInfo.RewardOre;
			if (currentRewardFactor != null)
			{
				oreCount = Mathf.CeilToInt(oreCount * currentRewardFactor.RewardOreFactor);
			}
			if (oreCount > 0)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetResource("ore", oreCount);
				RewardsCollectionAnimator.Instance.Ress.Add(new ResRewardsInfo.Data
				{
					count = oreCount,
					rt = ResRewardsInfo.ResType.Ore
				});
			}
		}
		if (dailyActiveRewardInfo.RewardSilver > 0)
		{
			int silverCount = dailyActiveRewardInfo.RewardSilver;
			if (currentRewardFactor != null)
			{
				silverCount = Mathf.CeilToInt(silverCount * currentRewardFactor.RewardSilverFactor);
			}
			if (silverCount > 0)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetResource("silver", silverCount);
				RewardsCollectionAnimator.Instance.Ress.Add(new ResRewardsInfo.Data
				{
					count = silverCount,
					rt = ResRewardsInfo.ResType.Silver
				});
			}
		}
		// Lord XP gets a row but no animator entry; its count is kept in XPRewrds for the claim.
		if (dailyActiveRewardInfo.RewardLordExp > 0)
		{
			XPRewrds = dailyActiveRewardInfo.RewardLordExp;
			if (currentRewardFactor != null)
			{
				XPRewrds = Mathf.CeilToInt(XPRewrds * currentRewardFactor.RewardLordEXPFactor);
			}
			if (XPRewrds > 0)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetLordEXP(XPRewrds);
			}
		}
		// Dragon XP is only shown; nothing is queued for collection.
		if (dailyActiveRewardInfo.RewardDragonExp > 0)
		{
			int dragonExp = dailyActiveRewardInfo.RewardDragonExp;
			if (currentRewardFactor != null)
			{
				dragonExp = Mathf.CeilToInt(dragonExp * currentRewardFactor.RewardDragonEXPFactor);
			}
			if (dragonExp > 0)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetDragonEXP(dragonExp);
			}
		}
		// This coin reward is not scaled by the factor. Its item id comes from the marksman
		// payload, and no row is made when that id is not positive.
		if (dailyActiveRewardInfo.LuckArcherCoin > 0)
		{
			float count = dailyActiveRewardInfo.LuckArcherCoin;
			int propsId = MarksmanPayload.Instance.TempMarksmanData.PropsId;
			if (propsId > 0)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetItem(propsId, Mathf.CeilToInt(count));
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(propsId);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = count,
					icon = itemInfo.ImagePath
				});
			}
		}
		// Item rewards 1 to 4 follow one pattern: scale the configured value, round it up, and add
		// a row plus an animator entry with the item's image.
		if (dailyActiveRewardInfo.RewardItem1 != 0)
		{
			float itemCount = dailyActiveRewardInfo.RewardItemValue1;
			if (currentRewardFactor != null)
			{
				itemCount = Mathf.Ceil(itemCount * currentRewardFactor.RewardItemFactor1);
			}
			// The animator gets the rounded count as a float, and the row gets the same value as
			// an int.
			if (itemCount > 0f)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetItem(dailyActiveRewardInfo.RewardItem1, Mathf.CeilToInt(itemCount));
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(dailyActiveRewardInfo.RewardItem1);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = itemCount,
					icon = itemInfo.ImagePath
				});
			}
		}
		if (dailyActiveRewardInfo.RewardItem2 != 0)
		{
			float itemCount = dailyActiveRewardInfo.RewardItemValue2;
			if (currentRewardFactor != null)
			{
				itemCount = Mathf.CeilToInt(itemCount * currentRewardFactor.RewardItemFactor2);
			}
			if (itemCount > 0f)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetItem(dailyActiveRewardInfo.RewardItem2, Mathf.CeilToInt(itemCount));
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(dailyActiveRewardInfo.RewardItem2);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = itemCount,
					icon = itemInfo.ImagePath
				});
			}
		}
		if (dailyActiveRewardInfo.RewardItem3 != 0)
		{
			float itemCount = dailyActiveRewardInfo.RewardItemValue3;
			if (currentRewardFactor != null)
			{
				itemCount = Mathf.CeilToInt(itemCount * currentRewardFactor.RewardItemFactor3);
			}
			if (itemCount > 0f)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetItem(dailyActiveRewardInfo.RewardItem3, Mathf.CeilToInt(itemCount));
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(dailyActiveRewardInfo.RewardItem3);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = itemCount,
					icon = itemInfo.ImagePath
				});
			}
		}
		if (dailyActiveRewardInfo.RewardItem4 != 0)
		{
			float itemCount = dailyActiveRewardInfo.RewardItemValue4;
			if (currentRewardFactor != null)
			{
				itemCount = Mathf.CeilToInt(itemCount * currentRewardFactor.RewardItemFactor4);
			}
			if (itemCount > 0f)
			{
				DailyActivyRewardItem row = GetItem();
				row.SetItem(dailyActiveRewardInfo.RewardItem4, Mathf.CeilToInt(itemCount));
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(dailyActiveRewardInfo.RewardItem4);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = itemCount,
					icon = itemInfo.ImagePath
				});
			}
		}
	}

	private DailyActivyRewardItem GetItem()
	{
		GameObject go = NGUITools.AddChild(table.gameObject, rewardItemPrefab.gameObject);
		DailyActivyRewardItem rewardItem = go.GetComponent<DailyActivyRewardItem>();
		items.Add(rewardItem);
		NGUITools.SetActive(go, true);
		return rewardItem;
	}

	/// <summary>
	/// Collection animations play before the request is sent. The request carries only the chest id
	/// and has no response handler.
	/// </summary>
	public void OnClaimClickHandler()
	{
		RewardsCollectionAnimator.Instance.CollectItems();
		RewardsCollectionAnimator.Instance.CollectResource();
		if (XPRewrds != 0)
		{
			RewardsCollectionAnimator.Instance.CollectXP(XPRewrds);
		}
		Hashtable postData = new Hashtable();
		postData.Add("chest_id", reward_id);
		RequestManager.inst.SendRequest("Quest:openDailyChest", postData, null);
		AudioManager.Instance.PlaySound("sfx_city_daily_activity_reward", false);
		// Closing also runs the caller's close callback.
		OnCloseHandler();
	}
}
