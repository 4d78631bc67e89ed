/// <summary>
/// The types of the alliance building rows (AllianceBuildingStaticInfo.type) that the rename
/// list and the building table ask for by name.
/// </summary>
public static class AllianceBuildType
{
    public const int FORTRESS = 0;
    public const int TURRET = 1;
    public const int WAREHOUSE = 2;
    public const int HOSPITAL = 8;
}
