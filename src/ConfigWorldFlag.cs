/*
 * Loads world flag rows keyed by "ID", keeps string and internal-ID maps, and builds one list of
 * all flags ordered by the Sort column. Each flag derives its sprite name from its ID parsed as a
 * number. Clear nulls all three collections, so GetAllWorldFlagInfo returns null afterwards.
 */
using System.Collections.Generic;

public class WorldFlagInfo
{
    public const string IMAGE_ROOT_PATH = "Texture/GvEBossIcon/";
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "sort")]
    public int Sort;
    
    public int ServerStoredId
    {
        get
        {
            int serverStoredId = 0;
            // TryParse sets 0 on failure, so a non-numeric or null ID gives 0, while "12" gives
            // 12.
            int.TryParse(ID, out serverStoredId);
            return serverStoredId;
        }
    }

    public string SpriteName
    {
        get
        {
            // e.g. ID "12" gives "icon_flag_12", and an unparsable ID gives "icon_flag_0".
            return string.Format("icon_flag_{0}", ServerStoredId);
        }
    }
}

public class ConfigWorldFlag
{
    private Dictionary<string, WorldFlagInfo> _WorldFlagByUniqueId;
    private Dictionary<int, WorldFlagInfo> _WorldFlagByInternalId;
    private List<WorldFlagInfo> _AllWorldFlagInfo;

    protected int SortByOrderFunc(WorldFlagInfo a, WorldFlagInfo b)
    {
        return a.Sort.CompareTo(b.Sort);
    }

    public void BuildDB(object res)
    {
        ConfigParse parser = new ConfigParse();
        parser.Parse<WorldFlagInfo, string>(res as System.Collections.Hashtable, "ID", out _WorldFlagByUniqueId, out _WorldFlagByInternalId);

        _AllWorldFlagInfo = new List<WorldFlagInfo>();
        // Includes every parsed record, unlike the wonder lists that skip empty ids.
        foreach (var data in _WorldFlagByUniqueId)
        {
            _AllWorldFlagInfo.Add(data.Value);
        }
        _AllWorldFlagInfo.Sort(SortByOrderFunc);
    }

    public WorldFlagInfo GetData(int internalId)
    {
        WorldFlagInfo flagInfo = null;
        _WorldFlagByInternalId.TryGetValue(internalId, out flagInfo);
        return flagInfo;
    }

    public WorldFlagInfo GetData(string id)
    {
        WorldFlagInfo flagInfo = null;
        _WorldFlagByUniqueId.TryGetValue(id, out flagInfo);
        return flagInfo;
    }

    public List<WorldFlagInfo> GetAllWorldFlagInfo()
    {
        // Returns the live list, not a copy.
        return _AllWorldFlagInfo;
    }

    public void Clear()
    {
        if (_WorldFlagByUniqueId != null)
        {
            _WorldFlagByUniqueId.Clear();
            _WorldFlagByUniqueId = null;
        }
        if (_WorldFlagByInternalId != null)
        {
            _WorldFlagByInternalId.Clear();
            _WorldFlagByInternalId = null;
        }
        if (_AllWorldFlagInfo != null)
        {
            _AllWorldFlagInfo.Clear();
            _AllWorldFlagInfo = null;
        }
    }
}
