/*
 * Holds the price for each successive store refresh. BuildDB reads rows whose IDs end in a number
 * and sorts them by that number. GetPrice then indexes the sorted list, repeating the last price
 * once the index passes the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NpcStoreRefreshPriceInfo
{
    /// <summary>
    /// Prefix that BuildDB strips from each ID to find the row's position.
    /// </summary>
    public const string REFRESH_PRICE_PRE = "npc_store_refresh_price_";
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;
    [ConfigAttribute(Name = "price")]
    public int price;
    public int index;
}

public class ConfigNpcStoreRefreshPrice
{
    List<NpcStoreRefreshPriceInfo> refreshPrices = new List<NpcStoreRefreshPriceInfo>();
    public ConfigNpcStoreRefreshPrice()
	{}
    public void BuildDB(object res)
    {
        Dictionary<string, NpcStoreRefreshPriceInfo> _NpcStoreRefreshPrice;
        Hashtable data = res as Hashtable;        
        ConfigParse parse = new ConfigParse();
        if (data == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }

        parse.Parse<NpcStoreRefreshPriceInfo, string>(data, "ID", out _NpcStoreRefreshPrice);

        var ie = _NpcStoreRefreshPrice.Values.GetEnumerator();

        while (ie.MoveNext())
        {
            string indexStr = ie.Current.ID;
            indexStr = indexStr.Replace(NpcStoreRefreshPriceInfo.REFRESH_PRICE_PRE, string.Empty);
            // Each ID must be the prefix plus an integer, such as "npc_store_refresh_price_3",
            // which gives index 3; otherwise int.Parse throws.
            ie.Current.index = int.Parse(indexStr);
            // The list is appended to, not replaced, so Clear should run before building again.
            refreshPrices.Add(ie.Current);
        }
        // Sorting by the parsed number gives numeric rather than text order, so 10 follows 9.
        refreshPrices.Sort((NpcStoreRefreshPriceInfo x, NpcStoreRefreshPriceInfo y) =>
        {
            return x.index.CompareTo(y.index);
        });
    }
    public int GetPrice(int index)
    {
        // index is a position in the sorted list, not the parsed suffix: with suffixes 1, 2 and 3,
        // GetPrice(0) returns the price for suffix 1 and GetPrice(7) returns the price for suffix
        // 3.
        if (index < refreshPrices.Count)
        {
            return refreshPrices[index].price;
        }
        else 
        {
            return refreshPrices[refreshPrices.Count - 1].price;
        }
    }
    public void Clear()
    {
        if (refreshPrices != null)
        {
            refreshPrices.Clear();
        }
    }
}
