/*
 * Loads the hero table from a Hashtable through ConfigParse, keyed by the "id" column, and builds
 * lookups and derived lists from it. BuildDB must run before any getter, because the getters read
 * the dictionaries and lists it fills. Heroes are grouped by suit group and copied into a list
 * ordered by quality and priority. The main list is ordered by SortById, which reads the current
 * player's legend card data and the quality table, so its order depends on live player state. The
 * getters return the stored lists themselves, so a caller that edits a returned list changes what
 * later callers see.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

public class ConfigParliamentHero
{
    private Dictionary<string, ParliamentHeroInfo> _datas;
    private Dictionary<int, ParliamentHeroInfo> _dicByUniqueId;

    private List<ParliamentHeroInfo> _parliamentHeroInfoList = new List<ParliamentHeroInfo>();
    /// <summary>
    /// Holds every non-null entry, including those with an empty id, which _parliamentHeroInfoList
    /// leaves out.
    /// </summary>
    private Dictionary<int, List<ParliamentHeroInfo>> _parliamentHerosBySuit = new Dictionary<int, List<ParliamentHeroInfo>>();
    /// <summary>
    /// Sorted once in BuildDB and never re-sorted: higher quality first, then lower priority first.
    /// </summary>
    private List<ParliamentHeroInfo> _allParliamentHeroInfoOrderByQuality = new List<ParliamentHeroInfo>();

    public ConfigParliamentHero()
    {
    }

    /// <summary>
    /// Must be called once before the getters, because the lists are only ever appended to here.
    /// </summary>
    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ParliamentHeroInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        foreach (ParliamentHeroInfo item in _datas.Values)
        {
            if (item == null)
                continue;

            if (!string.IsNullOrEmpty(item.id))
            {
                _parliamentHeroInfoList.Add(item);
            }

            if (!_parliamentHerosBySuit.ContainsKey(item.heroSuitGroup))
            {
                List<ParliamentHeroInfo> tempList = new List<ParliamentHeroInfo>();
                tempList.Add(item);
                _parliamentHerosBySuit.Add(item.heroSuitGroup, tempList);
            }
            else
            {
                _parliamentHerosBySuit[item.heroSuitGroup].Add(item);
            }
        }
        // SortById reads player card data, so this order reflects the player's state at load time.
        _parliamentHeroInfoList.Sort((ParliamentHeroInfo a, ParliamentHeroInfo b)=>
        {
            return SortById(a, b);
        });
        // Works on a copy so that the quality sort leaves the player-based order intact. For
        // example, qualities 3 and 5 put 5 first, and with equal quality, priority 1 comes before
        // priority 2.
        _allParliamentHeroInfoOrderByQuality.AddRange(_parliamentHeroInfoList);
        _allParliamentHeroInfoOrderByQuality.Sort((x, y) =>
        {
            if (x.quality != y.quality)
            {
                return y.quality.CompareTo(x.quality);
            }
            return x.priority.CompareTo(y.priority);
        });
    }

    public List<ParliamentHeroInfo> GetParliamentHeroInfoListOrderByQuality()
    {
        return _allParliamentHeroInfoOrderByQuality;
    }

    public List<ParliamentHeroInfo> GetParliamentHeroInfoList()
    {
        // Re-sorted on every call so that the order follows the player's current card data, and
        // the list instance filled by BuildDB is returned.
        _parliamentHeroInfoList.Sort((ParliamentHeroInfo a, ParliamentHeroInfo b) =>
        {
            return a.internalId.CompareTo(b.internalId);
        });
        _parliamentHeroInfoList.Sort((ParliamentHeroInfo a, ParliamentHeroInfo b) =>
        {
            return SortById(a, b);
        });
        return _parliamentHeroInfoList;
    }

    /// <summary>
    /// Scans every entry in a linear pass and returns the first match in dictionary enumeration
    /// order, or null if nothing matches.
    /// </summary>
    public ParliamentHeroInfo GetByChipId(int chipId)
    {
        foreach (var item in _datas.Values)
        {
            if (item.chipItem == chipId)
            {
                return item;
            }
        }

        return null;
    }

    public ParliamentHeroInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }

    public ParliamentHeroInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the stored group list, or null for an unknown suit group.
    /// </summary>
    public List<ParliamentHeroInfo> GetParliamentHerosBySuit(int suitGroupId)
    {
        if (_parliamentHerosBySuit.ContainsKey(suitGroupId))
        {
            return _parliamentHerosBySuit[suitGroupId];
        }
        return null;
    }

    /// <summary>
    /// Comparator in which a negative result puts heroInfo1 first. It orders by assigned position,
    /// then owned before unowned, then summonable before not (only when both are unowned), then
    /// quality, level and star from high to low, and finally internalId descending.
    /// </summary>
    private int SortById(ParliamentHeroInfo heroInfo1, ParliamentHeroInfo heroInfo2)
    {
        LegendCardData data1 = DBManager.inst.DB_LegendCard.Get(PlayerData.inst.uid, heroInfo1.internalId);
        LegendCardData data2 = DBManager.inst.DB_LegendCard.Get(PlayerData.inst.uid, heroInfo2.internalId);
        ParliamentHeroQualityInfo heroQuality1 = ConfigManager.inst.DB_ParliamentHeroQuality.Get(heroInfo1.quality.ToString());
        ParliamentHeroQualityInfo heroQuality2 = ConfigManager.inst.DB_ParliamentHeroQuality.Get(heroInfo2.quality.ToString());
        // A hero the player has no card for is compared using a default LegendCardData.
        if (data1 == null)
        {
            data1 = new LegendCardData();
        }
        if (data2 == null)
        {
            data2 = new LegendCardData();
        }

        //兵符赋予的在最前面
        if (data2.PositionAssigned.CompareTo(data1.PositionAssigned) != 0)
        {
            return data2.PositionAssigned.CompareTo(data1.PositionAssigned);
        }

        //已经抽到的在前
        if ((data2.LegendId > 0).CompareTo(data1.LegendId > 0) != 0)
        {
            // Example: data1.LegendId 0 and data2.LegendId 5 give true.CompareTo(false) = 1, so
            // heroInfo2 sorts first.
            return (data2.LegendId > 0).CompareTo(data1.LegendId > 0);
        }

        // Applies only when both heroes are unowned and both quality rows exist. Example: with a
        // requirement of 10, ChipCount 12 versus 4 gives false.CompareTo(true) = -1, so heroInfo1
        // comes first.
        if (data1.LegendId <= 0 && data2.LegendId <= 0 && heroQuality1 != null && heroQuality2 != null
            //满足召唤条件的在前面
            && (heroInfo2.ChipCount >= heroQuality2.summonChipsReq).CompareTo(heroInfo1.ChipCount >= heroQuality1.summonChipsReq) != 0)
        {
            return (heroInfo2.ChipCount >= heroQuality2.summonChipsReq).CompareTo(heroInfo1.ChipCount >= heroQuality1.summonChipsReq);
        }

        if (heroInfo1 != null && heroInfo2 != null)
        {
            //品质高的在前面
            if (heroInfo2.quality.CompareTo(heroInfo1.quality) != 0)
            {
                return heroInfo2.quality.CompareTo(heroInfo1.quality);
            }

            //等级高的在前面
            if (data2.Level.CompareTo(data1.Level) != 0)
            {
                return data2.Level.CompareTo(data1.Level);
            }

            //星级高的在前面
            if (data2.Star.CompareTo(data1.Star) != 0)
            {
                return data2.Star.CompareTo(data1.Star);
            }

            // The final tie-break on internalId makes distinct heroes compare as unequal.
            return heroInfo2.internalId.CompareTo(heroInfo1.internalId);
        }

        return 1;
    }
}
