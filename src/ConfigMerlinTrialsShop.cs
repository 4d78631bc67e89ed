using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Merlin trials exchange store goods, by priority.
/// </summary>
public class ConfigMerlinTrialsShop
{
    private List<MerlinTrialsShopInfo> list = new List<MerlinTrialsShopInfo>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        Dictionary<int, MerlinTrialsShopInfo> datas;
        parse.Parse<MerlinTrialsShopInfo>(res as Hashtable, out datas);
        list = new List<MerlinTrialsShopInfo>(datas.Values);
        list.Sort((a, b) => a.priority != b.priority ? a.priority.CompareTo(b.priority) : a.internalId.CompareTo(b.internalId));
    }

    /// <summary>
    /// Every good, by priority. The list is the table's own.
    /// </summary>
    public List<MerlinTrialsShopInfo> GetInfoList()
    {
        return list;
    }
}
