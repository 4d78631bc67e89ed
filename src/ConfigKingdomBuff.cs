/*
 * Loads kingdom buff rows through a fresh ConfigParse on each BuildDB and serves them by internal
 * id or string id. BuildDB also collects every parsed row that is non-null and has a non-empty id
 * into _kingdomBuffInfoList. Each build appends to what earlier builds added.
 */
using DB;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KingdomBuffInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string id;

    [Config(Name = "icon")]
    public string icon;

    [Config(Name = "effect_time")]
    public int effectTime;

    [Config(Name = "open_type")]
    public string openType;

    [Config(Name = "open_param_1")]
    public string openParam1;

    [Config(Name = "open_param_2")]
    public string openParam2;

    [Config(Name = "kingdom_benefit")]
    public int benefitId;

    [Config(Name = "kingdom_benefit_value")]
    public float benefitValue;

    /// <summary>
    /// Icon names are resolved under Texture/KingdomBuffIcons; for example, icon "x" gives
    /// "Texture/KingdomBuffIcons/x".
    /// </summary>
    public string ImagePath
    {
        get
        {
            return "Texture/KingdomBuffIcons/" + this.icon;
        }
    }
}

public class ConfigKingdomBuff
{
    private Dictionary<string, KingdomBuffInfo> _datas;
    private Dictionary<int, KingdomBuffInfo> _dicByUniqueId;
    private List<KingdomBuffInfo> _kingdomBuffInfoList = new List<KingdomBuffInfo>();

    public ConfigKingdomBuff()
    {
    }
    public void BuildDB(object res)
    {
        ConfigParse parser = new ConfigParse();
        parser.Parse<KingdomBuffInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);
        Dictionary<string, KingdomBuffInfo>.ValueCollection.Enumerator iter = _datas.Values.GetEnumerator();
        while (iter.MoveNext())
        {
            // Skips null rows and rows without an id, so the list holds only entries that have an
            // id.
            if (iter.Current == null)
            {
                continue;
            }

            if (string.IsNullOrEmpty(iter.Current.id))
            {
                continue;
            }
            this._kingdomBuffInfoList.Add(iter.Current);
        }
    }

    /// <summary>
    /// Both getters return null for an unknown key and need BuildDB to have filled the maps first.
    /// </summary>
    public KingdomBuffInfo Get(int interalId)
    {
        if (this._dicByUniqueId.ContainsKey(interalId))
        {
            return this._dicByUniqueId[interalId];
        }
        return null;
    }

    public KingdomBuffInfo Get(string id)
    {
        if (this._datas.ContainsKey(id))
        {
            return this._datas[id];
        }
        return null;
    }
}
