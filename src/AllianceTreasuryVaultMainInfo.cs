/// <summary>
/// A kind of treasure chest: the gold it holds and how many members can claim a share. A row of
/// alliance_treasury_vault_main.json.
/// </summary>
public class AllianceTreasuryVaultMainInfo
{
    /// <summary>
    /// Who sends the chest: the alliance (from its activity score) or a member.
    /// </summary>
    public enum ChestType
    {
        Alliance = 1,
        Personal = 2,
    }

    public int internalId;

    [Config(Name = "type")]
    public ChestType Type;

    [Config(Name = "name")]
    public string ChestName;

    [Config(Name = "gold")]
    public int Gold;

    [Config(Name = "num")]
    public int Num;

    public string LocalChestName
    {
        get { return I2.Loc.ScriptLocalization.Get(ChestName, true); }
    }
}
