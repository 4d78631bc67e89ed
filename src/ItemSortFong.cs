/*
 * Sort strategies for inventory items, fetched by type from a lazily filled static dictionary.
 */
using UnityEngine;
using DB;
using System.Collections.Generic;

/// <summary>
/// 铁匠铺
/// </summary>
public class BlackSmitItemSort : IItemSort
{
    /// <summary>
    /// Returns 0 for every pair, so all items compare as equal.
    /// </summary>
    public int Sort(InventoryItemData item1, InventoryItemData item2)
    {
        return 0;
    }
}
public class ItemSortFactorty
{
    public enum ItemSortType
    {
      BlackSmit,
    }
    public static  Dictionary<ItemSortType, IItemSort> itemSortDict;

    /// <summary>
    /// The dictionary is built on the first call, and the same instances are returned after that.
    /// </summary>
    public static  Dictionary<ItemSortType, IItemSort> GetItemSortDict()
    {
        if (itemSortDict == null)
        {
            itemSortDict = new Dictionary<ItemSortType, IItemSort>();
            itemSortDict.Add(ItemSortType.BlackSmit, new BlackSmitItemSort());
         }
        return itemSortDict;
    }

    public static IItemSort GetItemSort(ItemSortType sortType)
    {
        // A type missing from the dictionary throws KeyNotFoundException. BlackSmit is the only
        // entry.
        return GetItemSortDict()[sortType];
    }
}
