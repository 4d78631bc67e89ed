/*
 * Parses lucky archer reward rows (group, step, refresh and shoot weights, reward item and count)
 * into maps by id and by internal id. It also builds a list ordered by step, leaving out null rows
 * and rows with an empty id. The dictionaries stay null until BuildDB runs, so Get before that
 * throws instead of returning null.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;


public class LuckyArcherRewardsInfo
{
    public int internalId;
    [Config(Name="id")]
    public string id;
    [Config(Name="group_id")]
    public int groupId;
    [Config(Name="step")]
    public int step;
    [Config(Name="refresh_weight")]
    public float refreshWeight;
    [Config(Name="reward_item")]
    public int rewardId;
    [Config(Name = "value")]
    public int rewardCount;
    [Config(Name="shoot_weight")]
    public float shootWeight;
}

public class ConfigLuckyArcherRewards
{
    private Dictionary<string, LuckyArcherRewardsInfo> _datas;
    private Dictionary<int, LuckyArcherRewardsInfo> _dicByUniqueId;
    private List<LuckyArcherRewardsInfo> _luckyArcherRewardsInfoList = new List<LuckyArcherRewardsInfo>();

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<LuckyArcherRewardsInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);

        var enumerator = _datas.Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (null == enumerator.Current)
            {
                continue;
            }
            else if (string.IsNullOrEmpty(enumerator.Current.id))
            {
                continue;
            }
            _luckyArcherRewardsInfoList.Add(enumerator.Current);
        }
        // Only step is compared, so rows sharing a step, such as the same step in different
        // groups, keep no guaranteed order because List.Sort is not stable.
        _luckyArcherRewardsInfoList.Sort((a, b) => a.step.CompareTo(b.step));
    }
    /// <summary>
    /// Returns the internal list itself rather than a copy.
    /// </summary>
    public List<LuckyArcherRewardsInfo> GetLuckyArcherRewardsInfoList()
    {
        return _luckyArcherRewardsInfoList;
    }
    public LuckyArcherRewardsInfo Get(int interalId)
    {
        if (_dicByUniqueId.ContainsKey(interalId))
        {
            return _dicByUniqueId[interalId];
        }
        return null;
    }
    /// <summary>
    /// Returns null when the id is missing.
    /// </summary>
    public LuckyArcherRewardsInfo Get(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }
        return null;
    }
}
