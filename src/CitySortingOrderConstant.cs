/// <summary>
/// Holds the sorting order value for the city dragon.
/// </summary>
public class CitySortingOrderConstant
{
    public const int CityDragonSortingOrder = 200;
}
