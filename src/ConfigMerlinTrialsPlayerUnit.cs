using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Merlin trials player troops of a battle, by internal id.
/// </summary>
public class ConfigMerlinTrialsPlayerUnit
{
    private Dictionary<int, MerlinTrialsPlayerUnitInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<MerlinTrialsPlayerUnitInfo>(res as Hashtable, out datas);
    }

    public MerlinTrialsPlayerUnitInfo Get(int internalId)
    {
        MerlinTrialsPlayerUnitInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }
}
