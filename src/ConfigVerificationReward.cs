/*
 * Parses verification reward rows keyed by their "ID" column into a string-keyed map and an
 * internal-ID map, then aggregates reward lists across all rows. Both aggregate methods walk every
 * row and skip rows with no Rewards. Clear nulls both maps, after which GetItem(int) returns null,
 * while the string lookups and Contains need BuildDB to have run again.
 */
using System.Collections.Generic;

public class ConfigVerificationReward
{
	public Dictionary<string, VerificationRewardInfo> datas = null;
	private Dictionary<int, VerificationRewardInfo> dicByUniqueId = null;

	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<VerificationRewardInfo, string>(res as System.Collections.Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public Dictionary<int, int> GetTotalRewards()
	{
		// Maps reward internal ID to total value; e.g. rows giving item 7 with value 2 and item 7
		// with value 3 yield {7: 5}.
		Dictionary<int, int> temp = new Dictionary<int, int>();
		var etr = datas.Values.GetEnumerator();
		while (etr.MoveNext()) 
		{
			if (etr.Current.Rewards == null)
				continue;
			List<Reward.RewardsValuePair> list = etr.Current.Rewards.GetRewards();
			for (int i=0;i<list.Count;i++) 
			{
				// Reward rows naming the same internal ID are summed into one total.
				temp[list[i].internalID] = (temp.ContainsKey(list[i].internalID) ? temp[list[i].internalID] : 0) + list[i].value;
			}
		}
		return temp;
	}

	public List<int> GetTotalItems()
	{
		// Keeps one entry per reward pair, duplicates included, sorted ascending; e.g. rewards for
		// items 9, 3 and 9 give [3, 9, 9].
		List<int> temp = new List<int>();
		var etr = datas.Values.GetEnumerator();
		while (etr.MoveNext()) 
		{
			if (etr.Current.Rewards == null)
				continue;
			List<Reward.RewardsValuePair> list = etr.Current.Rewards.GetRewards();
			for (int i=0;i<list.Count;i++) 
			{
				temp.Add(list[i].internalID);
			}
		}
		temp.Sort();
		return temp;
	}

	public void Clear()
    {
        if(datas != null)
        {
            datas.Clear();
            datas = null;
        }
        if(dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }

    public bool Contains(int internalId)
    {
        return dicByUniqueId.ContainsKey(internalId);
    }

    public bool Contains(string id)
    {
        return datas.ContainsKey(id);
    }

    public VerificationRewardInfo GetItem(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public VerificationRewardInfo GetItem(string id)
    {
        if (datas.ContainsKey(id))
            return datas[id];
        return null;
    }
}
