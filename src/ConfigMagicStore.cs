/*
 * Holds magic store rows (reward item and value, cost item and value, refresh group and weight)
 * parsed into maps by ID and by internal id. GetAllCostItems gathers the distinct cost items
 * across all rows, orders them by item Priority, and caches the resulting internal ids. Clear sets
 * the maps to null, so GetData needs BuildDB to run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicStoreInfo
{
	public int internalId;
	[Config(Name = "id")]
    public string ID;
    [Config(Name = "refresh_group")]
    public string RefreshGroup;
    [Config(Name = "reward_item")]
    public int RewardItemId;
    [Config(Name = "rewards_value")]
    public int RewardValue;
    [Config(Name = "cost_item")]
    public int CostItemId;
    [Config(Name = "cost_value")]
    public int CostValue;
    [Config(Name = "refresh_weight")]
    public int RefreshWeight;
}

public class ConfigMagicStore : MonoBehaviour
{
    Dictionary<string, MagicStoreInfo> datas;
    Dictionary<int, MagicStoreInfo> dicByUniqueId;
	List<int> _costItems;
	ConfigParse parse = new ConfigParse ();
    
    public void BuildDB(object res)
    {
        parse.Parse<MagicStoreInfo, string>(res as Hashtable, "ID", out  datas, out dicByUniqueId);
    }
	
	/// <summary>
	/// 获取所有的消费道具
	/// </summary>
	/// <returns>The all cost items.</returns>
	public List<int> GetAllCostItems()
	{
		// The cache is filled on the first call and kept for the life of the object. Neither
		// BuildDB nor Clear resets it.
		if(null == _costItems)
		{
			_costItems = new List<int>();
			List<ItemStaticInfo> list = new List<ItemStaticInfo>();
			Dictionary<string, MagicStoreInfo>.ValueCollection.Enumerator v = datas.Values.GetEnumerator();
			while(v.MoveNext())
			{
				// Rows whose cost item id is 0 or negative contribute nothing.
				if(null != v.Current && v.Current.CostItemId > 0)
				{
					ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(v.Current.CostItemId);
					// Collects each item once, even when several rows share a cost item.
					if(!list.Contains(item))
					{
						list.Add(item);
					}
				}
			}
			list.Sort(SortDelegate);
			for(int i=0;i<list.Count;i++)
			{
				// Only internal ids are kept, in ascending Priority order.
				_costItems.Add(list[i].internalId);
			}
		}
		return _costItems;
	}
	
	private int SortDelegate(ItemStaticInfo a, ItemStaticInfo b)
	{
		return a.Priority.CompareTo(b.Priority);
	}
    
    public MagicStoreInfo GetData(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }

    public MagicStoreInfo GetData(int internalId)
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
