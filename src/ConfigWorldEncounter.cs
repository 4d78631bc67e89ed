/*
 * Describes world encounter rows, indexed by string "id" and by a long internal ID after BuildDB
 * parses the config. Records localize their name and description through I2 Localization and build
 * texture paths from their type, and a static cache on ConfigWorldEncounter builds monster prefab
 * paths. Clear nulls both maps: GetData(long) then returns null, while GetData(string) needs
 * BuildDB again.
 */
using System.Collections;
using System.Collections.Generic;

public class WorldEncounterData
{
    /// <summary>
    /// A long here, and the internal-ID map is keyed by long to match.
    /// </summary>
    public long internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "name")]
    public string name;
    [Config(Name = "image")]
    public string image;
    /// <summary>
    /// The encounter level is kept as a string, not converted to a number.
    /// </summary>
    [Config(Name = "encounter_level")]
    public string level;
    [Config(Name = "type")]
    public string type;
    [Config(Name = "FBRewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward FBRewards;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward Rewards;
    [Config(Name = "reward_display_name_1")]
    public string reward_display_name_1;
    [Config(Name = "reward_display_image_1")]
    public string reward_display_image_1;
    [Config(Name = "reward_display_name_2")]
    public string reward_display_name_2;
    [Config(Name = "reward_display_image_2")]
    public string reward_display_image_2;
    [Config(Name = "reward_display_name_3")]
    public string reward_display_name_3;
    [Config(Name = "reward_display_image_3")]
    public string reward_display_image_3;
    [Config(Name = "reward_display_name_4")]
    public string reward_display_name_4;
    [Config(Name = "reward_display_image_4")]
    public string reward_display_image_4;
    [Config(Name = "reward_display_name_5")]
    public string reward_display_name_5;
    [Config(Name = "reward_display_image_5")]
    public string reward_display_image_5;
    [Config(Name = "cost_energy")]
    public int cost_energy;
    [Config(Name = "recommended_power")]
    public int recommended_power;
    [Config(Name = "monster_description")]
    public string monster_description = string.Empty;

	public string Name
	{
		get
		{
			// Unlike WorldBossStaticInfo, there is no empty check; the key goes straight to the
			// lookup.
			return I2.Loc.ScriptLocalization.Get(name);
		}
	}

    public string Desc
    {
        get
        {
            return I2.Loc.ScriptLocalization.Get(monster_description);
        }
    }

    public string MonsterImage
    {
        get
        {
            // Same prefix as WorldBossStaticInfo.IMAGE_ROOT_PATH.
            return "Texture/Monster/" + type;
        }
    }
}

public class ConfigWorldEncounter
{
    private Dictionary<string, WorldEncounterData> datas;
    private Dictionary<long, WorldEncounterData> dicByUniqueId;

    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<WorldEncounterData, string>(res as System.Collections.Hashtable, "id", out datas, out dicByUniqueId);
    }

    public WorldEncounterData GetData(long internalId)
    {
        // Null-guarded, so it returns null both after Clear and for unknown IDs.
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public WorldEncounterData GetData(string id)
    {
        if (datas.ContainsKey(id))
            return datas[id];
        return null;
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
	/// Static, so it is shared by every instance and untouched by Clear; it grows by one entry per
	/// distinct type requested.
	/// </summary>
	private static Dictionary<string, string> _type2path = new Dictionary<string,string>();

	public static string GetMonsterPrefabPath(string type)
	{
		// Builds each path once and later calls return the stored string; e.g. "orc" maps to
		// "Prefab/Monster/orc".
		if (!_type2path.ContainsKey(type))
		{
			_type2path[type] = "Prefab/Monster/" + type;
		}
		return _type2path[type];
	}
}
