using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One battle of a trial (a row of merlin_trials_main.json): its trial and level, its order in
/// the trial (number), the enemy city it shows on the level's map, the troops the player marches
/// with, its rewards and the packages of its mystery shop.
/// </summary>
public class MerlinTrialsMainInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    /// <summary>
    /// Internal id of the trial (MerlinTrialsGroupInfo).
    /// </summary>
    [Config(Name = "trial_id")]
    public int trialId;

    /// <summary>
    /// Internal id of the level (MerlinTrialsLayerInfo).
    /// </summary>
    [Config(Name = "layer_id")]
    public int layerId;

    /// <summary>
    /// 1-based order of the battle in its trial; the server counts a trial's progress in it.
    /// </summary>
    [Config(Name = "number")]
    public int number;

    [Config(Name = "name")]
    public string name;

    [Config(Name = "icon")]
    public string icon;

    [Config(Name = "city_image")]
    public string cityImage;

    [Config(Name = "monster_image")]
    public string monsterImage;

    [Config(Name = "city_level")]
    public int cityLevel;

    /// <summary>
    /// Column and row of the city's slot on the level's map (the slot object "city_X_Y"); row 0
    /// is the lower one.
    /// </summary>
    [Config(Name = "coordinate_x")]
    public int coordinateX;

    [Config(Name = "coordinate_y")]
    public int coordinateY;

    /// <summary>
    /// Internal ids of MerlinTrialsRewardsInfo rows.
    /// </summary>
    [Config(Name = "daily_reward_id")]
    public int dailyRewardId;

    [Config(Name = "first_reward_id")]
    public int firstRewardId;

    /// <summary>
    /// The march capacity the player starts the battle with.
    /// </summary>
    [Config(Name = "init_march_capacity")]
    public int initMarchCapacity;

    /// <summary>
    /// Internal id of the MerlinTrialsPlayerUnitInfo row: the troops the player can send.
    /// </summary>
    [Config(Name = "player_unit_id")]
    public int playerUnitId;

    /// <summary>
    /// Internal ids of the MerlinTrialsShopSpecificInfo packages the battle's mystery shop sells.
    /// </summary>
    [Config(Name = "iap_ids", IsArrayList = true)]
    public ArrayList iapIds;

    public string LocName
    {
        get { return Utils.XLAT(name); }
    }

    public string IconPath
    {
        get { return "Texture/MerlinTrials/" + icon; }
    }

    public string CityImagePath
    {
        get { return "Prefab/UI/MerlinTrials/" + cityImage; }
    }

    public string MonsterImagePath
    {
        get { return "Texture/MerlinTrials/" + monsterImage; }
    }

    /// <summary>
    /// 1-based order of the battle in its level; 0 when the level's battles are not configured.
    /// </summary>
    public int TrialIndex
    {
        get
        {
            List<MerlinTrialsMainInfo> battles = ConfigManager.inst.DB_MerlinTrialsMain.GetAllByLayerId(trialId, layerId);
            return battles == null ? 0 : battles.IndexOf(this) + 1;
        }
    }

    /// <summary>
    /// The packages of the battle's mystery shop, in the order of iap_ids; ids the shop table
    /// lacks are skipped.
    /// </summary>
    public List<MerlinTrialsShopSpecificInfo> MerlinTrialsIapInfoList
    {
        get
        {
            List<MerlinTrialsShopSpecificInfo> result = new List<MerlinTrialsShopSpecificInfo>();
            if (iapIds == null)
                return result;
            for (int i = 0; i < iapIds.Count; i++)
            {
                int id;
                if (iapIds[i] == null || !int.TryParse(iapIds[i].ToString(), out id))
                    continue;
                MerlinTrialsShopSpecificInfo info = ConfigManager.inst.DB_MerlinTrialsShopSpecific.Get(id);
                if (info != null)
                    result.Add(info);
            }
            return result;
        }
    }
}
