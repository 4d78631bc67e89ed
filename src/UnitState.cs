/// <summary>
/// What a hero is doing; a hero starts guarding its city.
/// </summary>
public enum UnitState
{
    guarding,
}
