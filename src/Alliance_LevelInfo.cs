/// <summary>
/// One alliance level: the experience it starts at and the three benefits it gives (names and
/// descriptions are localization keys; the description takes the value text as "0"). A row of
/// alliance_levels.json.
/// </summary>
public class Alliance_LevelInfo
{
    public int internalId;

    [Config(Name = "level")]
    public int Alliance_Level;

    /// <summary>
    /// The alliance's experience (AllianceData.xp) at which the level starts.
    /// </summary>
    [Config(Name = "exp")]
    public int Experience;

    [Config(Name = "benefit_name_1")]
    public string benefit_name_1;

    [Config(Name = "benefit_des_1")]
    public string benefit_des_1;

    [Config(Name = "benefit_value_des_1")]
    public string benefit_value_des_1;

    [Config(Name = "benefit_name_2")]
    public string benefit_name_2;

    [Config(Name = "benefit_des_2")]
    public string benefit_des_2;

    [Config(Name = "benefit_value_des_2")]
    public string benefit_value_des_2;

    [Config(Name = "benefit_name_3")]
    public string benefit_name_3;

    [Config(Name = "benefit_des_3")]
    public string benefit_des_3;

    [Config(Name = "benefit_value_des_3")]
    public string benefit_value_des_3;
}
