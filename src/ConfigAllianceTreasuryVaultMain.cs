/*
 * Parses alliance treasury vault chest rows from a Hashtable resource into a dictionary keyed by
 * internal id. GetData returns null for an unknown id, and also when BuildDB has not yet run.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance treasury vault chest table, by internal id.
/// </summary>
public class ConfigAllianceTreasuryVaultMain
{
    private Dictionary<int, AllianceTreasuryVaultMainInfo> datas;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AllianceTreasuryVaultMainInfo>(res as Hashtable, out datas);
    }

    public AllianceTreasuryVaultMainInfo GetData(int internalId)
    {
        AllianceTreasuryVaultMainInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }
}
