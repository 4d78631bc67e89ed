using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance personal chest table, by internal id; each row names its treasury vault chest.
/// </summary>
public class ConfigAlliancePersonalChest
{
    private Dictionary<int, AlliancePersonalChestInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AlliancePersonalChestInfo>(res as Hashtable, out datas);
    }

    public AlliancePersonalChestInfo GetData(int internalId)
    {
        AlliancePersonalChestInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }
}
