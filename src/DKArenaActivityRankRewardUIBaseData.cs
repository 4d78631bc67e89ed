/*
 * Turns a DKArenaRankReward held in Data into the rank band and reward collections. The rewards
 * come from the record's Rewards list, not from fixed slots. Each pair goes through AddDict or
 * AddList, so IDs or values that are not positive are dropped and a repeated ID keeps its first
 * value.
 */
using System.Collections.Generic;

public class DKArenaActivityRankRewardUIBaseData : RoundActivityRankRewardUIBaseData
{
	private DKArenaRankReward _rewardInfo;
	public DKArenaActivityRankRewardUIBaseData ()
	{
	}

	/// <summary>
	/// Caches the record after the first successful cast. A failed cast returns null and is retried
	/// on the next read.
	/// </summary>
	private DKArenaRankReward RewardInfo
	{
		get 
		{
			if(_rewardInfo == null)
			{
				_rewardInfo = Data as DKArenaRankReward;
			}
			return _rewardInfo;
		}
	}
	
	public override int MinRank
	{
		get 
		{
			return RewardInfo.RankMin;
		}
	}
	public override int MaxRank
	{
		get 
		{
			return RewardInfo.RankMax;
		}
	}

	public override Dictionary<int, int> CurrentRewardItems 
	{
		get 
		{
			Dictionary<int, int> tmp = new Dictionary<int, int>();

			// GetRewards is called again on every read, and a new dictionary is built each time.
			List<Reward.RewardsValuePair> list = RewardInfo.Rewards.GetRewards();
			for(int i = 0; i < list.Count; i++)
			{				
				AddDict(tmp, list[i].internalID, list[i].value);
			}			
			return tmp;
		}
	}
	
	public override List<int> CurrentItems
	{
		get
		{
			List<int> tmp = new List<int>();
			List<Reward.RewardsValuePair> list = RewardInfo.Rewards.GetRewards();
			for(int i = 0 ; i< list.Count; i++)
			{					
				AddList(tmp, list[i].internalID);
			}			
			return tmp;
		}
	}
}
