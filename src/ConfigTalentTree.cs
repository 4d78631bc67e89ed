/*
 * Loads talent rows through the shared parser into two lookups, one keyed by string ID and one by
 * internal id, then places every row in a three-dimensional array indexed by tree, tier and row.
 * BuildDB must run before the position and tree queries, because it sets the array and its sizes.
 * Clear drops the lookups and the array but leaves the three counts as they were.
 */
using System.Collections.Generic;
using System.Collections;

public class ConfigTalentTree
{
	Dictionary<string, TalentTreeInfo> datas;
	Dictionary<int, TalentTreeInfo> dicByUniqueId;

	ConfigParse parse = new ConfigParse ();
	
	public ConfigTalentTree ()
	{
	}

	private TalentTreeInfo[,,] _talentTrees;
	public TalentTreeInfo[,,] talentTrees
	{
		get
		{
			return _talentTrees;
		}
	}

	public int treeCount
	{
		get;
		private set;
	}

	public int tierCount
	{
		get;
		private set;
	}

	public int rowCount
	{
		get;
		private set;
	}

	public void BuildDB(object res)
	{
		// Assigns both out dictionaries. datas is keyed by the "ID" column and dicByUniqueId by
		// internal id.
		parse.Parse<TalentTreeInfo, string> (res as Hashtable, "ID", out datas, out dicByUniqueId);

		// Get tree num
		foreach (var talentTree in datas.Values)
		{
			// Get tree count
			if (talentTree.tree > treeCount)
			{
				treeCount = talentTree.tree;
			}

			// Get tier count
			if (talentTree.tier > tierCount)
			{
				tierCount = talentTree.tier;
			}

			// Get row count
			if (talentTree.row > rowCount)
			{
				rowCount = talentTree.row;
			}
		}

		// Initial multi-dimmension array
		treeCount++;
		tierCount++;
		rowCount++;
		_talentTrees = new TalentTreeInfo[treeCount, tierCount, rowCount];
		
		// Create three dim array
		foreach (var talentTreeInfo in datas.Values)
		{
			// If two rows share a position, whichever comes later in enumeration order stays in
			// the cell.
			_talentTrees[talentTreeInfo.tree, talentTreeInfo.tier, talentTreeInfo.row] = talentTreeInfo;
		}
	}

	public void Clear()
	{
		if (datas != null)
		{
			datas.Clear();
			datas = null;
		}

		if(dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}

		_talentTrees = null;
	}

	// Get talent info by location
	public TalentTreeInfo GetTalentTreeInfoByPosition(int treeIndex, int tierIndex, int rowIndex)
	{
		// A position outside the array, or an empty cell, yields null instead of an exception.
		if (treeIndex >= 0 && treeIndex < treeCount && 
		    tierIndex >= 0 && tierIndex < tierCount &&
		    rowIndex >= 0 && rowIndex < rowCount)
		{
			return _talentTrees[treeIndex, tierIndex, rowIndex];
		}
		
		return null;
	}

	// Get talent info by internal ID
	public TalentTreeInfo GetTalentTreeInfo(int internalId)
	{
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId[internalId];
		}

		return null;		
	}

	public TalentTreeInfo GetTalentTreeInfo(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}

		return null;		
	}

	// Get talent by tree index
	public List<TalentTreeInfo> GetTalentsByTreeIndex(int treeIndex)
	{
		List<TalentTreeInfo> talentInfos = null;
		// An index past the last tree returns null. Otherwise the list runs tier by tier, with
		// rows in order inside each tier, and skips empty cells.
		if (treeIndex < treeCount)
		{
			talentInfos = new List<TalentTreeInfo>();
			for (var tierIndex = 0; tierIndex < tierCount; ++tierIndex)
			{
				for (var rowIndex = 0; rowIndex < rowCount; ++rowIndex)
				{
					if (_talentTrees[treeIndex, tierIndex, rowIndex] != null)
					{
						talentInfos.Add(_talentTrees[treeIndex, tierIndex, rowIndex]);
					}
				}
			}
		}
		return talentInfos;
	}
}
