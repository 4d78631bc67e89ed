/*
 * Maps each disband item to the reward item and per-unit value it yields. GetAllDisbandItems
 * filters rows by category and by whether the player's bag holds the item, and returns the items
 * ordered by Priority. It also fills _itemId2MagicSelter, which GetDataByDisbandItemId,
 * GetRewardItem and GetRewardCount read. Those methods only work for items that an earlier
 * GetAllDisbandItems call recorded; any other item throws KeyNotFoundException.
 * GetDisbandItemFromRewardItem reads the parsed rows directly, so it works right after BuildDB.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicSelterInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
    [Config(Name = "disband_item")]
	public int DisbandItemId;
    [Config(Name = "reward_item")]
    public int RewardItemId;
	[Config(Name = "rewards_value")]
	public int Value;
	[Config(Name = "category")]
	public int Category;
}

public class ConfigMagicSelter
{
    Dictionary<string, MagicSelterInfo> datas;
    Dictionary<int, MagicSelterInfo> dicByUniqueId;
	/// <summary>
	/// Replaced with a new list on every GetAllDisbandItems call.
	/// </summary>
	List<ItemStaticInfo> _allItems;
	/// <summary>
	/// Maps an item internal id to a row internal id. It grows across calls, and the first row
	/// recorded for an item is kept.
	/// </summary>
	Dictionary<int , int> _itemId2MagicSelter = new Dictionary<int, int>();
	ConfigParse parse = new ConfigParse ();

	/// <summary>
	/// 获取所有的分解道具
	/// </summary>
	/// <returns>The all disband items.</returns>
	public List<ItemStaticInfo> GetAllDisbandItems(int category = 0)
	{
		// A category of 0 or less applies no category filter.
		_allItems = new List<ItemStaticInfo>();
		var v = datas.Values.GetEnumerator();
		while(v.MoveNext())
		{
			if(null == v.Current)
			{
				continue;
			}
			if(category > 0 && category != v.Current.Category)
			{
				continue;
			}
			var item = ConfigManager.inst.DB_Items.GetItem(v.Current.DisbandItemId);
			// An item is listed only if DB_Items knows it and the bag holds at least one.
			if(null != item && ItemBag.Instance.GetItemCount(v.Current.DisbandItemId) > 0)
			{
				_allItems.Add(item);
				if(!_itemId2MagicSelter.ContainsKey(item.internalId))
				{
					_itemId2MagicSelter.Add(item.internalId,v.Current.internalId);
				}
			}
		}
		_allItems.Sort(SortDelegate);
		return _allItems;
	}

    /// <summary>
    /// 获取所有可以分解出指定物品的道具（回收道具变回收物品）
    /// </summary>
    /// <param name="rewardId"></param>
    /// <returns></returns>
    public List<int> GetDisbandItemFromRewardItem(int rewardId)
    {
        // Reverse lookup that collects every disband item whose reward item matches rewardId, in
        // dictionary order and possibly with repeats.
        List<int> disbandableItems = new List<int>();
        var v = datas.Values.GetEnumerator();
		while(v.MoveNext())
		{
			if(null != v.Current && v.Current.RewardItemId == rewardId)
			{
				disbandableItems.Add(v.Current.DisbandItemId);
			}
		}
        return disbandableItems;
    }

	/// <summary>
	/// 获取既得的物品道具
	/// </summary>
	/// <returns>The reward item.</returns>
	/// <param name="disbandItemtId">Disband item identifier.</param>
	public ItemStaticInfo GetRewardItem(int disbandItemtId)
	{
		// A null row from GetDataByDisbandItemId would throw on RewardItemId.
		MagicSelterInfo info = GetDataByDisbandItemId(disbandItemtId);
		return ConfigManager.inst.DB_Items.GetItem(info.RewardItemId);
	}

	/// <summary>
	/// 获取既得分解道具数量
	/// </summary>
	/// <returns>The reward count.</returns>
	/// <param name="disbandItemtId">Disband item identifier.</param>
	/// <param name="count">Count.</param>
	public int GetRewardCount(int disbandItemtId, int count)
	{
        // A count of zero or below gives 0 without any lookup. Otherwise the result is Value times
        // count; for example, Value 5 and count 3 give 15.
        if (count <= 0)
        {
            return 0;
        }
        MagicSelterInfo info = GetDataByDisbandItemId(disbandItemtId);
        return info.Value * count;
	}

	public MagicSelterInfo GetDataByDisbandItemId(int disbandItemtId)
	{
		// Throws if GetAllDisbandItems has not recorded this item.
		int internalId = _itemId2MagicSelter[disbandItemtId];
		MagicSelterInfo info = GetData (internalId);
		return info;
	}
	
	/// <summary>
	/// 对道具进行排序函数
	/// </summary>
	/// <returns>The delegate.</returns>
	/// <param name="a">The first item.</param>
	/// <param name="b">The second item.</param>
	private int SortDelegate(ItemStaticInfo a, ItemStaticInfo b)
	{
		// Orders items by ascending Priority.
		return a.Priority.CompareTo(b.Priority);
	}

    public void BuildDB(object res)
    {
        parse.Parse<MagicSelterInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    public MagicSelterInfo GetData(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }

    public MagicSelterInfo GetData(int internalId)
    {
        if (dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }
}
