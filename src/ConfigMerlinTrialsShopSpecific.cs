using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Merlin trials special offers (paid packages), by internal id and in table order.
/// </summary>
public class ConfigMerlinTrialsShopSpecific
{
    private Dictionary<int, MerlinTrialsShopSpecificInfo> datas;
    private List<MerlinTrialsShopSpecificInfo> list = new List<MerlinTrialsShopSpecificInfo>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<MerlinTrialsShopSpecificInfo>(res as Hashtable, out datas);
        list = new List<MerlinTrialsShopSpecificInfo>(datas.Values);
        list.Sort((a, b) => a.internalId.CompareTo(b.internalId));
    }

    public MerlinTrialsShopSpecificInfo Get(int internalId)
    {
        MerlinTrialsShopSpecificInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// Every offer, by internal id. The list is the table's own.
    /// </summary>
    public List<MerlinTrialsShopSpecificInfo> GetInfoList()
    {
        return list;
    }
}
