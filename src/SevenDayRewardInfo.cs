/*
 * One row of the seven-day reward table: a day, its reward and up to four sale slots, each with
 * item id, max count, price and discount. The first time each lazy property is read, it folds the
 * slot fields into a table keyed by item id and caches it, so later changes to the slot fields are
 * not reflected. Slots with a non-positive item id or value are left out of each table.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 7天签到活动奖励表：SevenDayRewards.csv
/// </summary>
public class SevenDayRewardInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "day")]
    public int Day;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;
    [Config(Name = "shop_item_1")]
    public int SaleItem1;
    [Config(Name = "shop_item_max_1")]
    public int SaleItem1MaxCount;
    [Config(Name = "shop_item_price_1")]
    public int SaleItem1Price;
    [Config(Name = "shop_item_discount_1")]
    public float SaleItem1Discount;
    [Config(Name = "shop_item_2")]
    public int SaleItem2;
    [Config(Name = "shop_item_max_2")]
    public int SaleItem2MaxCount;
    [Config(Name = "shop_item_price_2")]
    public int SaleItem2Price;
    [Config(Name = "shop_item_discount_2")]
    public float SaleItem2Discount;
    [Config(Name = "shop_item_3")]
    public int SaleItem3;
    [Config(Name = "shop_item_max_3")]
    public int SaleItem3MaxCount;
    [Config(Name = "shop_item_price_3")]
    public int SaleItem3Price;
    [Config(Name = "shop_item_discount_3")]
    public float SaleItem3Discount;
    [Config(Name = "shop_item_4")]
    public int SaleItem4;
    [Config(Name = "shop_item_max_4")]
    public int SaleItem4MaxCount;
    [Config(Name = "shop_item_price_4")]
    public int SaleItem4Price;
    [Config(Name = "shop_item_discount_4")]
    public float SaleItem4Discount;

    private Dictionary<int, int> _saleItems;
    /// <summary>
    /// Maps item id to max purchase count. For example, slots (101, 3), (0, 5), (102, 0) and (101,
    /// 9) give {101: 3}. Slot 2 has no item, slot 3 has no count, and the repeated 101 keeps its
    /// first value.
    /// </summary>
    public Dictionary<int, int> SaleItems
    {
        get
        {
            if (_saleItems == null)
            {
                _saleItems = new Dictionary<int, int>();
                AddItem(_saleItems, SaleItem1, SaleItem1MaxCount);
                AddItem(_saleItems, SaleItem2, SaleItem2MaxCount);
                AddItem(_saleItems, SaleItem3, SaleItem3MaxCount);
                AddItem(_saleItems, SaleItem4, SaleItem4MaxCount);
            }
            return _saleItems;
        }
    }

    private Dictionary<int, int> _prices;
    /// <summary>
    /// Maps item id to price, filtered the same way as SaleItems, so an item with a zero price is
    /// absent here even if it has a count.
    /// </summary>
    public Dictionary<int, int> Prices
    {
        get
        {
            if (_prices == null)
            {
                _prices = new Dictionary<int, int>();
                AddItem(_prices, SaleItem1, SaleItem1Price);
                AddItem(_prices, SaleItem2, SaleItem2Price);
                AddItem(_prices, SaleItem3, SaleItem3Price);
                AddItem(_prices, SaleItem4, SaleItem4Price);
            }
            return _prices;
        }
    }

    private List<int> _salelist;
    /// <summary>
    /// Lists item ids in slot order, including only slots whose id and price are positive. Unlike
    /// the dictionaries, it keeps a repeated id twice.
    /// </summary>
    public List<int> SaleItemList
    {
        get
        {
            if (_salelist == null)
            {
                _salelist = new List<int>();
                AddItem(_salelist, SaleItem1, SaleItem1Price);
                AddItem(_salelist, SaleItem2, SaleItem2Price);
                AddItem(_salelist, SaleItem3, SaleItem3Price);
                AddItem(_salelist, SaleItem4, SaleItem4Price);
            }
            return _salelist;
        }
    }

    private Dictionary<int, float> _discounts;
    /// <summary>
    /// Maps item id to discount, skipping slots whose discount is zero or below.
    /// </summary>
    public Dictionary<int, float> Discounts
    {
        get
        {
            if (_discounts == null)
            {
                _discounts = new Dictionary<int, float>();
                AddDiscount(_discounts, SaleItem1, SaleItem1Discount);
                AddDiscount(_discounts, SaleItem2, SaleItem2Discount);
                AddDiscount(_discounts, SaleItem3, SaleItem3Discount);
                AddDiscount(_discounts, SaleItem4, SaleItem4Discount);
            }
            return _discounts;
        }
    }

    /// <summary>
    /// This and the dictionary AddItem share one rule: skip non-positive ids or values, and on a
    /// duplicate id keep the first entry instead of throwing.
    /// </summary>
    private void AddDiscount(Dictionary<int, float> saleItems, int itemId, float value)
    {
        if (itemId <= 0 || value <= 0f)
        {
            return;
        }

        if (!saleItems.ContainsKey(itemId))
        {
            saleItems.Add(itemId, value);
        }
    }

    private void AddItem(Dictionary<int, int> saleItems, int itemId, int value)
    {
        if (itemId <= 0 || value <= 0)
        {
            return;
        }

        if (!saleItems.ContainsKey(itemId))
        {
            saleItems.Add(itemId, value);
        }
    }

    /// <summary>
    /// The list variant uses the same filter but has no duplicate check.
    /// </summary>
    private void AddItem(List<int> saleItems, int itemId, int value)
    {
        if (itemId <= 0 || value <= 0)
        {
            return;
        }

        saleItems.Add(itemId);
    }
}
