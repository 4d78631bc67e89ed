/*
 * Keeps treasure map rows, each mapping the id, quality, drop_id and dig_time columns, in two
 * lookup maps that ConfigParse fills from the loaded table, one keyed by the id string and one by
 * internal id.
 */
using System.Collections.Generic;
using System.Collections;

public class TreasureMapInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;
    [Config(Name = "quality")]
    public int quality;
    [Config(Name = "drop_id")]
    public int drop_id;
    [Config(Name = "dig_time")]
    public int dig_time;

}

public class ConfigTreasureMap
{
    Dictionary<string, TreasureMapInfo> _dataById;
    Dictionary<int, TreasureMapInfo> _dataByInternalId;
    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<TreasureMapInfo, string>(res as Hashtable, "id", out _dataById, out _dataByInternalId);
    }

    public TreasureMapInfo Get(int interalId)
    {
        TreasureMapInfo data;
        _dataByInternalId.TryGetValue(interalId, out data);
        return data;
    }

    public TreasureMapInfo Get(string id)
    {
        TreasureMapInfo data;
        _dataById.TryGetValue(id, out data);
        return data;
    }

    /// <summary>
    /// The maps become null rather than empty, so both Get overloads throw until BuildDB runs
    /// again.
    /// </summary>
    public void Clear()
    {
        _dataById = null;
        _dataByInternalId = null;
    }
}
