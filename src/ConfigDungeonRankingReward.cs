/*
 * Loads the dungeon ranking reward table and also keeps its records in a list sorted by ranking.
 * While filling the list, BuildDB skips null records and those with an empty id, then sorts the
 * list in ascending order so the lowest ranking comes first. Both Get overloads read the
 * dictionaries without a null check, so they need BuildDB first.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using I2.Loc;

public class DungeonRankingRewardInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "ranking")]
    public int ranking;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;
}

public class ConfigDungeonRankingReward
{
    Dictionary<string, DungeonRankingRewardInfo> datas;
    Dictionary<int, DungeonRankingRewardInfo> dicByUniqueId;

    List<DungeonRankingRewardInfo> dungeonRankingRewardInfoList = new List<DungeonRankingRewardInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        // The key column here is "id", matching this record's lowercase field, unlike the "ID"
        // used by the other tables.
        parse.Parse<DungeonRankingRewardInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);

        var it = datas.Values.GetEnumerator();
        while (it.MoveNext())
        {
            if(it.Current == null)
            {
                continue;
            }

            if (string.IsNullOrEmpty(it.Current.id))
            {
                continue;
            }

            dungeonRankingRewardInfoList.Add(it.Current);
        }

        // List.Sort is not stable, so rows with equal ranking may come out in any order.
        dungeonRankingRewardInfoList.Sort((DungeonRankingRewardInfo x, DungeonRankingRewardInfo y) =>
            {
                return x.ranking.CompareTo(y.ranking);
            });
    }

    public List<DungeonRankingRewardInfo> GetDungeonRankingRewardInfoList()
    {
        // Returns the stored list itself rather than a copy, so a caller that changes it changes
        // it here too.
        return dungeonRankingRewardInfoList;
    }

    public DungeonRankingRewardInfo Get(int interalId)
    {
        if (dicByUniqueId.ContainsKey(interalId))
        {
            return dicByUniqueId[interalId];
        }

        return null;
    }

    public DungeonRankingRewardInfo Get(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }
}
