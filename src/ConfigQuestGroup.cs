/*
 * Holds quest group records (ID, reward, localized name key) that ConfigParse fills from the
 * config hashtable using the Config attributes on QuestGroupInfo. BuildDB produces a map by string
 * ID and a map by internal ID, and the GetData overloads index those maps directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;


public class QuestGroupInfo
{
    public int internalId;
    [Config(Name="id")]
    public string ID;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards; //函数式解析
    [Config(Name="loc_name_id")]
    public string loc_name_id;
}

public class ConfigQuestGroup
{
    private Dictionary<string, QuestGroupInfo> datas;
    private Dictionary<int, QuestGroupInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();
    public ConfigQuestGroup()
    {
    }
    
    public void BuildDB(System.Object res)
    {
        parse.Parse<QuestGroupInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    /// <summary>
    /// Both GetData overloads index directly, so an unknown key throws KeyNotFoundException; call
    /// them only after BuildDB and before Clear, which sets both maps to null.
    /// </summary>
    public QuestGroupInfo GetData(int internalId)
    {
        return dicByUniqueId[internalId];
    }
    public QuestGroupInfo GetData(string id)
    {
        return datas[id];
    }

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
