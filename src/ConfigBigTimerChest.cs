/*
 * Loads chest reward rows through ConfigParse, keyed by the "id" column and also by internal ID,
 * and serves lookups by either key until Clear discards both maps.
 */
using System.Collections.Generic;
using System.Collections;


public class BigTimerChestInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "reward_id")]
    public int reward_id;
    [Config(Name = "reward_value")]
    public int reward_value;

    public BigTimerChestInfo()
    { }
}

public class ConfigBigTimerChest
{
    private Dictionary<string, BigTimerChestInfo> datas;
    /// <summary>
    /// Despite its name, this map is keyed by the int internal ID filled in by ConfigParse.
    /// </summary>
    private Dictionary<int, BigTimerChestInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();

    public ConfigBigTimerChest()
    {
       
    }

    public void BuildDB(object res)
    {
        parse.Parse<BigTimerChestInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
    }

    public BigTimerChestInfo GetData(int internalId)
    {
        if (dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public BigTimerChestInfo GetData(string ID)
    {
        if (datas.ContainsKey(ID))
        {
            return datas[ID];
        }

        return null;
    }

    /// <summary>
    /// Sets both maps to null, so any GetData call before the next BuildDB throws
    /// NullReferenceException.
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
}
