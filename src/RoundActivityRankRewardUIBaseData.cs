using System;
using System.Collections.Generic;


/// <summary>
/// Base for rank-reward rows. Subclasses map Data to MinRank, MaxRank and the reward collections.
/// Title formats the rank band, and AddDict and AddList filter entries as they are collected. The
/// base values are zero ranks and null collections.
/// </summary>
public class RoundActivityRankRewardUIBaseData
{
	
	
	public RoundActivityRankRewardUIBaseData ()
	{
		
	}
	
	public object Data{get;set;}
	
	public virtual int MinRank
	{
		get
		{
			return 0;
		}
	}
	
	public virtual int MaxRank
	{
		get
		{
			return 0;
		}
	}
	
	
	public string Title
	{
		get
		{
			string returnValue = string.Empty;
			// Example: MinRank 1 and MaxRank 1 give the single-rank text filled with 1.
			if(MinRank == MaxRank)
			{
				returnValue = string.Format(Utils.XLAT("event_rank_num"), 
				                            MinRank);
			}
			else
			{
				// Example: a band from 4 to 10. The empty string takes {0}, so {1} and {2} in the
				// localized text receive 4 and 10.
				returnValue = string.Format("{0}" + Utils.XLAT("event_ranks_between_num"),
				                            string.Empty,
				                            MinRank,
				                            MaxRank);
			}
			
			return returnValue;
		}
	}
	
	
	public virtual Dictionary<int, int>CurrentRewardItems
	{
		get
		{
			return null;
		}
	}
	public virtual List<int> CurrentItems
	{
		get
		{
			return null;
		}
	}
	
	/// <summary>
	/// Skips any key or value of zero or less. For a repeated key, the first value is kept and
	/// later ones are ignored.
	/// </summary>
	protected void AddDict(Dictionary<int, int> souces, int key, int value)
	{
		if(key <= 0 ||
		   value <= 0 )
		{
			return;
		}
		
		if(souces.ContainsKey(key))
		{
			return;
		}
		
		souces.Add(key, value);
	}

	/// <summary>
	/// Skips values of zero or less and any value already present, so the list keeps its first-seen
	/// order.
	/// </summary>
	protected void AddList(List<int> souces, int value)
	{
		if( value <= 0 )
		{
			return;
		}
		
		if(souces.Contains(value))
		{
			return;
		}		
		souces.Add(value);
	}
}
