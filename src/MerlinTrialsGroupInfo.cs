/// <summary>
/// One trial of Merlin's trials (a row of merlin_trials_group.json): the weekday it runs on, its
/// name, its pictures and whether the player's dragon joins its marches.
/// </summary>
public class MerlinTrialsGroupInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    /// <summary>
    /// Day index of the week (0 to MerlinTrialsHelper.MAX_DAY - 1) on which the trial runs.
    /// </summary>
    [Config(Name = "day")]
    public int day;

    [Config(Name = "name")]
    public string name;

    [Config(Name = "image")]
    public string image;

    [Config(Name = "type_icon")]
    public string typeIcon;

    [Config(Name = "effect")]
    public string effect;

    /// <summary>
    /// The effect shown over the trial's picture in its detail popup.
    /// </summary>
    [Config(Name = "detail_effect")]
    public string detailEffect;

    /// <summary>
    /// HTML colour of the trial's backdrop, e.g. "#3A5F8C".
    /// </summary>
    [Config(Name = "background_color")]
    public string backgroundColor;

    /// <summary>
    /// Greater than 0 when the player's dragon can march to the trial.
    /// </summary>
    [Config(Name = "use_dragon")]
    public int useDragon;

    /// <summary>
    /// The days of the week the trial opens on: its one day.
    /// </summary>
    public int[] OpenDays
    {
        get { return new[] { day }; }
    }

    public string LocName
    {
        get { return Utils.XLAT(name); }
    }

    public string ImagePath
    {
        get { return "Texture/MerlinTrials/" + image; }
    }

    /// <summary>
    /// A sprite name of the trials' atlas.
    /// </summary>
    public string TypeIconPath
    {
        get { return typeIcon; }
    }

    public string EffectPath
    {
        get { return "Prefab/VFX/MerlinTrials/" + effect; }
    }

    public string DetailEffectPath
    {
        get { return "Prefab/VFX/MerlinTrials/" + detailEffect; }
    }
}
