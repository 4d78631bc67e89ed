/// <summary>
/// One level of a trial (a row of merlin_trials_layer.json): its trial (group), its level number
/// and the map shown behind its battles.
/// </summary>
public class MerlinTrialsLayerInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    /// <summary>
    /// Internal id of the trial (MerlinTrialsGroupInfo) the level belongs to.
    /// </summary>
    [Config(Name = "group_id")]
    public int groupId;

    [Config(Name = "level")]
    public int level;

    [Config(Name = "background")]
    public string background;

    public string BackgroundPath
    {
        get { return "Texture/MerlinTrials/" + background; }
    }
}
