/*
 * Turns rows whose IDs are REFRESH_PRICE_PRE followed by a number into a price list ordered by
 * that number. GetPrice returns the price at a list position and clamps any position past the end
 * to the last entry. BuildDB only logs and returns when its input is not a Hashtable.
 */
using System.Collections;
using System.Collections.Generic;

public class MagicStoreRefreshPriceInfo
{
    public const string REFRESH_PRICE_PRE = "magic_shop_refresh_price_";

    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "price")]
    public int Price;

    public int index;
}

public class ConfigMagicStoreRefreshPrice
{
    List<MagicStoreRefreshPriceInfo> refreshPrices = new List<MagicStoreRefreshPriceInfo>();
    public void BuildDB(object res)
    {
        Dictionary<string, MagicStoreRefreshPriceInfo> dict;
        Hashtable data = res as Hashtable;
        ConfigParse parse = new ConfigParse();
        if (null == data)
        {
            D.error("The Config({0}) load error ; res is not a hashtable or not exsit",this.GetType());
            return;
        }
        parse.Parse<MagicStoreRefreshPriceInfo,string>(data,"ID" , out dict);
        var valueCollection = dict.Values.GetEnumerator();
        while (valueCollection.MoveNext())
        {
            string strIndex = valueCollection.Current.ID;
            strIndex = strIndex.Replace(MagicStoreRefreshPriceInfo.REFRESH_PRICE_PRE, string.Empty);
            // Strips the prefix and parses the rest; for example "magic_shop_refresh_price_3"
            // gives index 3. int.Parse throws if the remainder is not an integer.
            valueCollection.Current.index = int.Parse(strIndex);
            refreshPrices.Add(valueCollection.Current);
        }
        refreshPrices.Sort((x, y) => x.index.CompareTo(y.index));
    }

    /// <summary>
    /// Indexes by list position, not by the parsed number. With three prices, index 5 returns the
    /// third price. A negative index, or any call on an empty list, throws.
    /// </summary>
    public int GetPrice(int index)
    {
        if (index < refreshPrices.Count)
        {
            return refreshPrices[index].Price;
        }
        return refreshPrices[refreshPrices.Count - 1].Price;
    }
	
    public void Clear()
    {
        if (refreshPrices != null)
        {
            refreshPrices.Clear();
        }
    }
}
