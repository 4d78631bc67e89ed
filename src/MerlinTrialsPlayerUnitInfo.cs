/// <summary>
/// The troops the player can send to a trial's battle (a row of
/// merlin_trials_player_unit.json): unit internal id to count.
/// </summary>
public class MerlinTrialsPlayerUnitInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "units", CustomParse = true, CustomType = typeof(UnitGroup))]
    public UnitGroup units;
}
