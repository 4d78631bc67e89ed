using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance building table (fortress, turrets, warehouse, hospital, temple, super mines, ...):
/// rows by internal id and by string id, and the rows of one building type.
/// </summary>
public class ConfigAllianceBuildings
{
    private Dictionary<string, AllianceBuildingStaticInfo> datas;
    private Dictionary<int, AllianceBuildingStaticInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AllianceBuildingStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    public AllianceBuildingStaticInfo Get(int internalId)
    {
        AllianceBuildingStaticInfo info = null;
        if (dicByUniqueId != null)
            dicByUniqueId.TryGetValue(internalId, out info);
        return info;
    }

    public AllianceBuildingStaticInfo Get(string id)
    {
        AllianceBuildingStaticInfo info = null;
        if (datas != null && id != null)
            datas.TryGetValue(id, out info);
        return info;
    }

    /// <summary>
    /// Every row of the building type, by internal id ascending.
    /// </summary>
    public List<AllianceBuildingStaticInfo> GetTotalBuildings(int type)
    {
        List<AllianceBuildingStaticInfo> list = new List<AllianceBuildingStaticInfo>();
        if (dicByUniqueId == null)
            return list;
        foreach (AllianceBuildingStaticInfo info in dicByUniqueId.Values)
        {
            if (info.type == type)
                list.Add(info);
        }
        list.Sort((a, b) => a.internalId.CompareTo(b.internalId));
        return list;
    }

    /// <summary>
    /// The alliance hospital's row (the first of its type), or null when the table has none.
    /// </summary>
    public AllianceBuildingStaticInfo AllianceHospitalInfo
    {
        get
        {
            List<AllianceBuildingStaticInfo> list = GetTotalBuildings(AllianceBuildType.HOSPITAL);
            return list.Count > 0 ? list[0] : null;
        }
    }

    /// <summary>
    /// Internal id of the hospital's row, or 0 when the table has none.
    /// </summary>
    public int AllianceHospitalConfigId
    {
        get
        {
            AllianceBuildingStaticInfo info = AllianceHospitalInfo;
            return info == null ? 0 : info.internalId;
        }
    }
}
