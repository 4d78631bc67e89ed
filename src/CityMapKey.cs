/// <summary>
/// Names a building of the city map: its owner, its city and its id.
/// </summary>
public struct CityMapKey : System.IEquatable<CityMapKey>
{
    public long uid;
    public long cityId;
    public long buildingId;

    public bool Equals(CityMapKey other)
    {
        return uid == other.uid && cityId == other.cityId && buildingId == other.buildingId;
    }

    public override bool Equals(object obj)
    {
        return obj is CityMapKey && Equals((CityMapKey)obj);
    }

    public override int GetHashCode()
    {
        return uid.GetHashCode() ^ (cityId.GetHashCode() * 397) ^ (buildingId.GetHashCode() * 7919);
    }
}
