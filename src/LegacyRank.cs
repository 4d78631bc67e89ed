/// <summary>
/// The two highest alliance member titles, by the member title number: the leader (chancellor)
/// and the deputy leader (viceroy).
/// </summary>
public enum LegacyRank
{
    viceroy = 5,
    chancellor = 6,
}
