/// <summary>
/// Two alliance store kinds, Fund and Honor, with values 0 and 1.
/// </summary>
public enum AllianceStoreType
{
    Fund,
    Honor
}
