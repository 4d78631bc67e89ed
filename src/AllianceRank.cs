/// <summary>
/// The member titles (AllianceMemberData.title) that rank checks name.
/// </summary>
public enum AllianceRank
{
    Leader = DB.AllianceMemberData.TITLE_HIGH_LORD,
}
