/*
 * Reads drop table rows through ConfigParseEx and caches each row's drop_group_id column for
 * grouping. A lookup by string ID is turned into an internal id with s2i and then goes through
 * GetByInternalId. GetDropMainDataListByDropGroupId scans every internal id, compares its cached
 * group id and collects the matching records; group 0 gives an empty list.
 */
using System.Collections;
using System.Collections.Generic;

public class DropMainData
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "drop_group_id")]
    public int DropGroupId;
    [Config(Name = "chance")]
    public int Chance;
    [Config(Name = "item_id")]
    public int ItemId;
    [Config(Name = "min_value")]
    public int MinValue;
    [Config(Name = "max_value")]
    public int MaxValue;
}

public class ConfigDropMain
{
    ConfigParseEx<DropMainData> _parse = new ConfigParseEx<DropMainData>();
    ConfigFieldCache<int> _groupCache = new ConfigFieldCache<int>();

    public void BuildDB(object result)
    {
        _parse.Initialize(result as Hashtable);
        _groupCache.Initialize(_parse, "drop_group_id");
    }

    public DropMainData GetByInternalId(int internalId)
    {
        DropMainData data = _parse.Get(internalId);
        // The internal id is stamped onto the returned record each time it is fetched.
        if (data != null)
            data.internalId = internalId;
        return data;
    }

    public DropMainData GetByUniqueId(string uniqueId)
    {
        var internalId = _parse.s2i(uniqueId);
        return GetByInternalId(internalId);
    }

    public List<DropMainData> GetDropMainDataListByDropGroupId(int groupId)
    {
        List<DropMainData> dataList = new List<DropMainData>();
        if (groupId != 0)
        {
            var _keys = _parse.InternalIds;
            for (int i = 0; i < _keys.Count; ++i)
            {
                var internalId = _keys[i];
                // Group 0 is ruled out above, so a cached group id of 0 never matches.
                var gid = _groupCache.Get(internalId, 0);
                if (gid == groupId)
                {
                    var conf = GetByInternalId(internalId);
                    dataList.Add(conf);
                }
            }
        }
        return dataList;
    }
}
