/*
 * Loads the shop table and indexes each product three ways: by string id, by internal id, and by
 * the internal id of the item it sells. BuildDB builds the third index from the second and keeps
 * only rows with Value 1 in it. GetOneItemPrice reads prices through that index, reaching it from
 * a string item id via the item table. Clear empties all three indexes but keeps the dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;
/// <summary>
/// 商品表：Shop.csv
/// </summary>
public class ConfigShop
{
    Dictionary<string, ShopStaticInfo> _shopStaticDatas;
    Dictionary<int, ShopStaticInfo> _internalId2StatiDatas;
    Dictionary<int, ShopStaticInfo> _itemId2StatiDatas;
    ConfigParse parse = new ConfigParse();
    public ConfigShop()
    {
    }

    public void BuildDB(object res)
    {
        // A missing or non-Hashtable resource is logged and BuildDB stops, so no index is rebuilt.
        Hashtable resTable = res as Hashtable;
        if(resTable == null)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
            return;
        }
        parse.Parse<ShopStaticInfo, string>(resTable,"ID", out _shopStaticDatas,
            out _internalId2StatiDatas);

        _itemId2StatiDatas = new Dictionary<int, ShopStaticInfo>();
        foreach (var item in _internalId2StatiDatas.Values)
        {
            // Only rows with Value 1 are indexed, and the first one met for an item wins. For
            // example, rows for item 5 with Value 1 and Value 10 leave one entry pointing at the
            // Value 1 row.
            if (item.Value == 1 && !_itemId2StatiDatas.ContainsKey(item.Item_InternalId))
            {
                _itemId2StatiDatas.Add(item.Item_InternalId, item);
            }
        }

    }

    public Dictionary<string, ShopStaticInfo> GetTotalShopStaticDatas()
    {
        return _shopStaticDatas;
    }

    public ShopStaticInfo GetShopDataByInternalId(int internalId)
    {
        if(_internalId2StatiDatas.ContainsKey(internalId))
        {
            return _internalId2StatiDatas[internalId];
        }
        return null;
    }

    public ShopStaticInfo GetShopData(string id)
    {
        if (_shopStaticDatas.ContainsKey(id))
        {
            return _shopStaticDatas[id];
        }
        return null;
    }

    public ShopStaticInfo GetShopInfoByItemInternalId(int itemId)
    {
        if (_itemId2StatiDatas.ContainsKey(itemId))
        {
            return _itemId2StatiDatas[itemId];
        }
        return null;
    }

    /// <summary>
    /// 获得单个道具的价格
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public int GetOneItemPrice(string itemId)
    {
        // An unknown item id falls through to a price of 0.
        var itemdata = ConfigManager.inst.DB_Items.GetItem(itemId);
        if(itemdata!=null)
        {            
            return GetOneItemPrice(itemdata.internalId);
        }
        return 0;
    }

    /// <summary>
    /// 获得单个道具的价格
    /// </summary>
    /// <param name="itemInternalId"></param>
    /// <returns></returns>
    public int GetOneItemPrice(int itemInternalId)
    {
        // An item with no Value 1 shop row gets price 0, so 0 does not tell a free item from an
        // unlisted one.
        var data = GetShopInfoByItemInternalId(itemInternalId);
        if(data!=null)
        {
            return data.Price;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The indexes stay allocated, so lookups after Clear find nothing and return null.
    /// </summary>
    public void Clear()
    {
        if(_shopStaticDatas!=null)
        {
            _shopStaticDatas.Clear();
        }

        if(_internalId2StatiDatas !=null)
        {
            _internalId2StatiDatas.Clear();
        }

        if (_itemId2StatiDatas != null)
        {
            _itemId2StatiDatas.Clear();
        }
    }
}
