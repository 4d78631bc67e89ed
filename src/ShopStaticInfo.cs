/*
 * Defines two shop record types. ShopInfo is a plain field holder whose content arrays are sized
 * by MAX_CONTENT_COUNT. ShopStaticInfo maps each column of the shop table through Config
 * attributes. It also holds string constants for location, category and currency values, plus
 * localisation keys built from the id.
 */
using System;
using UnityEngine;

public class ShopInfo
{
    /// <summary>
    /// Sizes both content arrays, so their valid indexes are 0 to 3.
    /// </summary>
    public const int MAX_CONTENT_COUNT = 4;
    public int internalId;
    public string ID;
    public ItemBag.ItemType Type;
    public string LOC_ID;
    public string LOC_Description_ID;
    public int Priority;
    public int Price;
    public int Essence;
    public double Value;
    public string Category;
    public string Location;
    public string Icon;
    public bool Visible;
    public bool Purchasable;
    public bool Usable;
    public bool Live_Ready;
    public int Hide_Until_Level;
    public int Usable_Until_Level;
    public string Requirement_ID_1;
    public int Loyalty;
    public string Buff_ID;
    public string Toast;
    public int[] content_id = new int[MAX_CONTENT_COUNT];
    public int[] contect_value = new int[MAX_CONTENT_COUNT];
}

/// <summary>
/// 商品表：Shop.csv
/// </summary>
public class ShopStaticInfo
{
    //location
    public const string LOCATION_SHOP = "shop";
    public const string LOCATION_ALLIANCE = "alliance";
    //Category
    public const string CATEGORY_COMBAT = "combat";
    public const string CATEGORY_RESOURCES = "resources";
    //currency
    public const string CURRENCY_GOLD = "gold";
    public const string CURRENCY_LOYALTY = "loyalty";

    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "itemid")]
    public int Item_InternalId;
    [Config(Name = "location")]
    public string Location;
    [Config(Name = "category")]
    public string Category;
    [Config(Name = "priority")]
    public int Priority;
    /// <summary>
    /// value
    /// 作用：目前只有资源会用到，表示该资源的数量；部分装备user能看到属性，玩家搜索时会再由服务器传属性。
    /// </summary>
    [Config(Name = "value")]
    public int Value;
    [Config(Name = "currency_type")]
    public string Currency_Buy_type;
    [Config(Name = "image")]
    public string Image;
    [Config(Name = "price")]
    public int Price;      
    [Config(Name = "sale_start_time",IsTimeSpan = true)]
    public long Sale_Start_Time;
    /// <summary>
    /// discount
    /// 作用：表示当非限时促销时出售商品的价钱打折，如果为-1，就没有打折
    /// </summary>
    [Config(Name = "discount")]
    public float DisCount;
    /// <summary>
    /// discount_in_limit_time
    /// 作用：表示当进入限时促销时出售商品的价钱打折，否则为-1
    /// </summary>
    [Config(Name = "discount_in_limit_time")]
    public float Discount_In_Limit_Time;
    /// <summary>
    /// These two bound a time window, read as time spans like the other IsTimeSpan columns.
    /// </summary>
    [Config(Name = "limit_discount_start_time", IsTimeSpan = true)]
    public long Limit_Discount_Start_Time;
    [Config(Name = "limit_discount_end_time", IsTimeSpan = true)]
    public long Limit_Discount_End_Time;
    [Config(Name = "req_id_1")]
    public string Req_Id_1;     //需要满足此id下的前置条件
    [Config(Name = "req_id_2")]
    public int Req_Id_2;        //玩家等级
    [Config(Name = "req_vip_level")]
    public int Req_Vip_Level;       //需要满足VIP等级
    /// <summary>
    /// limited_sales_interval
    /// 在服务器上标记为 limited_sales_int
    /// </summary>
    [Config(Name = "limited_sales_interval")]
    public int Limited_Sales_Interval;        //限时销售的周期 单位小时
    /// <summary>
    /// limited_sales_number
    /// 在服务器上标记为 limited_sales_num
    /// </summary>
    [Config(Name = "limited_sales_number")]
    public int Limited_Sales_Number;        //限时销售周期中的销售量

    [Config(Name = "limited_sales_start_time", IsTimeSpan = true)]
    public long Limited_Sales_Start_Time;
    [Config(Name = "limited_sales_end_time", IsTimeSpan = true)]
    public long Limited_Sales_End_Time;

    [Config(Name = "return_gold")]
    public float Return_Gold;       //勇气币返还给玩家的比例
    [Config(Name = "visible")]
    public int Visible;
    [Config(Name = "max_buy_number")]
    public int MaxBuyCount;

    #region 非配置表中读取的数值
    /// <summary>
    /// Builds a localisation key from the id on each read, so id "shop_1" gives "shop_1_name".
    /// </summary>
    public string LOC_ID
    {
        get
        {
            return ID + "_name";
        }
    }

    /// <summary>
    /// With the same id "shop_1" this gives "shop_1_description".
    /// </summary>
    public string LOC_Description_ID
    {
        get
        {
            return ID + "_description";
        }
    }
    #endregion
}
