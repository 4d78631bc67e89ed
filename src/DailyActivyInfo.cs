using I2.Loc;

/// <summary>
/// One daily activity (daily_reward_type): what the player does, how many points it gives (Score
/// for each Value done, up to MaxScore), from which stronghold level it opens, its icon and the
/// place its goto button leads to (a quest link).
/// </summary>
public class DailyActivyInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "loc_name_id")]
    public string LocName;
    [Config(Name = "loc_description_id")]
    public string LocDesc;
    [Config(Name = "image")]
    public string Image;
    [Config(Name = "image_type")]
    public string ImageType;
    [Config(Name = "value")]
    public int Value;
    [Config(Name = "score")]
    public int Score;
    [Config(Name = "max_score")]
    public int MaxScore;
    [Config(Name = "unlock_level")]
    public int UnlockLevel;
    [Config(Name = "goto_id")]
    public int GotoId;

    public string Name
    {
        get { return ScriptLocalization.Get(LocName, true); }
    }

    public string Desc
    {
        get { return ScriptLocalization.Get(LocDesc, true); }
    }

    /// <summary>
    /// The icon's texture path, by ImageType: daily-reward textures for "daily", item textures for
    /// the others.
    /// </summary>
    public string ImagePath
    {
        get
        {
            if (ImageType == "daily")
                return "Texture/Daily_reward/" + Image;
            return Utils.GetUITextPath() + Image;
        }
    }
}
