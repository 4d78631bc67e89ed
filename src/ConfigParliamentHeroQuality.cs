/*
 * Loads the hero quality table keyed by "id" and keeps a list of the entries with a non-empty id,
 * sorted by numeric id. ConfigParliamentHero.SortById looks rows up here by quality.ToString(), so
 * a quality with no row here skips the summon-readiness step of that ordering. BuildDB must run
 * before any lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ParliamentHeroQualityInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "initial_star")]
    public int initialStar;

    [Config(Name = "max_star")]
    public int maxStar;

    [Config(Name = "max_level")]
    public int maxLevel;

    [Config(Name = "exp_req_rate")]
    public float expReqRate;

    /// <summary>
    /// ConfigParliamentHero.SortById compares this against a hero's ChipCount.
    /// </summary>
    [Config(Name = "summon_chips_req")]
    public int summonChipsReq;
}

public class ConfigParliamentHeroQuality
{
    private Dictionary<string, ParliamentHeroQualityInfo> _datas;
    private Dictionary<int, ParliamentHeroQualityInfo> _dicByUniqueId;

    private List<ParliamentHeroQualityInfo> _parliamentHeroQualityInfoList = new List<ParliamentHeroQualityInfo>();

    public ConfigParliamentHeroQuality()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ParliamentHeroQualityInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        foreach (ParliamentHeroQualityInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (!string.IsNullOrEmpty(item.id))
            {
                _parliamentHeroQualityInfoList.Add(item);
            }
        }

        _parliamentHeroQualityInfoList.Sort((ParliamentHeroQualityInfo a, ParliamentHeroQualityInfo b) =>
        {
            // Compares ids as numbers, and a non-numeric id makes int.Parse throw.
            return int.Parse(a.id).CompareTo(int.Parse(b.id));
        });
    }

    public List<ParliamentHeroQualityInfo> GetParliamentHeroQualityInfoList()
    {
        return _parliamentHeroQualityInfoList;
    }

    public ParliamentHeroQualityInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ParliamentHeroQualityInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
