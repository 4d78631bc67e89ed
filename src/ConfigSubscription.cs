/*
 * Parses the subscription table, where two columns need custom conversion. BuildDB first registers
 * ParseDict and ParseBenefits under the keys that the Rewards and Benefits attributes of
 * SubscriptionInfo name. It then parses rows keyed by the "id" column into a string-keyed and a
 * long-keyed dictionary. GetFirstInfo and GetByPayId walk the long-keyed dictionary, while the
 * other lookups go by key. Clear empties both dictionaries and drops them.
 */
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class ConfigSubscription
{
    Dictionary<string, SubscriptionInfo> datas;
    Dictionary<long, SubscriptionInfo> dicByUniqueId;
    ConfigParse parse = new ConfigParse();

    public ConfigSubscription()
    {
    }

    /// <summary>
    /// Turns a Hashtable cell into id-to-count pairs. Each key and value is converted with
    /// ToString, and a pair is kept only if the key parses as long and the value as int. For
    /// example, {"1001":"5","x":"2","1002":"a"} gives {1001:5}. A non-Hashtable input yields an
    /// empty dictionary. Two keys that parse to the same long, such as "7" and "07", make Add
    /// throw.
    /// </summary>
    public object ParseDict(object rs)
    {
        Hashtable ht = rs as Hashtable;
        Dictionary<long, int> result = new Dictionary<long, int>();
        if (ht == null)
        {
            return result;
        }
        var e = ht.Keys.GetEnumerator();
        while (e.MoveNext())
        {
            string idStr = e.Current.ToString();
            long outId = 0;
            bool rb = long.TryParse(idStr, out outId);
            if (rb)
            {
                idStr = ht[e.Current].ToString();
                int value = 0;
                rb = int.TryParse(idStr, out value);
                if (rb)
                {
                    result.Add(outId, value);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Works like ParseDict, but values parse as float using the current culture's number format,
    /// so {"2001":"0.25"} gives {2001:0.25} where "." is the decimal separator.
    /// </summary>
    public object ParseBenefits(object rs)
    {
        Hashtable ht = rs as Hashtable;
        Dictionary<long, float> result = new Dictionary<long, float>();
        if (ht == null)
        {
            return result;
        }
        var e = ht.Keys.GetEnumerator();
        while (e.MoveNext())
        {
            string idStr = e.Current.ToString();
            long outId = 0;
            bool rb = long.TryParse(idStr, out outId);
            if (rb)
            {
                idStr = ht[e.Current].ToString();
                float value = 0;
                rb = float.TryParse(idStr, out value);
                if (rb)
                {
                    result.Add(outId, value);
                }
            }
        }
        return result;
    }

    public void BuildDB(object res)
    {
        // Registration has to come before Parse so the Rewards and Benefits columns find their
        // converters.
        parse.AddParseFunc("ParseComposeItems", ParseDict);
        parse.AddParseFunc("ParseComposeBenefits", ParseBenefits);
        parse.Parse<SubscriptionInfo, string>(res as Hashtable, "id", out datas,
            out dicByUniqueId);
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

    /// <summary>
    /// 根据表格中的内部id获取信息
    /// </summary>
    /// <param name="internalId"></param>
    /// <returns></returns>
    public SubscriptionInfo GetMonthCardInfo(long internalId)
    {
        // Returns null after Clear or for an unknown id.
        if (dicByUniqueId != null)
        {
            if (dicByUniqueId.ContainsKey(internalId))
            {
                return dicByUniqueId[internalId];
            }
        }
        return null;
    }

    /// <summary>
    /// 根据表格中的id获取信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public SubscriptionInfo GetSubscriptionInfo(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }

    /// <summary>
    /// 获取所有的订阅信息
    /// </summary>
    /// <returns></returns>
    public Dictionary<long, SubscriptionInfo> GetAllSubscriptionInfo()
    {
        return dicByUniqueId;
    }

    /// <summary>
    /// 获取表中的订阅信息（服务器已经屏蔽了平台调用，现在一次只有一个订阅卡）
    /// </summary>
    /// <returns></returns>
    public SubscriptionInfo GetFirstInfo()
    {
        SubscriptionInfo info = null;
        var enumerator = dicByUniqueId.GetEnumerator();
        while (enumerator.MoveNext())
        {
            info = enumerator.Current.Value;
        }
        return info;
    }

    /// <summary>
    /// Checks every entry. When several share a pay_id, the last one enumerated is returned, and no
    /// match gives null.
    /// </summary>
    public SubscriptionInfo GetByPayId(string payId)
    {
        SubscriptionInfo info = null;
        var enumerator = dicByUniqueId.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.pay_id == payId)
            {
                info = enumerator.Current.Value;
            }
        }
        return info;
    }
}
