namespace MapHUDAlliance
{
    /// <summary>
    /// The alliance buildings by the type of their config row (AllianceBuildingStaticInfo.type):
    /// fortress (City) and turret (Flag), warehouse, the four resource buildings, temple,
    /// hospital and the boss portal.
    /// </summary>
    public enum SubType
    {
        City = 0,
        Flag = 1,
        AllianceWarehouse = 2,
        AllianceFarmer = 3,
        AllianceLumberyard = 4,
        AllianceMiner = 5,
        AllianceWorker = 6,
        AllianceTemple = 7,
        AllianceHospital = 8,
        AllianceBoss = 9,
    }

    /// <summary>
    /// The building types whose rows the name lookups list (numbered as SubType).
    /// </summary>
    public enum AllianceBuildingTotalType
    {
        Fortress = SubType.City,
        AllianceTemple = SubType.AllianceTemple,
    }
}
