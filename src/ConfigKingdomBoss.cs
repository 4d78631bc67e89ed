/*
 * Holds kingdom boss rows and looks them up by string ID or internal id. BuildDB lets ConfigParse
 * fill both maps, and the string map is public. Units and the three reward fields are marked for
 * custom parsing into UnitGroup and Reward. The two members at the end turn the row's localization
 * keys into display text.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KingdomBossStaticInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "Units", CustomParse = true, CustomType = typeof(UnitGroup))]
    public UnitGroup Units;

    [Config(Name = "boss_level")]
    public int BossLevel;

    [Config(Name = "player_power")]
    public long PlayerPower;

	[Config(Name = "hp")]
	public long HP;

    [Config(Name = "name")]
    public string Name;

    [Config(Name = "type")]
    public string Type;

    [Config(Name = "boss_talk_1")]
    public string BossTalk1;

    [Config(Name = "boss_talk_2")]
    public string BossTalk2;

    [Config(Name = "boss_talk_3")]
    public string BossTalk3;

    [Config(Name = "boss_talk_4")]
    public string BossTalk4;

    [Config(Name = "boss_talk_5")]
    public string BossTalk5;

    [Config(Name = "BaseRewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward BaseRewards;

    [Config(Name = "KillRewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward KillRewards;

    [Config(Name = "AdvanceRewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward AdvanceRewards;

    /// <summary>
    /// Localizes Name with the boss level passed as parameter "0"; for example, BossLevel 12 is
    /// passed as the string "12".
    /// </summary>
    public string LocalName
    {
        get {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("0", this.BossLevel.ToString());
            return ScriptLocalization.GetWithPara(this.Name, para, true);
        }
    }

    public string GetTalk()
    {
        // The int overload of Range excludes its upper bound, so randomNum is 1 to 5 and one of
        // the five talk keys is always picked; the default branch would leave an empty key.
        int randomNum = UnityEngine.Random.Range(1, 6);
        string locName = string.Empty;
        switch (randomNum)
        {
            case 1:
                locName = this.BossTalk1;
                break;
            case 2:
                locName = this.BossTalk2;
                break;
            case 3:
                locName = this.BossTalk3;
                break;
            case 4:
                locName = this.BossTalk4;
                break;
            case 5:
                locName = this.BossTalk5;
                break;
            default:
                break;
        }
        return ScriptLocalization.Get(locName, true);
    }
}

public class ConfigKingdomBoss
{
    public Dictionary<string, KingdomBossStaticInfo> datas;
    Dictionary<int, KingdomBossStaticInfo> dicByUniqueId;
    ConfigParse parse = new ConfigParse();

    public ConfigKingdomBoss()
    {
        
    }

    public void BuildDB(object res)
    {
        // "ID" matches the field holding the string id, which becomes the key of datas.
        parse.Parse<KingdomBossStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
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

    /// <summary>
    /// Both Contains methods read the maps directly, so BuildDB must have run and Clear must not
    /// have nulled them.
    /// </summary>
    public bool Contains(int internalId)
    {
        return dicByUniqueId.ContainsKey(internalId);
    }

    public bool Contains(string id)
    {
        return datas.ContainsKey(id);
    }

    /// <summary>
    /// Returns null both for an unknown id and after Clear, because it tests the map for null
    /// first.
    /// </summary>
    public KingdomBossStaticInfo GetItem(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;

    }

    public KingdomBossStaticInfo GetItem(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }
}
