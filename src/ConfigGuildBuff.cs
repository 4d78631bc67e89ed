/*
 * Loads the dungeon buff table, where each row has a name, two dialog texts, an image, a weight,
 * an effect with its value, and a benefit id with its value and round count. BuildDB passes the
 * resource to ConfigParse, which fills one dictionary by string ID and one by internal id. GetData
 * reads either dictionary and returns null for an unknown key or before BuildDB. Clear empties
 * both dictionaries but keeps them.
 */
using System.Collections;
using System.Collections.Generic;

public class DungeonBuffStaticInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "name")]
    public string Name;
    [Config(Name = "dialog_1")]
    public string Dialog1;
    [Config(Name = "dialog_2")]
    public string Dialog2;
    [Config(Name = "image")]
    public string Image;
    [Config(Name = "weight")]
    public float Weight;


    [Config(Name = "effect")]
    public string Effect;
    [Config(Name = "effect_value")]
    public float EffectValue;
    [Config(Name = "benefit")]
    public int Benefit;
    [Config(Name = "benefit_value")]
    public float BenefitValue;
    [Config(Name = "benefit_round")]
    public int BenefitRound;

    public string ImageFullPath
    {
        get
        {
            // The image name is appended to the NPC prefab folder; for example, "a" becomes
            // Prefabs/Npc/a.
            return "Prefabs/Npc/" + Image;
        }
    }
}

public class ConfigDungeonBuff
{
    Dictionary<string, DungeonBuffStaticInfo> _datas;
    Dictionary<int, DungeonBuffStaticInfo> _dicByUniqueId;

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<DungeonBuffStaticInfo, string>(res as Hashtable, "ID", out _datas, out _dicByUniqueId);
    }

    public DungeonBuffStaticInfo GetData(int internalId)
    {
        if (_dicByUniqueId != null && _dicByUniqueId.ContainsKey(internalId))
        {
            return _dicByUniqueId[internalId];
        }

        return null;
    }

    public DungeonBuffStaticInfo GetData(string id)
    {
        if (_datas != null && _datas.ContainsKey(id))
        {
            return _datas[id];
        }

        return null;
    }

    public void Clear()
    {
        if (_datas != null)
        {
            _datas.Clear();
        }

        if (_dicByUniqueId != null)
        {
            _dicByUniqueId.Clear();
        }
    }
}
