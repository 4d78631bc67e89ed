namespace DB
{
    /// <summary>
    /// Which store history "allianceStore:getStoreHistory" gives ("type"): 1 is the fund store's
    /// (AllianceStoreFundPanel sends the number), 2 the honor store's.
    /// </summary>
    public enum AllianceRecordResourceType
    {
        HONOR = 2,
    }
}
