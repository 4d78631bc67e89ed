/// <summary>
/// Bag kinds for Hero and DragonKnight, plus None at value 2.
/// </summary>
public enum BagType
{
    Hero,
    DragonKnight,
    None
}
