/*
 * Holds one round of a minigame decoded from a server Hashtable. The state covers the config entry
 * that supplies the round's prop, a pay flag, a play flag, a refresh count and a list of reward
 * slots. The derived properties query the config tables and the player's item database on every
 * read rather than caching. Decode overwrites fields from the table and rebuilds the reward slots
 * only when a "rewards" table is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MarksmanData
{
	public enum RewardType
	{
		PICK,
		PLAY,
		RECORD
	}

	public class RewardData
	{
		/// <summary>
		/// Key into the rewards config table. RewardId and RewardCount fall back to 0 when it has
		/// no entry.
		/// </summary>
		private int _rewardConfigId;

		/// <summary>
		/// A value above 0 marks the slot as opened, which is what ShootDone counts.
		/// </summary>
		private int _rewardOpenedStep;

		/// <summary>
		/// Parsed from the slot's key in the server table; RewardDataList sorts by it.
		/// </summary>
		private int _rewardStayIndex;

		public int RewardOpenedStep
		{
			get
			{
				return this._rewardOpenedStep;
			}
		}

		public int RewardStayIndex
		{
			get
			{
				return this._rewardStayIndex;
			}
		}

		public int RewardId
		{
			get
			{
				LuckyArcherRewardsInfo luckyArcherRewardsInfo = ConfigManager.inst.DB_LuckyArcherRewards.Get(this._rewardConfigId.ToString());
				if (luckyArcherRewardsInfo != null)
				{
					return luckyArcherRewardsInfo.rewardId;
				}
				return 0;
			}
		}

		public int RewardCount
		{
			get
			{
				LuckyArcherRewardsInfo luckyArcherRewardsInfo = ConfigManager.inst.DB_LuckyArcherRewards.Get(this._rewardConfigId.ToString());
				if (luckyArcherRewardsInfo != null)
				{
					return luckyArcherRewardsInfo.rewardCount;
				}
				return 0;
			}
		}

		public RewardData(int rewardConfigId, int rewardOpenedStep, int rewardStayIndex)
		{
			this._rewardConfigId = rewardConfigId;
			this._rewardOpenedStep = rewardOpenedStep;
			this._rewardStayIndex = rewardStayIndex;
		}
	}

	public struct Params
	{
		public const string PROPS_CONFIG_ID = "coin_config_id";

		public const string MARKSMAN_CAN_OPEN = "is_pay";

		public const string ONCE_PLAY_FINISHED = "is_start";

		public const string REWARD_REFRESH_TIMES = "refresh_number";

		public const string REWARDS = "rewards";
	}

	private int _propsConfigId;

	private List<MarksmanData.RewardData> _rewardDataList = new List<MarksmanData.RewardData>();

	private int _canMarksmanOpen;

	private int _oncePlayFinished;

	private int _rewardRefreshTimes;

	public int Round
	{
		get
		{
			// A config id of 0 or less counts as round 1. For example, 0 gives 1 and 3 gives 3.
			return (this._propsConfigId <= 0) ? 1 : this._propsConfigId;
		}
	}

	public int PropsConfigId
	{
		get
		{
			return this._propsConfigId;
		}
	}

	public int PropsId
	{
		get
		{
			LuckyArcherInfo luckyArcherInfo = ConfigManager.inst.DB_LuckyArcher.Get(this._propsConfigId.ToString());
			if (luckyArcherInfo != null)
			{
				return luckyArcherInfo.propsId;
			}
			return 0;
		}
	}

	public int PropsValidTime
	{
		get
		{
			// Reads the entry for the next round and converts its start time to server time. For
			// example, config id 0 gives Round 1, so entry "2" is looked up. It returns 0 if there
			// is no next entry.
			LuckyArcherInfo luckyArcherInfo = ConfigManager.inst.DB_LuckyArcher.Get((this.Round + 1).ToString());
			if (luckyArcherInfo != null)
			{
				return (int)Utils.DateTime2ServerTime(luckyArcherInfo.startTime, "_");
			}
			return 0;
		}
	}

	public string PropsName
	{
		get
		{
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(this.PropsId);
			if (item != null)
			{
				return item.LocName;
			}
			return string.Empty;
		}
	}

	public string PropsImagePath
	{
		get
		{
			ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(this.PropsId);
			if (item != null)
			{
				return item.ImagePath;
			}
			return string.Empty;
		}
	}

	public long PropsCount
	{
		get
		{
			// The player's held quantity, or 0 when the player has no record for this item.
			DB.ConsumableItemData consumableItemData = DB.DBManager.inst.DB_Item.Get(this.PropsId);
			if (consumableItemData != null)
			{
				return consumableItemData.quantity;
			}
			return 0L;
		}
	}

	public bool CanMarksmanOpen
	{
		get
		{
			// Any stored value of 1 or more reads as true; the setter stores only 0 or 1.
			return this._canMarksmanOpen >= 1;
		}
		set
		{
			this._canMarksmanOpen = ((!value) ? 0 : 1);
		}
	}

	public bool OncePlayFinished
	{
		get
		{
			// ShootDone requires the same field to equal 1, so the two properties are never true
			// together.
			return this._oncePlayFinished == 0;
		}
	}

	public bool ShootDone
	{
		get
		{
			// Every slot must have been opened. For example, open steps 1, 2 and 0 give 2 of 3, so
			// the result is false. An empty list with the flag at 1 gives 0 of 0, which is true.
			List<MarksmanData.RewardData> list = this.RewardDataList.FindAll((MarksmanData.RewardData x) => x.RewardOpenedStep > 0);
			return this._oncePlayFinished == 1 && list != null && list.Count == this.RewardDataList.Count;
		}
	}

	public int RewardRefreshTimes
	{
		get
		{
			return this._rewardRefreshTimes;
		}
	}

	public List<MarksmanData.RewardData> RewardDataList
	{
		get
		{
			// Sorts the backing list in place on each read, so callers get the live list ordered
			// by stay index.
			this._rewardDataList.Sort((MarksmanData.RewardData a, MarksmanData.RewardData b) => a.RewardStayIndex.CompareTo(b.RewardStayIndex));
			return this._rewardDataList;
		}
	}

	public void Decode(Hashtable data)
	{
		if (data != null)
		{
			DB.DatabaseTools.UpdateData(data, "coin_config_id", ref this._propsConfigId);
			DB.DatabaseTools.UpdateData(data, "is_pay", ref this._canMarksmanOpen);
			DB.DatabaseTools.UpdateData(data, "is_start", ref this._oncePlayFinished);
			DB.DatabaseTools.UpdateData(data, "refresh_number", ref this._rewardRefreshTimes);
			if (data["rewards"] != null)
			{
				Hashtable rewards = data["rewards"] as Hashtable;
				if (rewards != null)
				{
					// The slots are cleared only when "rewards" is a Hashtable; any other value
					// leaves the previous slots in place.
					this._rewardDataList.Clear();
					// These are declared once outside the loop, so each entry starts from the
					// values left by the previous entry rather than from 0.
					int rewardConfigId = 0;
					int rewardOpenedStep = 0;
					IEnumerator enumerator = rewards.Keys.GetEnumerator();
					while (enumerator.MoveNext())
					{
						Hashtable reward = rewards[enumerator.Current.ToString()] as Hashtable;
						int rewardStayIndex = 0;
						// A key that is not a number leaves the stay index at 0.
						int.TryParse(enumerator.Current.ToString(), out rewardStayIndex);
						if (reward != null)
						{
							DB.DatabaseTools.UpdateData(reward, "config_id", ref rewardConfigId);
							DB.DatabaseTools.UpdateData(reward, "open_index", ref rewardOpenedStep);
							// Entries with a config id of 0 or less are not added.
							if (rewardConfigId > 0)
							{
								this._rewardDataList.Add(new MarksmanData.RewardData(rewardConfigId, rewardOpenedStep, rewardStayIndex));
							}
						}
					}
				}
			}
		}
	}
}
