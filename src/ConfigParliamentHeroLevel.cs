/*
 * Loads the hero level table keyed by its "level" column and keeps the entries sorted by numeric
 * level. Lookups work by internal id or by level, and the int overload converts the level to a
 * string before looking it up. BuildDB must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ParliamentHeroLevelInfo
{
    public int internalId;

    [Config(Name = "level")]
    public string level;

    [Config(Name = "exp_req")]
    public long requireExp;

    /// <summary>
    /// Parses the string again on every access, and a non-numeric level throws.
    /// </summary>
    public int Level { get { return int.Parse(level); } }
}

public class ConfigParliamentHeroLevel
{
    private Dictionary<string, ParliamentHeroLevelInfo> _datas;
    private Dictionary<int, ParliamentHeroLevelInfo> _dicByUniqueId;

    private List<ParliamentHeroLevelInfo> _parliamentHeroLevelInfoList = new List<ParliamentHeroLevelInfo>();

    public ConfigParliamentHeroLevel()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        // Keyed by the raw level text, so a row stored as "05" is not found by GetByLevel(5),
        // which looks up "5".
        parse.Parse<ParliamentHeroLevelInfo, string>(res as Hashtable, "level", out _datas, out _dicByUniqueId);
        foreach (ParliamentHeroLevelInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (!string.IsNullOrEmpty(item.level))
            {
                _parliamentHeroLevelInfoList.Add(item);
            }
        }

        _parliamentHeroLevelInfoList.Sort((ParliamentHeroLevelInfo a, ParliamentHeroLevelInfo b) =>
        {
            // Sorts as numbers, so level 10 follows level 9.
            return a.Level.CompareTo(b.Level);
        });
    }

    public List<ParliamentHeroLevelInfo> GetParliamentHeroLevelInfoList()
    {
        return _parliamentHeroLevelInfoList;
    }

    public ParliamentHeroLevelInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }
    public ParliamentHeroLevelInfo GetByLevel(string level)
    {
        if (_datas.ContainsKey(level))
        {
            return _datas[level];
        }
        return null;
    }

    public ParliamentHeroLevelInfo GetByLevel(int level)
    {
        // Relies on the table's level text matching int.ToString exactly.
        return GetByLevel(level.ToString());
    }
}
