/// <summary>
/// What stands on a kingdom tile, by the number the server and the tileset files use. The order
/// matters: the four resource kinds are consecutive, every type from WonderFort on takes its
/// prefab from the map's default assets, and a type at or past MAX is unknown to this client.
/// </summary>
public enum TileType
{
    None = 0,
    Terrain = 1,
    Water = 2,
    Mountain = 3,
    StaticTerrain = 4,
    City = 5,
    Camp = 6,
    Resource1 = 7,
    Resource2 = 8,
    Resource3 = 9,
    Resource4 = 10,
    Encounter = 11,
    AllianceFortress = 12,
    AllianceWarehouse = 13,
    AllianceSuperMine = 14,
    AlliancePortal = 15,
    AllianceHospital = 16,
    AllianceTemple = 17,
    WorldBoss = 18,
    KingdomBoss = 19,
    Digsite = 20,
    GveCamp = 21,
    EventVisitNPC = 22,
    PitMine = 23,
    WonderTree = 24,
    WonderFort = 25,
    Wonder = 26,
    WonderTower = 27,
    MAX = 28,
}
