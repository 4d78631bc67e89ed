/// <summary>
/// Kinds of gems, as the gem table (equipment_gem) and the equipment gem slot rules name them.
/// </summary>
public static class GemConstant
{
    /// <summary>
    /// Whose equipment a gem fits: the lord's (gemstones) or the dragon knight's (runestones).
    /// The gem table's slot_type names them.
    /// </summary>
    public enum SlotType
    {
        lord = 1,
        dragon_knight = 2
    }

    /// <summary>
    /// The gem table's gem_type and the type a gem slot asks for ("type#level" in an equipment's
    /// gem_slot_param). NORMAL gems carry benefits and stack by config; EXP gems carry no benefit,
    /// only experience to feed other gems, and do not take room in the gem bag; a bell stone is
    /// used even when the gem bag is full. The refine dialog names the exp gems blue (blue stones,
    /// listed first as the richest food), the enhance popup names them Exp: blue is the same type.
    /// </summary>
    public enum GemType
    {
        NORMAL = 1,
        EXP = 2,
        bellStone = 3,
        blue = EXP
    }
}
