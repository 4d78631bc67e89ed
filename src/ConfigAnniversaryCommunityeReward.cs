/*
 * Community reward config table indexed by id and by internalId. GetAnnCommunityRewardList returns
 * every row ordered by internalId for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ConfigAnniversaryCommunityeReward
{
	private Dictionary<string, AnniversaryCommunityRewardInfo> m_DataByID;
	private Dictionary<int, AnniversaryCommunityRewardInfo> m_DataByInternalID;

	public void BuildDB(object result)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<AnniversaryCommunityRewardInfo, string>(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
	}

	public AnniversaryCommunityRewardInfo Get(string id)
	{
		AnniversaryCommunityRewardInfo info;
		m_DataByID.TryGetValue(id, out info);
		return info;
	}

	public AnniversaryCommunityRewardInfo Get(int internalId)
	{
		AnniversaryCommunityRewardInfo info;
		m_DataByInternalID.TryGetValue(internalId, out info);
		return info;
	}

	public List<AnniversaryCommunityRewardInfo> GetAnnCommunityRewardList()
	{
		List<AnniversaryCommunityRewardInfo> rewardList = new List<AnniversaryCommunityRewardInfo>();
		if (m_DataByID != null && m_DataByID.Count > 0)
		{
			var itr = m_DataByID.GetEnumerator ();
			while (itr.MoveNext ()) {
				rewardList.Add (itr.Current.Value);
			}
		}
		// Sorting gives a stable display order regardless of dictionary order. With no data, the
		// result is an empty list, not null.
		rewardList.Sort (Compare);
		return rewardList;
	}

	int Compare(AnniversaryCommunityRewardInfo x, AnniversaryCommunityRewardInfo y)
	{
		// Math.Sign reduces the difference to -1, 0 or 1; for example, ids 7 and 3 give 1.
		return Math.Sign(x.internalId - y.internalId);
	}

	public void Clear()
	{
		if (m_DataByID != null)
		{
			m_DataByID.Clear ();
			m_DataByID = null;
		}
		if (m_DataByInternalID != null)
		{
			m_DataByInternalID.Clear ();
			m_DataByInternalID = null;
		}
	}
}
