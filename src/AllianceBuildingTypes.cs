namespace MapHUDAlliance
{
    /// <summary>
    /// The alliance buildings by the type of their config row (AllianceBuildingStaticInfo.type):
    /// fortress (City) and turret (Flag), warehouse, the four resource buildings, the boss portal,
    /// hospital and temple (the dragon altar), as AllianceBuildingItem numbers them.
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
        AllianceBoss = 7,
        AllianceHospital = 8,
        AllianceTemple = 9,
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
