/*
 * Loads the hero star table keyed by "id" and keeps a list of the entries with a non-empty id,
 * sorted by numeric id. Entries can be looked up by internal id or by id string, and each lookup
 * returns null on a miss. BuildDB must run before any lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ParliamentHeroStarInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "next_need_level")]
    public int nextNeedLevel;

    [Config(Name = "next_star_chip_req")]
    public int nextStarChipReq;
}

public class ConfigParliamentHeroStar
{
    private Dictionary<string, ParliamentHeroStarInfo> _datas;
    private Dictionary<int, ParliamentHeroStarInfo> _dicByUniqueId;

    private List<ParliamentHeroStarInfo> _parliamentHeroStarInfoList = new List<ParliamentHeroStarInfo>();

    public ConfigParliamentHeroStar()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        // Entries that are null or have an empty id stay in the dictionaries but are left out of
        // the list.
        parse.Parse<ParliamentHeroStarInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        foreach (ParliamentHeroStarInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (!string.IsNullOrEmpty(item.id))
            {
                _parliamentHeroStarInfoList.Add(item);
            }
        }

        _parliamentHeroStarInfoList.Sort((ParliamentHeroStarInfo a, ParliamentHeroStarInfo b) =>
        {
            // Numeric comparison places "10" after "9". A non-numeric id makes int.Parse throw.
            return int.Parse(a.id).CompareTo(int.Parse(b.id));
        });
    }

    public List<ParliamentHeroStarInfo> GetParliamentHeroStarInfoList()
    {
        return _parliamentHeroStarInfoList;
    }

    public ParliamentHeroStarInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    /// <summary>
    /// The key must match the id text exactly as it appears in the table.
    /// </summary>
    public ParliamentHeroStarInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
