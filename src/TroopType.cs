/// <summary>
/// The troop classes. The five marching classes come first and in this order, since arrays of
/// five (the parade ground's bars and counts) are indexed by (int)TroopType; max is their count.
/// Traps and the unknown type lie beyond max, so per-class tables skip them.
/// </summary>
public enum TroopType
{
    class_infantry = 0,
    class_ranged,
    class_cavalry,
    class_artyclose,
    class_artyfar,
    max,
    class_trap,
    invalid,
}
