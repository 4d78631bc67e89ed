/*
 * Describes world boss rows and, after BuildDB parses the config keyed by "ID", indexes them by
 * that string and by internal ID. Each record resolves its localized name and description through
 * I2 Localization and builds its texture path from its Type. GetData returns null for unknown
 * keys; Clear nulls both maps, so GetData needs another BuildDB after it.
 */
using System.Collections.Generic;

public class WorldBossStaticInfo
{
    /// <summary>
    /// ImagePath appends Type to this prefix, e.g. Type "dragon" gives "Texture/Monster/dragon".
    /// </summary>
    public const string IMAGE_ROOT_PATH = "Texture/Monster/";
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "dispear_time")]
    public int DispearTime;
    [Config(Name = "name")]
    public string Name;    
    [Config(Name = "type")]
    public string Type;
    [Config(Name = "boss_level")]
    public int Level;
    [Config(Name = "stamina_cost")]
    public int StaminaCost;

    [Config(Name = "Units", CustomParse = true, CustomType = typeof(UnitGroup))]
    public UnitGroup TotalUnits ;
    [Config(Name = "BaseRewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward BaseRewards;
    [Config(Name = "KillRewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward KillRewards;

    [Config(Name = "max_round")]
    public int MaxRound ;

    [Config(Name = "description")]
    public string Desc ;
    /// <summary>
    /// Four name and image pairs for reward display, numbered 1 to 4.
    /// </summary>
    [Config(Name = "reward_display_name_1")]
    public string DisplayItemName_1 ;
    [Config(Name = "reward_display_image_1")]
    public string DisplayItemImage_1 ;
    [Config(Name = "reward_display_name_2")]
    public string DisplayItemName_2 ;
    [Config(Name = "reward_display_image_2")]
    public string DisplayItemImage_2 ;
    [Config(Name = "reward_display_name_3")]
    public string DisplayItemName_3 ;
    [Config(Name = "reward_display_image_3")]
    public string DisplayItemImage_3 ;
    [Config(Name = "reward_display_name_4")]
    public string DisplayItemName_4 ;
    [Config(Name = "reward_display_image_4")]
    public string DisplayItemImage_4 ;

    public string LocalDesc
    {
        get
        {
            // Null or empty keys give an empty string rather than going to the localization
            // lookup.
            if (string.IsNullOrEmpty(Desc))
                return string.Empty;
            return I2.Loc.ScriptLocalization.Get(Desc);
        }
    }

    public string LocalName
    {
        get
        {
            if (string.IsNullOrEmpty(Name))
                return string.Empty;
            return I2.Loc.ScriptLocalization.Get(Name);
        }
    }

    public string ImagePath
    {
        get
        {
            return IMAGE_ROOT_PATH + Type;
        }
    }
}

public class ConfigWorldBoss
{
    private Dictionary<string, WorldBossStaticInfo> m_WorldBossByUniqueId;
    private Dictionary<int, WorldBossStaticInfo> m_WorldBossByInternalId;

    public void BuildDB(object res)
    {
        ConfigParse parser = new ConfigParse();
        parser.Parse<WorldBossStaticInfo, string>(res as System.Collections.Hashtable, "ID", out m_WorldBossByUniqueId, out m_WorldBossByInternalId);
    }

    public WorldBossStaticInfo GetData(int internalId)
    {
        WorldBossStaticInfo bossInfo = null;
        // TryGetValue leaves bossInfo null on a miss, so unknown IDs return null without an
        // exception.
        m_WorldBossByInternalId.TryGetValue(internalId, out bossInfo);
        return bossInfo;
    }

    public WorldBossStaticInfo GetData(string id)
    {
        WorldBossStaticInfo bossInfo = null;
        m_WorldBossByUniqueId.TryGetValue(id, out bossInfo);
        return bossInfo;
    }

    public void Clear()
    {
        if (m_WorldBossByUniqueId != null)
        {
            m_WorldBossByUniqueId.Clear();
            m_WorldBossByUniqueId = null;
        }
        if (m_WorldBossByInternalId != null)
        {
            m_WorldBossByInternalId.Clear();
            m_WorldBossByInternalId = null;
        }
    }
}
