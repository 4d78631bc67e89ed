/*
 * Shows a three-tab reward dialog for the fallen-knight activity and keeps a countdown label
 * current every second. OnShow prepares the row pool, subscribes ExecuteInSecond to the
 * oscillator's per-second event and OnActivityDataUpdate to activity data changes, then runs the
 * timer once. Tab pages are filled only when a tab toggle changes or activity data updates: tab 0
 * builds score-requirement rows from pooled renderers, and tabs 1 and 2 copy first-rank rewards
 * into fixed icon slots. Every score and rank is read from the knight data hashtable through
 * GetScoreOrRank, and OnHide unsubscribes and returns all pooled rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class ActivityFallenKnightRewardDlg : Dialog
{
	public UIScrollView scrollViewTabPage1;

	public UITable table1;

	public UIToggle[] tabCategories;

	public GameObject itemPrefab;

	public GameObject itemRoot;

	public GameObject[] tabPageContents;

	public ActivityFallenKnightRewardDlg.IconInfo[] itemTabPage2;

	public ActivityFallenKnightRewardDlg.IconInfo[] itemTabPage3;

	public UILabel unstartOrOverTimeLabel;

	public UILabel startedOrGoingTimeLabel;

	public UILabel Tab1AlliancePoints;

	public UILabel Tab1IndividualPoints;

	public UILabel Tab2AlliancePoints;

	public UILabel Tab2AllianceRank;

	public UILabel Tab3IndividualPoints;

	public UILabel Tab3IndividualRank;

	public UILabel Tab2RankNumLabel;

	public UILabel Tab3RankNumLabel;

	/// <summary>
	/// Index of the tab now drawn. It starts at -1, so the first toggle update with any tab on
	/// always draws a page.
	/// </summary>
	private int currentSelectedIndex = -1;

	/// <summary>
	/// Tab 0 rows keyed by requirement ID. A duplicate ID in the config list would make Add throw.
	/// </summary>
	private Dictionary<string, FallenKnightScoreReqItemRenderer> itemDict = new Dictionary<string, FallenKnightScoreReqItemRenderer>();

	/// <summary>
	/// Reward pairs for the rank tabs, keyed 0 to 7: fund, honor, then the six configured rank
	/// rewards in order. It is cleared and rebuilt on every rank-tab display.
	/// </summary>
	private Dictionary<int, ActivityFallenKnightRewardDlg.RankRewardPair> dicRankReward = new Dictionary<int, ActivityFallenKnightRewardDlg.RankRewardPair>();

	/// <summary>
	/// Pool for tab 0 rows. It must be initialized with the prefab and root before
	/// CreateItemRenderer takes from it, which OnShow does first.
	/// </summary>
	private GameObjectPool itemPool = new GameObjectPool();

	/// <summary>
	/// Does not draw any tab. It only prepares the pool and subscriptions, and calls the timer once
	/// so the label is filled before the first tick.
	/// </summary>
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		this.itemPool.Initialize(this.itemPrefab, this.itemRoot);
		this.AddEventHandler();
		this.ExecuteInSecond(0);
	}

	/// <summary>
	/// Unsubscribes first so that no data update can rebuild rows while ClearData is emptying the
	/// pool.
	/// </summary>
	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		this.RemoveEventHandler();
		this.ClearData();
	}

	/// <summary>
	/// Passes the current tab index to the popup. The index is -1 if no tab has been drawn yet.
	/// </summary>
	public void ViewAllRewardsRank()
	{
		UIManager.inst.OpenPopup("Activity/FallenKnightRewardsPopup", new FallenKnightRewardsPopup.Parameter
		{
			selectedIndex = this.currentSelectedIndex
		});
	}

	public void ViewAllianceRanking()
	{
		UIManager.inst.OpenPopup("Activity/FallenKnightAllianceRankPopup", null);
	}

	public void ViewIndividualRanking()
	{
		UIManager.inst.OpenPopup("Activity/FallenKnightIndividualRankPopup", null);
	}

	/// <summary>
	/// Skips the rebuild when the same tab stays selected, or when no toggle is on and
	/// GetSelectedIndex returns -1.
	/// </summary>
	public void OnTabToggleUpdate()
	{
		int selectedIndex = this.GetSelectedIndex();
		if (selectedIndex != this.currentSelectedIndex && selectedIndex >= 0)
		{
			this.currentSelectedIndex = selectedIndex;
			this.ShowTabPageContents(this.currentSelectedIndex);
		}
	}

	public void OnHelpBtnPressed()
	{
		UIManager.inst.OpenPopup("Activity/FallenKnightRewardsHelpPopup", null);
	}

	/// <summary>
	/// Deactivates each row and returns it to the pool, then empties both the dictionary and the
	/// pool.
	/// </summary>
	private void ClearData()
	{
		foreach (KeyValuePair<string, FallenKnightScoreReqItemRenderer> kvp in this.itemDict)
		{
			GameObject go = kvp.Value.gameObject;
			go.SetActive(false);
			this.itemPool.Release(go);
		}
		this.itemDict.Clear();
		this.itemPool.Clear();
	}

	private void ShowRewardsScoreReq()
	{
		this.ClearData();
		List<FallenKnightScoreReqInfo> scoreReqList = ConfigManager.inst.DB_FallenKnightScoreReq.GetScoreReqList();
		// Rows start at the index returned for the current user and alliance scores, so entries
		// before it are not listed. For example, index 2 in a list of 5 shows entries 2, 3 and 4.
		int achievedScoreInfoIndex = ConfigManager.inst.DB_FallenKnightScoreReq.GetAchievedScoreInfoIndex(this.GetScoreOrRank("user_score"), this.GetScoreOrRank("alliance_score"));
		for (int i = achievedScoreInfoIndex; i < scoreReqList.Count; i++)
		{
			FallenKnightScoreReqItemRenderer itemRenderer = this.CreateItemRenderer(scoreReqList[i]);
			this.itemDict.Add(scoreReqList[i].ID, itemRenderer);
		}
		this.Tab1AlliancePoints.text = string.Format(Utils.XLAT("event_fallen_knight_alliance_points"), this.GetScoreOrRank("alliance_score"));
		this.Tab1IndividualPoints.text = string.Format(Utils.XLAT("event_fallen_knight_my_points"), this.GetScoreOrRank("user_score"));
		this.Reposition();
	}

	/// <summary>
	/// Forces the table to lay out the new rows at once and scrolls the view back to its start.
	/// Turning the scroll view's object off and on re-runs its components' enable logic.
	/// </summary>
	private void Reposition()
	{
		this.table1.repositionNow = true;
		this.table1.Reposition();
		this.scrollViewTabPage1.ResetPosition();
		this.scrollViewTabPage1.gameObject.SetActive(false);
		this.scrollViewTabPage1.gameObject.SetActive(true);
	}

	/// <summary>
	/// Activates only the page whose index matches. An index with no case below, such as -1, hides
	/// every page and fills none.
	/// </summary>
	private void ShowTabPageContents(int currentSelectedIndex)
	{
		for (int i = 0; i < this.tabPageContents.Length; i++)
		{
			if (currentSelectedIndex == i)
			{
				this.tabPageContents[i].SetActive(true);
			}
			else
			{
				this.tabPageContents[i].SetActive(false);
			}
		}
		switch (currentSelectedIndex)
		{
		case 0:
			this.ShowRewardsScoreReq();
			break;
		case 1:
			this.ShowPointsRankingReward(ConfigFallenKnightRankReward.RankType.AllianceRank);
			break;
		case 2:
			this.ShowPointsRankingReward(ConfigFallenKnightRankReward.RankType.IndividualRank);
			break;
		}
	}

	private FallenKnightScoreReqItemRenderer CreateItemRenderer(FallenKnightScoreReqInfo info)
	{
		// Takes a pooled object parented under the table, activates it and gives it the
		// requirement together with the current user and alliance scores.
		GameObject go = this.itemPool.AddChild(this.table1.gameObject);
		go.SetActive(true);
		FallenKnightScoreReqItemRenderer itemRenderer = go.GetComponent<FallenKnightScoreReqItemRenderer>();
		itemRenderer.SetData(info, this.GetScoreOrRank("user_score"), this.GetScoreOrRank("alliance_score"));
		return itemRenderer;
	}

	/// <summary>
	/// If no first-rank info exists for this type, the map is left empty and the slots keep
	/// whatever they last showed. Each slot array needs at least 8 entries, the map's count, or its
	/// page is not filled at all. Slots past the last shown reward are not touched.
	/// </summary>
	private void ShowPointsRankingReward(ConfigFallenKnightRankReward.RankType type)
	{
		FallenKnightRankRewardInfo firstRankRewardInfo = ConfigManager.inst.DB_FallenKnightRankReward.GetFirstRankRewardInfo(type);
		this.dicRankReward.Clear();
		if (firstRankRewardInfo == null)
		{
			return;
		}
		this.dicRankReward.Add(0, new ActivityFallenKnightRewardDlg.RankRewardPair
		{
			rankRewardName = "alliance_fund",
			rankRewardCount = firstRankRewardInfo.Fund
		});
		this.dicRankReward.Add(1, new ActivityFallenKnightRewardDlg.RankRewardPair
		{
			rankRewardName = "alliance_honor",
			rankRewardCount = firstRankRewardInfo.Honor
		});
		this.dicRankReward.Add(2, new ActivityFallenKnightRewardDlg.RankRewardPair
		{
			rankRewardName = firstRankRewardInfo.RankReward_1,
			rankRewardCount = firstRankRewardInfo.RankRewardValue_1
		});
		this.dicRankReward.Add(3, new ActivityFallenKnightRewardDlg.RankRewardPair
		{
			rankRewardName = firstRankRewardInfo.RankReward_2,
			rankRewardCount = firstRankRewardInfo.RankRewardValue_2
		});
		this.dicRankReward.Add(4, new ActivityFallenKnightRewardDlg.RankRewardPair
		{
			rankRewardName = firstRankRewardInfo.RankReward_3,
			rankRewardCount = firstRankRewardInfo.RankRewardValue_3
		});
		this.dicRankReward.Add(5, new ActivityFallenKnightRewardDlg.RankRewardPair
		{
			rankRewardName = firstRankRewardInfo.RankReward_4,
			rankRewardCount = firstRankRewardInfo.RankRewardValue_4
		});
		this.dicRankReward.Add(6, new ActivityFallenKnightRewardDlg.RankRewardPair
		{
			rankRewardName = firstRankRewardInfo.RankReward_5,
			rankRewardCount = firstRankRewardInfo.RankRewardValue_5
		});
		this.dicRankReward.Add(7, new ActivityFallenKnightRewardDlg.RankRewardPair
		{
			rankRewardName = firstRankRewardInfo.RankReward_6,
			rankRewardCount = firstRankRewardInfo.RankRewardValue_6
		});
		if (firstRankRewardInfo != null)
		{
			// The point and rank labels are written inside the loop, so they change only when at
			// least one reward is shown. A rank of 0 or less is shown as "~".
			if (type == ConfigFallenKnightRankReward.RankType.AllianceRank && this.itemTabPage2.Length >= this.dicRankReward.Count)
			{
				int i = 0;
				int slotIndex = 0;
				while (i < this.dicRankReward.Count)
				{
					// Pairs with no name or a count of zero or less are skipped; slotIndex
					// advances only on shown rewards, so rewards pack into the first slots.
					if (!string.IsNullOrEmpty(this.dicRankReward[i].rankRewardName) && this.dicRankReward[i].rankRewardCount > 0L)
					{
						IconData iconData = this.GetIconData(this.dicRankReward[i].rankRewardName, this.dicRankReward[i].rankRewardCount);
						// Click shows an item tip, press shows a delayed tip, and release stops
						// it. Fund and honor icons carry no Data, so their click and press do
						// nothing.
						this.itemTabPage2[slotIndex].itemIcon.OnIconClickDelegate = this.OnIconClick;
						this.itemTabPage2[slotIndex].itemIcon.OnIconPressDelegate = this.OnIconPress;
						this.itemTabPage2[slotIndex].itemIcon.OnIconRelaseDelegate = this.OnIconRelease;
						this.itemTabPage2[slotIndex].itemIcon.FeedData(iconData);
						this.itemTabPage2[slotIndex].itemName.text = iconData.contents[0];
						this.itemTabPage2[slotIndex].itemNumber.text = Utils.FormatThousands(this.dicRankReward[i].rankRewardCount.ToString());
						this.itemTabPage2[slotIndex].itemName.transform.parent.gameObject.SetActive(true);
						// Fund and honor entries have no item Data, so a default background is
						// loaded for them.
						if (iconData.Data == null)
						{
							this.itemTabPage2[slotIndex].itemIcon.LoadDefaultBackgroud();
						}
						slotIndex++;
						this.Tab2AlliancePoints.text = string.Format(Utils.XLAT("event_fallen_knight_alliance_points"), this.GetScoreOrRank("alliance_score"));
						if (this.GetScoreOrRank("alliance_rank") > 0L)
						{
							this.Tab2AllianceRank.text = string.Format(Utils.XLAT("event_fallen_knight_alliance_points_ranking"), this.GetScoreOrRank("alliance_rank"));
						}
						else
						{
							this.Tab2AllianceRank.text = string.Format(Utils.XLAT("event_fallen_knight_alliance_points_ranking"), "~");
						}
					}
					i++;
				}
				// The rank label always shows rank 1, which matches the first-rank info used
				// above.
				this.Tab2RankNumLabel.text = string.Format(Utils.XLAT("event_rank_num"), 1);
			}
			else if (type == ConfigFallenKnightRankReward.RankType.IndividualRank && this.itemTabPage3.Length >= this.dicRankReward.Count)
			{
				int i = 0;
				int slotIndex = 0;
				while (i < this.dicRankReward.Count)
				{
					if (!string.IsNullOrEmpty(this.dicRankReward[i].rankRewardName) && this.dicRankReward[i].rankRewardCount > 0L)
					{
						IconData iconData = this.GetIconData(this.dicRankReward[i].rankRewardName, this.dicRankReward[i].rankRewardCount);
						this.itemTabPage3[slotIndex].itemIcon.OnIconClickDelegate = this.OnIconClick;
						this.itemTabPage3[slotIndex].itemIcon.OnIconPressDelegate = this.OnIconPress;
						this.itemTabPage3[slotIndex].itemIcon.OnIconRelaseDelegate = this.OnIconRelease;
						this.itemTabPage3[slotIndex].itemIcon.FeedData(iconData);
						this.itemTabPage3[slotIndex].itemName.text = iconData.contents[0];
						this.itemTabPage3[slotIndex].itemNumber.text = Utils.FormatThousands(this.dicRankReward[i].rankRewardCount.ToString());
						this.itemTabPage3[slotIndex].itemName.transform.parent.gameObject.SetActive(true);
						if (iconData.Data == null)
						{
							this.itemTabPage3[slotIndex].itemIcon.LoadDefaultBackgroud();
						}
						slotIndex++;
						this.Tab3IndividualPoints.text = string.Format(Utils.XLAT("event_fallen_knight_my_points"), this.GetScoreOrRank("user_score"));
						if (this.GetScoreOrRank("user_rank") > 0L)
						{
							this.Tab3IndividualRank.text = string.Format(Utils.XLAT("event_fallen_knight_my_ranking"), this.GetScoreOrRank("user_rank"));
						}
						else
						{
							this.Tab3IndividualRank.text = string.Format(Utils.XLAT("event_fallen_knight_my_ranking"), "~");
						}
					}
					i++;
				}
				this.Tab3RankNumLabel.text = string.Format(Utils.XLAT("event_rank_num"), 1);
			}
		}
	}

	/// <summary>
	/// A name containing alliance_fund or alliance_honor gets an alliance texture and a localized
	/// fund or honor label, and no Data. Any other name is parsed as an int item ID and looked up,
	/// so a non-numeric name would make int.Parse throw. contents[1] holds the raw count.
	/// </summary>
	private IconData GetIconData(string item_id, long count)
	{
		IconData iconData = new IconData();
		iconData.contents = new string[2];
		if (item_id.Contains("alliance_fund") || item_id.Contains("alliance_honor"))
		{
			iconData.image = "Texture/Alliance/" + item_id;
			iconData.contents[0] = Utils.XLAT(item_id.Contains("alliance_fund") ? "id_fund" : "id_honor");
		}
		else
		{
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(int.Parse(item_id));
			iconData.image = item.ImagePath;
			iconData.Data = item.internalId;
			iconData.contents[0] = item.LocName;
		}
		iconData.contents[1] = count.ToString();
		return iconData;
	}

	/// <summary>
	/// Returns 0 when the table is null or the key is missing. Values are parsed from their string
	/// form, so any stored numeric type works, but a non-numeric value would throw.
	/// </summary>
	private long GetScoreOrRank(string id)
	{
		Hashtable scoreAndRank = ActivityManager.Intance.knightData.scoreAndRank;
		if (scoreAndRank != null && scoreAndRank.ContainsKey(id))
		{
			return long.Parse(scoreAndRank[id].ToString());
		}
		return 0L;
	}

	/// <summary>
	/// Returns the first toggle that is on, or -1 when none is on.
	/// </summary>
	private int GetSelectedIndex()
	{
		for (int i = 0; i < this.tabCategories.Length; i++)
		{
			if (this.tabCategories[i].value)
			{
				return i;
			}
		}
		return -1;
	}

	private void ExecuteInSecond(int time = 0)
	{
		// remainTime is seconds until endTime; twelveHours is 43200 s, so shownRemainTime is the
		// time left before the last 12 hours. Example: 50000 s left gives shownRemainTime = 6800 s.
		int remainTime = ActivityManager.Intance.knightData.endTime - NetServerTime.inst.ServerTimestamp;
		int twelveHours = 43200;
		int shownRemainTime = remainTime - twelveHours;
		if (ActivityManager.Intance.knightData.isActivity || ActivityManager.Intance.knightData.isActivityAbleToStart)
		{
			Dictionary<string, string> para = new Dictionary<string, string>();
			// A negative remaining time is shown as zero.
			if (remainTime >= 0)
			{
				para.Add("1", Utils.FormatTime(remainTime, true, false));
			}
			else
			{
				para.Add("1", Utils.FormatTime(0, true, false));
			}
			// More than 12 hours left shows the finish countdown using shownRemainTime; otherwise
			// the rewards timer shows the full remaining time, clamped at zero above.
			if (remainTime - twelveHours > 0)
			{
				para.Remove("1");
				para.Add("1", Utils.FormatTime(shownRemainTime, true, false));
				this.startedOrGoingTimeLabel.text = ScriptLocalization.GetWithPara("event_finishes_num", para, true);
			}
			else
			{
				this.startedOrGoingTimeLabel.text = ScriptLocalization.GetWithPara("event_rewards_timer", para, true);
			}
			this.startedOrGoingTimeLabel.transform.parent.gameObject.SetActive(true);
			this.unstartOrOverTimeLabel.transform.parent.gameObject.SetActive(false);
		}
		else if (ActivityManager.Intance.knightData.isActivityOver)
		{
			if (remainTime > 0)
			{
				Dictionary<string, string> para = new Dictionary<string, string>();
				para.Add("1", Utils.FormatTime((shownRemainTime >= 0) ? shownRemainTime : 0, true, false));
				this.unstartOrOverTimeLabel.text = ScriptLocalization.GetWithPara("event_finishes_num", para, true);
				this.startedOrGoingTimeLabel.transform.parent.gameObject.SetActive(false);
				this.unstartOrOverTimeLabel.transform.parent.gameObject.SetActive(true);
			}
		}
		else
		{
			remainTime = ActivityManager.Intance.knightData.startTime - NetServerTime.inst.ServerTimestamp;
			if (remainTime < 0)
			{
				remainTime = ActivityManager.Intance.knightData.endTime - NetServerTime.inst.ServerTimestamp;
			}
			Dictionary<string, string> para = new Dictionary<string, string>();
			para.Add("1", Utils.FormatTime(remainTime, true, false));
			this.unstartOrOverTimeLabel.text = ScriptLocalization.GetWithPara((remainTime <= 0) ? "event_finishes_num" : "event_starts_num", para, true);
			this.startedOrGoingTimeLabel.transform.parent.gameObject.SetActive(false);
			this.unstartOrOverTimeLabel.transform.parent.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Redraws the tab whose toggle is on. If none is on, the index is -1 and every page is hidden.
	/// </summary>
	private void OnActivityDataUpdate()
	{
		this.ShowTabPageContents(this.GetSelectedIndex());
	}

	private void AddEventHandler()
	{
		Oscillator.Instance.secondEvent += this.ExecuteInSecond;
		ActivityManager.Intance.onActivityDataUpdate += this.OnActivityDataUpdate;
	}

	private void RemoveEventHandler()
	{
		// The oscillator is unsubscribed only when Oscillator.IsAvailable is true. The activity
		// manager is unsubscribed without any check.
		if (Oscillator.IsAvailable)
		{
			Oscillator.Instance.secondEvent -= this.ExecuteInSecond;
		}
		ActivityManager.Intance.onActivityDataUpdate -= this.OnActivityDataUpdate;
	}

	private void OnIconClick(Icon icon)
	{
		// A tip is shown only when the icon's data carries an item ID boxed as an int.
		IconData iconData = icon.data as IconData;
		if (iconData != null && iconData.Data != null)
		{
			int itemId = (int)iconData.Data;
			Utils.ShowItemTip(itemId, icon.mBorder, 0L, 0L, 0);
		}
	}

	private void OnIconPress(Icon icon)
	{
		IconData iconData = icon.data as IconData;
		if (iconData != null && iconData.Data != null)
		{
			int itemId = (int)iconData.Data;
			Utils.DelayShowTip(itemId, icon.mBorder, 0L, 0L, 0);
		}
	}

	private void OnIconRelease(Icon icon)
	{
		Utils.StopShowItemTip();
	}

	/// <summary>
	/// One rank-tab slot: an icon plus name and count labels. The name label's parent is activated
	/// when the slot is filled.
	/// </summary>
	[Serializable]
	public class IconInfo
	{
		public Icon itemIcon;

		public UILabel itemName;

		public UILabel itemNumber;
	}

	/// <summary>
	/// One reward entry. The name is either an alliance fund or honor key, or an item ID string,
	/// and it is shown only when the name is non-empty and the count is above zero.
	/// </summary>
	public class RankRewardPair
	{
		public string rankRewardName;

		public long rankRewardCount;
	}
}
