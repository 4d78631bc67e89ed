/*
 * Builds the symbol pool for a five-reel slot machine from the jackpot table and generates the
 * reel strips. BuildDB keeps one row per distinct non-zero reward id, pads the pool with
 * placeholder rows whose reward is -1, and sorts it. GetJackpotFakeData fills each reel with
 * random symbols from the pool. GetJackpotData then appends one result symbol to each reel, chosen
 * by outcome type. Both methods reuse the jackpotData list, and both need BuildDB to have filled
 * the pool first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigCasinoJackpot
{
	private int jackpotSlotCount = 5;

	/// <summary>
	/// Drawn once when the object is created, so the base reel length stays fixed for the object's
	/// lifetime.
	/// </summary>
	private int itemEachSlotCount = NGUITools.RandomRange(20, 25);

	public int JackpotSlotCount
	{
		get
		{
			return jackpotSlotCount;
		}
	}

	public int ItemEachSlotCount
	{
		get
		{
			return itemEachSlotCount;
		}
	}

	public int CostCoins2Play
	{
		get
		{
			var cost = ConfigManager.inst.DB_GameConfig.GetData("jackpot_cost_gold");
			if (cost != null)
			{
				return cost.ValueInt;
			}
			return 0;
		}
	}

	public int CostProps2Play
	{
		get
		{
			return 1;
		}
	}

	Dictionary<string, CasinoJackpotInfo> datas;
	Dictionary<int, CasinoJackpotInfo> dicByUniqueId;

	private List<CasinoJackpotInfo> jackpotInfoList = new List<CasinoJackpotInfo>();

	public void BuildDB(object res)
	{
		var parse = new ConfigParse();
		parse.Parse<CasinoJackpotInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);

		var itor = datas.Values.GetEnumerator();
		while (itor.MoveNext())
		{
			if (itor.Current == null)
			{
				continue;
			}
			if (!System.String.IsNullOrEmpty(itor.Current.id))
			{
				if (itor.Current.rewardId != 0)
				{
					// Keeps the first row found for each reward id; later rows with the same
					// reward are skipped.
					if (jackpotInfoList.Find(x => x.rewardId == itor.Current.rewardId) == null)
					{
						jackpotInfoList.Add(itor.Current);
					}
				}
			}
		}
		// For example, 20 distinct rewards give ceil(1.05) = 2 placeholders, and 10 rewards give
		// ceil(0.53) = 1.
		var anonymousCount = Mathf.CeilToInt((float)jackpotInfoList.Count * 0.05263158f);
		for (int i = 0; i < anonymousCount; i++)
		{
			var temp = new CasinoJackpotInfo();
			// The id "0" sorts placeholders first and lets SortByID parse them.
			temp.id = "0";
			temp.rewardId = -1;
			jackpotInfoList.Add(temp);
		}
		jackpotInfoList.Sort(SortByID);
	}

	public List<CasinoJackpotInfo> GetCasinoJackpotInfoList()
	{
		return jackpotInfoList;
	}

	public int SortByID(CasinoJackpotInfo a, CasinoJackpotInfo b)
	{
		return int.Parse(a.id).CompareTo(int.Parse(b.id));
	}



	List<KeyValuePair<int, List<int>>> jackpotData = new List<KeyValuePair<int,List<int>>>();

	public List<KeyValuePair<int, List<int>>> JackpotData
	{
		get
		{
			return jackpotData;
		}
	}

	public List<KeyValuePair<int, List<int>>> GetJackpotFakeData()
	{
		jackpotData.Clear();

		for (int i = 0; i < jackpotSlotCount; ++i)
		{
			var tempList = new List<int>();
			// Reel i gets itemEachSlotCount + i symbols; a base of 22 gives reels of 22, 23, 24,
			// 25 and 26.
			for (int j = 0; j < itemEachSlotCount + i; ++j)
			{
				tempList.Add(jackpotInfoList[NGUITools.RandomRange(0, jackpotInfoList.Count - 1)].rewardId);
			}
			jackpotData.Add(new KeyValuePair<int, List<int>>(i, tempList));
		}
		return jackpotData;
	}


	/// <summary>
	/// 获得返回数组
	/// type
	/// 0:无中奖结果
	/// 1:三个转盘中奖
	/// 2:五个全中奖
	/// 3:五个转盘都为winRewardId, 为0时填-1
	/// </summary>
	/// <returns>The jackpot data.</returns>
	/// <param name="type">Type.</param>
	/// <param name="winRewardId">Win reward identifier.</param>
	public List<KeyValuePair<int, List<int>>> GetJackpotData(int type, int winRewardId = 0)
	{
		// Holds the final symbol for each reel. indexCount lists the reel positions that are not
		// filled yet.
		var winList = new List<int>
     	{
			0x00,
			0x00,
			0x00,
			0x00,
			0x00
		};
		var indexCount = new List<int>
        {
			0,
			1,
			2,
			3,
			4
		};
		var res = GetJackpotFakeData();
		var list = new List<CasinoJackpotInfo>(jackpotInfoList.ToArray());

        // Taking the winning reward out of the pool keeps it from showing up as a filler symbol in
        // cases 0 and 1.
        if (winRewardId != 0)
        {
            //剔除
            var winInfo = list.Find(x => x.rewardId == winRewardId);
            if (winInfo != null)
            {
                list.Remove(winInfo);
            }
        }
        for (int i = 0; i < jackpotSlotCount; ++i)
		{
			// Choosing a random unfilled position and then removing it fills every reel exactly
			// once, in random order.
			var index = NGUITools.RandomRange(0, indexCount.Count - 1);
			switch (type)
			{
				//检查去重 不能有3格一样数度以上的值
				case 0:

					//id
					var itemIndex = NGUITools.RandomRange(0, list.Count - 1);
					var rewardId = list[itemIndex].rewardId;
					//一轮中
					var eqList = winList.FindAll(x => x == rewardId);
					// A symbol that already appears twice is rejected, so no reward lands on three
					// reels. The rejected row leaves the pool, and i-- repeats the iteration.
					if (eqList != null && eqList.Count < 2 || eqList == null)
					{
						winList[indexCount[index]] = rewardId;
						indexCount.RemoveAt(index);
					}
					else
					{
						list.RemoveAt(itemIndex);
						i--;
						continue;
					}
					break;

				case 1:
					// The first three iterations write the winning reward and the last two write
					// random pool symbols. Because the positions are random, the three winners
					// land on random reels.
					if (i <= 2)
					{
						winList[indexCount[index]] = winRewardId;
					}
					else
					{
						winList[indexCount[index]] = list[NGUITools.RandomRange(0, list.Count - 1)].rewardId;
					}
					indexCount.RemoveAt(index);
					break;

				case 2:
					winList[indexCount[index]] = winRewardId;
					indexCount.RemoveAt(index);
					break;

				case 3:
					// A winRewardId of 0 becomes -1, so all five reels show the placeholder
					// symbol.
					winRewardId = winRewardId == 0 ? -1 : winRewardId;
					winList[indexCount[index]] = winRewardId;
					indexCount.RemoveAt(index);
					break;
			}
		}

		// Appends each reel's result as the last entry of its strip. Removing and re-adding the
		// pair changes the list order, so the list is sorted by reel index afterwards.
		for (int i = 0; i != jackpotSlotCount; ++i)
		{
			var item = res.Find(x => x.Key == i);
			var temp = item.Value;
			temp.Add(winList[i]);
			res.Remove(item);
			res.Add(new KeyValuePair<int, List<int>>(i, temp));
		}
		res.Sort(delegate(KeyValuePair<int, List<int>> a, KeyValuePair<int, List<int>> b) { return a.Key.CompareTo(b.Key); });
		return res;
	}
}
