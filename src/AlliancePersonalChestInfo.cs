/// <summary>
/// A treasure chest a member receives to send to the alliance: which chest
/// (AllianceTreasuryVaultMainInfo) and how it was earned. A row of alliance_personal_chest.json.
/// </summary>
public class AlliancePersonalChestInfo
{
    public int internalId;

    /// <summary>
    /// The chest's row (AllianceTreasuryVaultMainInfo.internalId).
    /// </summary>
    [Config(Name = "chest_id")]
    public int chestId;

    [Config(Name = "description")]
    public string Description;

    public string LocalDescription
    {
        get { return I2.Loc.ScriptLocalization.Get(Description, true); }
    }
}
