using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Merlin trials battles: each row is battle number "number" of a trial group (trialId) in one of
/// its layers. Lists are in battle order.
/// </summary>
public class ConfigMerlinTrialsMain
{
    private Dictionary<int, MerlinTrialsMainInfo> datas;
    private List<MerlinTrialsMainInfo> sortedList = new List<MerlinTrialsMainInfo>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<MerlinTrialsMainInfo>(res as Hashtable, out datas);
        sortedList = new List<MerlinTrialsMainInfo>(datas.Values);
        sortedList.Sort((a, b) => a.number != b.number ? a.number.CompareTo(b.number) : a.internalId.CompareTo(b.internalId));
    }

    public MerlinTrialsMainInfo Get(int internalId)
    {
        MerlinTrialsMainInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// The battles of the group, in battle order.
    /// </summary>
    public List<MerlinTrialsMainInfo> GetAllByGroup(int groupId)
    {
        return sortedList.FindAll(x => x.trialId == groupId);
    }

    /// <summary>
    /// The battles of the group's layer, in battle order.
    /// </summary>
    public List<MerlinTrialsMainInfo> GetAllByLayerId(int groupId, int layerId)
    {
        return sortedList.FindAll(x => x.trialId == groupId && x.layerId == layerId);
    }

    /// <summary>
    /// Battle number "number" of the group, or null.
    /// </summary>
    public MerlinTrialsMainInfo GetByNumber(int groupId, int number)
    {
        return sortedList.Find(x => x.trialId == groupId && x.number == number);
    }
}
