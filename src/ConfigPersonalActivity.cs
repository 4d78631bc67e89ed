/*
 * Loads the personal activity reward table and keeps its open rows in a list sorted by internalId.
 * The page and window lookups below all index into that list. GetCurrentRewardByStrongholderLevel
 * splits the list into pages of four and finds the page the player's stronghold level has reached.
 * GetCurrentRewards returns a window of rows that starts either after a given reward or at that
 * page. BuildDB must run before any lookup, because every method reads the dictionaries or the
 * list it fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//个人活动配置
public class ConfigPersonalActivity {
	private ConfigParse parse = new ConfigParse();
	private Dictionary<string, PersonalActivityReward> datas;
	private Dictionary<int, PersonalActivityReward> dicByUniqueId;
	private Dictionary<int, PersonalActivityReward> dicByMainInternalID;
	/// <summary>
	/// Only rows whose IsOpen is set, sorted ascending by internalId; BuildDB rebuilds it on every
	/// call.
	/// </summary>
	private List<PersonalActivityReward> list = new List<PersonalActivityReward> ();
	public ConfigPersonalActivity()
	{
	}
	public void BuildDB(object res)
	{
		parse.Parse<PersonalActivityReward,string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		list.Clear ();
		// Rows are added in dictionary order, so the Sort below is what fixes their order.
		foreach (int i in dicByUniqueId.Keys) {
			if(dicByUniqueId[i].IsOpen)list.Add(dicByUniqueId[i]);
		}
		list.Sort (Compare);
	}
	public List<PersonalActivityReward> GetToatalRewards()
	{
		// Returns the shared list itself, so any change a caller makes to it is seen by every
		// later lookup.
		return list;
	}
	private int Compare(PersonalActivityReward a,PersonalActivityReward b) 
	{
		return a.internalId.CompareTo(b.internalId);
	}

	public PersonalActivityReward GetData(int id)
	{
		if(dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}

	public PersonalActivityReward GetCurrentRewardByStrongholderLevel()
	{
		// Page size: the result is always the first row of a block of four rows.
		int row = 4;
		int index = -1;
		for (int i = 0; i < list.Count; i++) {
			if(list [i].StrongholdLevel > PlayerData.inst.CityData.mStronghold.mLevel)
			{
				index = i;
				break;
			}
		}
		// When no row is above the player's level, it returns the first row of the last four. With
		// fewer than four open rows it starts at zero, and an empty list gives null.
		if (index == -1) {//升过级了，显示最大级的，
			index = Mathf.Max(0, list.Count - row);
		} else {
			// Rounds down to the start of the page, e.g. a first higher row at index 6 gives page
			// 1 and returns list[4].
			int pageIndex = index/row;
			index = pageIndex*row;
		}
		if(index<list.Count){
			return list[index];
		}
		return null;
	}
	public PersonalActivityReward GetPreRewards(int level)
	{
		// Returns the row just before the first row whose StrongholdLevel equals level; a match at
		// index 0 or no match gives null.
		int index = -1;
		for (int i = 0; i < list.Count; i++) {
			if(list[i].StrongholdLevel == level)
			{
				index = i-1;
				break;
			}
		}
		if (index > -1 && index < list.Count) {
			return list[index];
		}
		return null;
	}
	public List<PersonalActivityReward> GetCurrentRewards(int interalId,int offset = 5)
	{
		int rewardCount = list.Count;
		// A reward that exists in the table but is not open has IndexOf -1, so the +1 below makes
		// the window start at 0.
		PersonalActivityReward reward = GetData(interalId);
		bool hasdata = false;
		if (null != reward) {
			hasdata = true;
		} 
		List<PersonalActivityReward> currents = new List<PersonalActivityReward> ();
		int index = 0;

		if (null == reward) {
			reward = GetCurrentRewardByStrongholderLevel ();
		} 
		if (null != reward) {
			index = list.IndexOf (reward);
		}
		// When a reward was found the window starts after it; otherwise it starts at the page
		// start from GetCurrentRewardByStrongholderLevel.
		index = hasdata?(index+1):index;
		int end = index + offset;

		if (end > list.Count) {
			for(int i = index;i<list.Count;i++)
			{
				currents.Add(list[i]);
			}
			return currents;
		}
			int lastIndex = end - 1;

			// Slides the window forward while its last row is already within the player's level,
			// reusing that last row as the new first row. With 12 rows, offset 5 and start 0: if
			// rows 4 and 8 are both reached, end becomes 13, is clamped to 12, and rows 7 to 11
			// are returned.
			while (list[lastIndex].StrongholdLevel <= PlayerData.inst.CityData.mStronghold.mLevel) {//防止因为强化领导人等级上升而导致显示错误
				index = lastIndex;
				end = index + offset;
				if(end > list.Count)
				{
					end = list.Count;
					index = end - offset;
					index = index < 0?0:index;
					break;
				}
				lastIndex = end - 1;
			}
			for(int i = index;i<end;i++)
			{
				currents.Add(list[i]);
			}
		return currents;
	}

	public PersonalActivityReward GetData(string id)
	{
		if(datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
	public PersonalActivityReward GetDataByMainInternalID(int internalID)
	{
		return null;
	}

	public PersonalActivityReward GetCurrentStepReward(int id,int lev)
	{
		return null;
	}
	private Dictionary<string, PersonalActivityReward> rewardInfoMap;
	public PersonalActivityReward GetDataByID(string id)
	{
		if (rewardInfoMap == null) {
			rewardInfoMap = new Dictionary<string, PersonalActivityReward>();
			foreach (KeyValuePair<int, PersonalActivityReward> data in dicByUniqueId) {
				rewardInfoMap.Add(data.Value.ID, data.Value);
			}
		}
		return rewardInfoMap[id];
	}
}
