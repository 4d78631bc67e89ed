/*
 * Describes alliance activity chests, where each row lists, for one alliance level, six score
 * thresholds and the chest value reached at each. The holder indexes rows by string ID and
 * internalId and finds a row by alliance level. A row then turns a score into the value of the
 * highest threshold met.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class AllianceActivityChestInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;

	[Config(Name = "alliance_level")]
	public int AllianceLevel;

	[Config(Name = "chest_id")]
	public int ChestId;
	
	[Config(Name = "req_score_1")]
	public int ReqScore1;
	
	[Config(Name = "chest_value_1")]
	public int ChestValue1;

	[Config(Name = "req_score_2")]
	public int ReqScore2;

	[Config(Name = "chest_value_2")]
	public int ChestValue2;

	[Config(Name = "req_score_3")]
	public int ReqScore3;

	[Config(Name = "chest_value_3")]
	public int ChestValue3;

	[Config(Name = "req_score_4")]
	public int ReqScore4;

	[Config(Name = "chest_value_4")]
	public int ChestValue4;

	[Config(Name = "req_score_5")]
	public int ReqScore5;

	[Config(Name = "chest_value_5")]
	public int ChestValue5;

	[Config(Name = "req_score_6")]
	public int ReqScore6;

	[Config(Name = "chest_value_6")]
	public int ChestValue6;

	/// <summary>
	/// Filled on first read and kept, so later changes to the ReqScore and ChestValue fields do not
	/// show in the arrays.
	/// </summary>
	private int[] _allRequireScore;
	
	private int[] _allChestValue;

	public int[] AllRequireScore
	{
		get
		{
			if (_allRequireScore == null)
			{
				_allRequireScore = new int[]{ ReqScore1, ReqScore2, ReqScore3, ReqScore4, ReqScore5, ReqScore6 };
			}
			return _allRequireScore;
		}
	}

	public int[] AllChestValue
	{
		get
		{
			if (_allChestValue == null)
			{
				_allChestValue = new int[]{ ChestValue1, ChestValue2, ChestValue3, ChestValue4, ChestValue5, ChestValue6 };
			}
			return _allChestValue;
		}
	}

	public int MaxRequireScore
	{
		get
		{
			// Takes ReqScore6 as the largest score, which holds only if the thresholds ascend.
			return AllRequireScore[AllRequireScore.Length - 1];
		}
	}

	/// <summary>
	/// Walks the thresholds in order, keeping the value of the last one met and stopping at the
	/// first one missed. Example: thresholds 100, 200, 300 and score 250 give ChestValue2, and a
	/// score under ReqScore1 gives 0.
	/// </summary>
	public int GetAllChestCanGet(int score)
	{
		int value = 0;
		for (int i = 0; i < AllRequireScore.Length; i++)
		{
			if (score >= AllRequireScore[i])
			{
				value = AllChestValue[i];
			}
			else
			{
				break;
			}
		}
		return value;
	}
}

public class ConfigAllianceActivityChest
{
	//所有的数据
	private Dictionary<string, AllianceActivityChestInfo> m_DataByUniqueID;

	//数据二级索引
	private Dictionary<int, AllianceActivityChestInfo> m_DataByInternalID;

	public ConfigAllianceActivityChest()
	{
	}

	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<AllianceActivityChestInfo, string>(res as Hashtable, "ID", out m_DataByUniqueID, out m_DataByInternalID);
	}

	/// <summary>
	/// Empties the dictionaries without nulling them, so lookups after Clear return null rather
	/// than throw.
	/// </summary>
	public void Clear()
	{
		if (null != m_DataByUniqueID)
		{
			m_DataByUniqueID.Clear();
		}
		
		if (null != m_DataByInternalID)
		{
			m_DataByInternalID.Clear();
		}
	}

	public AllianceActivityChestInfo GetData(int internalId)
	{
		if (m_DataByInternalID.ContainsKey(internalId))
		{
			return m_DataByInternalID[internalId];
		}
		return null;
	}

	/// <summary>
	/// Returns the first row in dictionary order with that level, or null.
	/// </summary>
	public AllianceActivityChestInfo GetDataByAllianceLevel(int allianceLevel)
	{
		foreach (var chest in m_DataByUniqueID.Values)
		{
			if (chest.AllianceLevel == allianceLevel)
			{
				return chest;
			}
		}
		return null;
	}

}
