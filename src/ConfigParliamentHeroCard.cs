/*
 * Loads the hero card table keyed by "id" and keeps a list of the entries with a non-empty id,
 * sorted by numeric id. It can also look up one entry by its hero_card item id. BuildDB must run
 * before any lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ParliamentHeroCardInfo
{
    /// <summary>
    /// Has no Config attribute, so it is not mapped from a named column.
    /// </summary>
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "hero_card")]
    public int heroCard;

    [Config(Name = "hero_id")]
    public int heroId;

    [Config(Name = "weight")]
    public float weight;
}

public class ConfigParliamentHeroCard
{
    private Dictionary<string, ParliamentHeroCardInfo> _datas;
    private Dictionary<int, ParliamentHeroCardInfo> _dicByUniqueId;

    private List<ParliamentHeroCardInfo> _parliamentHeroCardInfoList = new List<ParliamentHeroCardInfo>();

    public ConfigParliamentHeroCard()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ParliamentHeroCardInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        foreach (ParliamentHeroCardInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (!string.IsNullOrEmpty(item.id))
            {
                _parliamentHeroCardInfoList.Add(item);
            }
        }

        _parliamentHeroCardInfoList.Sort((ParliamentHeroCardInfo a, ParliamentHeroCardInfo b) =>
        {
            // Compares ids as numbers, so "10" sorts after "9". A non-numeric id makes int.Parse
            // throw.
            return int.Parse(a.id).CompareTo(int.Parse(b.id));
        });
    }

    /// <summary>
    /// Scans all entries in a linear pass. It returns an entry only when exactly one row uses this
    /// item id, so two rows with heroCard 5 give null, the same as no rows.
    /// </summary>
    public ParliamentHeroCardInfo GetParliamentHeroCardInfoByItemId(int itemId)
    {
        List<ParliamentHeroCardInfo> tempList = new List<ParliamentHeroCardInfo>();
        foreach (ParliamentHeroCardInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (item.heroCard == itemId)
            {
                tempList.Add(item);
            }
        }

        if (tempList.Count == 1)
        {
            return tempList[0];
        }

        return null;
    }

    public List<ParliamentHeroCardInfo> GetParliamentHeroCardInfoList()
    {
        return _parliamentHeroCardInfoList;
    }

    public ParliamentHeroCardInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ParliamentHeroCardInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
