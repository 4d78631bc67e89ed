/*
 * Defines a reward row and a table that loads such rows through ConfigParse into lookups by string
 * id and by integer unique id. Each row holds a string id and a Reward field flagged for custom
 * parsing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnniversaryChampionRewardInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;


    public AnniversaryChampionRewardInfo()
    {
    }

}

public class ConfigAnniversaryChampionRewards
{
    public Dictionary<string, AnniversaryChampionRewardInfo> datas;
    private Dictionary<int, AnniversaryChampionRewardInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();


    public ConfigAnniversaryChampionRewards()
    {
    }

    public void BuildDB(object res)
    {
        this.parse.Parse<AnniversaryChampionRewardInfo, string>(res as Hashtable, "ID", out this.datas, out this.dicByUniqueId);
    }

    /// <summary>
    /// Clear sets both dictionaries to null, so BuildDB must run again before either Contains
    /// overload or GetItem(string) is used, since they do not check for null. Only GetItem(int)
    /// tolerates the cleared state and returns null.
    /// </summary>
    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }

    public bool Contains(int internalId)
    {
        return dicByUniqueId.ContainsKey(internalId);
    }

    public bool Contains(string id)
    {
        return datas.ContainsKey(id);
    }

    public AnniversaryChampionRewardInfo GetItem(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }

        return null;
    }

    public AnniversaryChampionRewardInfo GetItem(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }
}
