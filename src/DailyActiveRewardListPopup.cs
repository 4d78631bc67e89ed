using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

/// <summary>
/// Popup listing a daily activity chest's rewards, scaled by the current reward factor, with a
/// claim button.
/// </summary>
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

	private int XPRewrds;

	private List<DailyActivyRewardItem> items = new List<DailyActivyRewardItem>();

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

	private void Clear()
	{
		using (List<DailyActivyRewardItem>.Enumerator enumerator = items.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				DailyActivyRewardItem current = enumerator.Current;
				current.Clear();
				NGUITools.SetActive(current.gameObject, false);
				UnityEngine.Object.Destroy(current.gameObject);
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
		// Claiming requires the current points to reach the chest's required score and the chest
		// not to have been opened.
		if ((float)dailyActiveRewardInfo.RequrieScore <= DBManager.inst.DB_DailyActives.CurrentPoint)
		{
			NGUITools.SetActive(normalTip.gameObject, false);
			claimBt.isEnabled = !DBManager.inst.DB_DailyActives.IsHadOpen(reward_id);
		}
		else
		{
			claimBt.isEnabled = false;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("num", dailyActiveRewardInfo.RequrieScore.ToString());
			normalTip.text = ScriptLocalization.GetWithPara("tavern_daily_activity_not_enough_points_description", dictionary, true);
			NGUITools.SetActive(normalTip.gameObject, true);
		}
		CreateRewardItem();
		table.repositionNow = true;
		table.Reposition();
		scrollView.ResetPosition();
	}

	private void CreateRewardItem()
	{
		DailyActiveRewardInfo dailyActiveRewardInfo = ConfigManager.inst.DB_DailyActivies.GetDailyActiveRewardInfo(reward_id);
		DailyRewardFactor currentRewardFactor = ConfigManager.inst.DB_DailyActivies.GetCurrentRewardFactor();
		// The shared collection animator is reset here and filled with the rewards listed below,
		// for the claim animation.
		RewardsCollectionAnimator.Instance.Clear();
		if (dailyActiveRewardInfo.RewardFood > 0)
		{
			int num = dailyActiveRewardInfo.RewardFood;
			if (currentRewardFactor != null)
			{
				// Scaled amounts are rounded up. Example: 100 food with factor 1.25 gives 125, and
				// with factor 1.001 gives 101.
				num = Mathf.CeilToInt((float)num * currentRewardFactor.RewardFoodFactor);
			}
			// A factor of zero or less can bring the amount to zero, and then the row is skipped.
			if (num > 0)
			{
				DailyActivyRewardItem item = GetItem();
				item.SetResource("food", num);
				RewardsCollectionAnimator.Instance.Ress.Add(new ResRewardsInfo.Data
				{
					count = num,
					rt = ResRewardsInfo.ResType.Food
				});
			}
		}
		if (dailyActiveRewardInfo.RewardWood > 0)
		{
			int num2 = dailyActiveRewardInfo.RewardWood;
			if (currentRewardFactor != null)
			{
				num2 = Mathf.CeilToInt((float)num2 * currentRewardFactor.RewardWoodFactor);
			}
			if (num2 > 0)
			{
				DailyActivyRewardItem item2 = GetItem();
				item2.SetResource("wood", num2);
				RewardsCollectionAnimator.Instance.Ress.Add(new ResRewardsInfo.Data
				{
					count = num2,
					rt = ResRewardsInfo.ResType.Wood
				});
			}
		}
		if (dailyActiveRewardInfo.RewardOre > 0)
		{
			int num3 = dailyActiveRewardInfo.RewardOre;
			if (currentRewardFactor != null)
			{
				num3 = Mathf.CeilToInt((float)num3 * currentRewardFactor.RewardOreFactor);
			}
			if (num3 > 0)
			{
				DailyActivyRewardItem item3 = GetItem();
				item3.SetResource("ore", num3);
				RewardsCollectionAnimator.Instance.Ress.Add(new ResRewardsInfo.Data
				{
					count = num3,
					rt = ResRewardsInfo.ResType.Ore
				});
			}
		}
		if (dailyActiveRewardInfo.RewardSilver > 0)
		{
			int num4 = dailyActiveRewardInfo.RewardSilver;
			if (currentRewardFactor != null)
			{
				num4 = Mathf.CeilToInt((float)num4 * currentRewardFactor.RewardSilverFactor);
			}
			if (num4 > 0)
			{
				DailyActivyRewardItem item4 = GetItem();
				item4.SetResource("silver", num4);
				RewardsCollectionAnimator.Instance.Ress.Add(new ResRewardsInfo.Data
				{
					count = num4,
					rt = ResRewardsInfo.ResType.Silver
				});
			}
		}
		// Lord experience is kept in a field because the claim handler plays its own animation for
		// it.
		if (dailyActiveRewardInfo.RewardLordExp > 0)
		{
			XPRewrds = dailyActiveRewardInfo.RewardLordExp;
			if (currentRewardFactor != null)
			{
				XPRewrds = Mathf.CeilToInt((float)XPRewrds * currentRewardFactor.RewardLordEXPFactor);
			}
			if (XPRewrds > 0)
			{
				DailyActivyRewardItem item5 = GetItem();
				item5.SetLordEXP(XPRewrds);
			}
		}
		if (dailyActiveRewardInfo.RewardDragonExp > 0)
		{
			int num5 = dailyActiveRewardInfo.RewardDragonExp;
			if (currentRewardFactor != null)
			{
				num5 = Mathf.CeilToInt((float)num5 * currentRewardFactor.RewardDragonEXPFactor);
			}
			if (num5 > 0)
			{
				DailyActivyRewardItem item6 = GetItem();
				item6.SetDragonEXP(num5);
			}
		}
		// The coin reward shows as the item from the current marksman data; with no item id it is
		// left out. The factor is not applied.
		if (dailyActiveRewardInfo.LuckArcherCoin > 0)
		{
			float count = dailyActiveRewardInfo.LuckArcherCoin;
			int propsId = MarksmanPayload.Instance.TempMarksmanData.PropsId;
			if (propsId > 0)
			{
				DailyActivyRewardItem item7 = GetItem();
				item7.SetItem(propsId, Mathf.CeilToInt(count));
				ItemStaticInfo item8 = ConfigManager.inst.DB_Items.GetItem(propsId);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = count,
					icon = item8.ImagePath
				});
			}
		}
		if (dailyActiveRewardInfo.RewardItem1 != 0)
		{
			float count2 = dailyActiveRewardInfo.RewardItemValue1;
			if (currentRewardFactor != null)
			{
				// Counts stay floats for the animator, but the row shows them rounded up to whole
				// numbers.
				count2 = Mathf.Ceil(count2 * currentRewardFactor.RewardItemFactor1);
			}
			if (count2 > 0f)
			{
				DailyActivyRewardItem item9 = GetItem();
				item9.SetItem(dailyActiveRewardInfo.RewardItem1, Mathf.CeilToInt(count2));
				ItemStaticInfo item10 = ConfigManager.inst.DB_Items.GetItem(dailyActiveRewardInfo.RewardItem1);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = count2,
					icon = item10.ImagePath
				});
			}
		}
		if (dailyActiveRewardInfo.RewardItem2 != 0)
		{
			float count3 = dailyActiveRewardInfo.RewardItemValue2;
			if (currentRewardFactor != null)
			{
				count3 = Mathf.CeilToInt(count3 * currentRewardFactor.RewardItemFactor2);
			}
			if (count3 > 0f)
			{
				DailyActivyRewardItem item11 = GetItem();
				item11.SetItem(dailyActiveRewardInfo.RewardItem2, Mathf.CeilToInt(count3));
				ItemStaticInfo item12 = ConfigManager.inst.DB_Items.GetItem(dailyActiveRewardInfo.RewardItem2);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = count3,
					icon = item12.ImagePath
				});
			}
		}
		if (dailyActiveRewardInfo.RewardItem3 != 0)
		{
			float count4 = dailyActiveRewardInfo.RewardItemValue3;
			if (currentRewardFactor != null)
			{
				count4 = Mathf.CeilToInt(count4 * currentRewardFactor.RewardItemFactor3);
			}
			if (count4 > 0f)
			{
				DailyActivyRewardItem item13 = GetItem();
				item13.SetItem(dailyActiveRewardInfo.RewardItem3, Mathf.CeilToInt(count4));
				ItemStaticInfo item14 = ConfigManager.inst.DB_Items.GetItem(dailyActiveRewardInfo.RewardItem3);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = count4,
					icon = item14.ImagePath
				});
			}
		}
		if (dailyActiveRewardInfo.RewardItem4 != 0)
		{
			float count5 = dailyActiveRewardInfo.RewardItemValue4;
			if (currentRewardFactor != null)
			{
				count5 = Mathf.CeilToInt(count5 * currentRewardFactor.RewardItemFactor4);
			}
			if (count5 > 0f)
			{
				DailyActivyRewardItem item15 = GetItem();
				item15.SetItem(dailyActiveRewardInfo.RewardItem4, Mathf.CeilToInt(count5));
				ItemStaticInfo item16 = ConfigManager.inst.DB_Items.GetItem(dailyActiveRewardInfo.RewardItem4);
				RewardsCollectionAnimator.Instance.items.Add(new ItemRewardInfo.Data
				{
					count = count5,
					icon = item16.ImagePath
				});
			}
		}
	}

	/// <summary>
	/// Rows are instantiated as children of the table and tracked so Clear can destroy them.
	/// </summary>
	private DailyActivyRewardItem GetItem()
	{
		GameObject gameObject = NGUITools.AddChild(table.gameObject, rewardItemPrefab.gameObject);
		DailyActivyRewardItem component = gameObject.GetComponent<DailyActivyRewardItem>();
		items.Add(component);
		NGUITools.SetActive(gameObject, true);
		return component;
	}

	/// <summary>
	/// The animations use what CreateRewardItem stored; the server request opens the chest by its
	/// id, and the callback is ignored.
	/// </summary>
	public void OnClaimClickHandler()
	{
		RewardsCollectionAnimator.Instance.CollectItems();
		RewardsCollectionAnimator.Instance.CollectResource();
		// XPRewrds keeps the value from the last build, so it stays zero only when lord experience
		// was never given.
		if (XPRewrds != 0)
		{
			RewardsCollectionAnimator.Instance.CollectXP(XPRewrds);
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("chest_id", reward_id);
		RequestManager.inst.SendRequest("Quest:openDailyChest", hashtable, null);
		AudioManager.Instance.PlaySound("sfx_city_daily_activity_reward", false);
		OnCloseHandler();
	}
}
