/*
 * Loads the hero summon group table keyed by "id" and keeps a list of the entries with a non-empty
 * id, sorted by numeric id. Lookups work by internal id or by id string and return null on a miss.
 * No fields are converted or validated here, so each value stays as the parser produced it.
 * BuildDB must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ParliamentHeroSummonGroupInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "gold_req")]
    public int reqGoldAmount;

    [Config(Name = "item_req")]
    public int reqItemId;

    [Config(Name = "item_req_value")]
    public int reqItemCount;

    [Config(Name = "free_summon_cd")]
    public float freeSummonCd;

    [Config(Name = "activity_hero")]
    public int activityHero;

    /// <summary>
    /// Kept as the raw string, and it is not parsed into a time here.
    /// </summary>
    [Config(Name = "activity_end_time")]
    public string activityEndTime;

    [Config(Name = "ten_price_rate")]
    public int tenPriceRate;

    [Config(Name = "base_reward_id")]
    public int baseRewardId;

    [Config(Name = "base_reward_value")]
    public int baseRewardCount;
}

public class ConfigParliamentHeroSummonGroup
{
    private Dictionary<string, ParliamentHeroSummonGroupInfo> _datas;
    private Dictionary<int, ParliamentHeroSummonGroupInfo> _dicByUniqueId;

    private List<ParliamentHeroSummonGroupInfo> _parliamentHeroSummonGroupInfoList = new List<ParliamentHeroSummonGroupInfo>();

    public ConfigParliamentHeroSummonGroup()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        // Entries that are null or have an empty id stay in the dictionaries but are left out of
        // the list.
        parse.Parse<ParliamentHeroSummonGroupInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        foreach (ParliamentHeroSummonGroupInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (!string.IsNullOrEmpty(item.id))
            {
                _parliamentHeroSummonGroupInfoList.Add(item);
            }
        }

        _parliamentHeroSummonGroupInfoList.Sort((ParliamentHeroSummonGroupInfo a, ParliamentHeroSummonGroupInfo b) =>
        {
            // Numeric comparison places "10" after "9". A non-numeric id makes int.Parse throw.
            return int.Parse(a.id).CompareTo(int.Parse(b.id));
        });
    }

    public List<ParliamentHeroSummonGroupInfo> GetParliamentHeroSummonGroupInfoList()
    {
        return _parliamentHeroSummonGroupInfoList;
    }

    public ParliamentHeroSummonGroupInfo Get(int interalId)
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
    public ParliamentHeroSummonGroupInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
