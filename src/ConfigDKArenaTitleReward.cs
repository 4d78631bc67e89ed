using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dragon knight arena titles: each row is a score range (ScoreMin..ScoreMax) with its title image
/// and milestone rewards.
/// </summary>
public class ConfigDKArenaTitleReward
{
    private Dictionary<int, DKArenaTitleReward> datas;
    private List<DKArenaTitleReward> _list = new List<DKArenaTitleReward>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<DKArenaTitleReward>(res as Hashtable, out datas);
        _list = new List<DKArenaTitleReward>(datas.Values);
        _list.Sort((a, b) => a.internalId.CompareTo(b.internalId));
    }

    /// <summary>
    /// Every title, by internal id.
    /// </summary>
    public List<DKArenaTitleReward> GetTotals()
    {
        return _list;
    }

    public DKArenaTitleReward GetItem(int internalId)
    {
        DKArenaTitleReward info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// The title whose range holds score, or null.
    /// </summary>
    public DKArenaTitleReward GetTitleRewardByScore(long score)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            if (score >= _list[i].ScoreMin && score <= _list[i].ScoreMax)
                return _list[i];
        }
        return null;
    }

    /// <summary>
    /// The image of the score's title, or an empty string when no range holds it.
    /// </summary>
    public string GetTitleImage(long score)
    {
        DKArenaTitleReward info = GetTitleRewardByScore(score);
        return info == null ? string.Empty : info.ImagePath;
    }
}
