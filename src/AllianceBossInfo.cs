using System.Collections.Generic;

/// <summary>
/// A boss the alliance can summon at its portal: its level, images, and the fund, honor and
/// items it gives when beaten (shared by rank, AllianceBossRankRewardInfo). A row of
/// alliance_boss.json.
/// </summary>
public class AllianceBossInfo
{
    private const string IMAGE_ROOT_PATH = "Texture/AllianceBoss/";

    public int internalId;

    /// <summary>
    /// The localization key of the boss's name.
    /// </summary>
    [Config(Name = "name")]
    public string name;

    [Config(Name = "boss_level")]
    public int bossLevel;

    [Config(Name = "image")]
    public string image;

    [Config(Name = "stage_image")]
    public string stageImage;

    [Config(Name = "fund")]
    public int fund;

    [Config(Name = "honor")]
    public int honor;

    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;

    public string ImagePath
    {
        get { return IMAGE_ROOT_PATH + image; }
    }

    public string StageImagePath
    {
        get { return IMAGE_ROOT_PATH + stageImage; }
    }

    /// <summary>
    /// The item rewards, in the order of the config cell.
    /// </summary>
    public List<Reward.RewardsValuePair> AllRewards
    {
        get { return Rewards == null ? new List<Reward.RewardsValuePair>() : Rewards.GetRewards(); }
    }
}
