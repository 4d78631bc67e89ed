/*
 * Describes exchange settings for a festival: which item pays, its rate, how many refreshes are
 * free and what each paid refresh costs. BuildDB parses the table, then packs the ten refresh_cost
 * columns into refreshCosts in column order, and GetCostByRefreshCount indexes that array. Clear
 * drops both maps, so lookups after it throw until BuildDB runs again.
 */
using System.Collections.Generic;
using System.Collections;

public class FestivalExchangeInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "item_cost_id")]
    public int itemCostId;
    [Config(Name = "item_cost_rate")]
    public int itemCostRate;

    /// <summary>
    /// Number of refreshes that cost nothing; counts below it return 0 from GetCostByRefreshCount.
    /// </summary>
    [Config(Name = "free_refresh")]
    public int freeRefresh;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_1")]
    public int refreshCost0;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_2")]
    public int refreshCost1;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_3")]
    public int refreshCost2;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_4")]
    public int refreshCost3;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_5")]
    public int refreshCost4;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_6")]
    public int refreshCost5;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_7")]
    public int refreshCost6;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_8")]
    public int refreshCost7;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_9")]
    public int refreshCost8;
    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    [Config(Name = "refresh_cost_10")]
    public int refreshCost9;

    /// <summary>
    /// Notice! Use GetCostByRefreshCount API
    /// </summary>
    public int[] refreshCosts;

    [Config(Name = "refresh_cd")]
    public int refreshCd;

    [Config(Name = "reward_slot_number")]
    public int rewardSlotNumber;

    /// <summary>
    /// 获取到下一次刷新需要消费的钻石总数
    /// </summary>
    public int GetCostByRefreshCount(int count)
    {
        // count is the number of refreshes already done. Paid refreshes index refreshCosts from 0,
        // and past the tenth paid refresh the last cost repeats. Example with freeRefresh 2: count
        // 1 gives 0, count 5 gives refreshCosts[3] (the refresh_cost_4 column), and count 12 or
        // more gives refreshCost9. Until BuildDB fills refreshCosts, every count returns 0.
        if (count < freeRefresh)
            return 0;

        if (null != refreshCosts)
        {
            if (count < freeRefresh + refreshCosts.Length)
                return refreshCosts[count - freeRefresh];
            else
                return refreshCost9;
        }

        return 0;
    }
}

public class ConfigFestivalExchange
{
    public Dictionary<string, FestivalExchangeInfo> datas;
    private Dictionary<int, FestivalExchangeInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<FestivalExchangeInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);

        // Each build gives every entry a fresh ten-slot array, so the paid range in
        // GetCostByRefreshCount always spans ten refreshes.
        var enumerator = dicByUniqueId.GetEnumerator();
        while (enumerator.MoveNext())
        {
            FestivalExchangeInfo info = enumerator.Current.Value;
            info.refreshCosts = new int[10];
            info.refreshCosts[0] = info.refreshCost0;
            info.refreshCosts[1] = info.refreshCost1;
            info.refreshCosts[2] = info.refreshCost2;
            info.refreshCosts[3] = info.refreshCost3;
            info.refreshCosts[4] = info.refreshCost4;
            info.refreshCosts[5] = info.refreshCost5;
            info.refreshCosts[6] = info.refreshCost6;
            info.refreshCosts[7] = info.refreshCost7;
            info.refreshCosts[8] = info.refreshCost8;
            info.refreshCosts[9] = info.refreshCost9;
        }
    }

    public FestivalExchangeInfo GetData(string id)
    {
        if (datas.ContainsKey(id))
            return datas[id];
        return null;
    }

    public FestivalExchangeInfo GetData(int internalId)
    {
        if (dicByUniqueId.ContainsKey(internalId))
            return dicByUniqueId[internalId];
        return null;
    }

    /// <summary>
    /// Sets both maps to null rather than emptying them, so GetData throws NullReferenceException
    /// until the next BuildDB.
    /// </summary>
    public void Clear()
    {
        datas = null;
        dicByUniqueId = null;
    }
}
