/*
 * Loads the hero summon table keyed by "id" and keeps a list of the entries with a non-empty id,
 * sorted by numeric id. Lookups work by internal id or by id string and return null on a miss.
 * BuildDB must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ParliamentHeroSummonInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    /// <summary>
    /// Not indexed here, so callers that need one group's rows must filter the full list
    /// themselves.
    /// </summary>
    [Config(Name = "group")]
    public int group;

    [Config(Name = "item_id")]
    public int itemId;

    [Config(Name = "weight")]
    public float weight;
}

public class ConfigParliamentHeroSummon
{
    private Dictionary<string, ParliamentHeroSummonInfo> _datas;
    private Dictionary<int, ParliamentHeroSummonInfo> _dicByUniqueId;

    private List<ParliamentHeroSummonInfo> _parliamentHeroSummonInfoList = new List<ParliamentHeroSummonInfo>();

    public ConfigParliamentHeroSummon()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        // Entries that are null or have an empty id stay in the dictionaries but are left out of
        // the list.
        parse.Parse<ParliamentHeroSummonInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        foreach (ParliamentHeroSummonInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (!string.IsNullOrEmpty(item.id))
            {
                _parliamentHeroSummonInfoList.Add(item);
            }
        }

        _parliamentHeroSummonInfoList.Sort((ParliamentHeroSummonInfo a, ParliamentHeroSummonInfo b) =>
        {
            // Numeric comparison places "10" after "9". A non-numeric id makes int.Parse throw.
            return int.Parse(a.id).CompareTo(int.Parse(b.id));
        });
    }

    public List<ParliamentHeroSummonInfo> GetParliamentHeroSummonInfoList()
    {
        return _parliamentHeroSummonInfoList;
    }

    public ParliamentHeroSummonInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ParliamentHeroSummonInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
