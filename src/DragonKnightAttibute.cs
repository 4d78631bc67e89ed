/// <summary>
/// The dragon knight's attributes. Type2String gives an attribute's short name, the key of the
/// knight's base attributes and of the dungeon's current values, which AttributeCalcHelper maps
/// to the long names of benefit keys.
/// </summary>
public class DragonKnightAttibute
{
    /// <summary>
    /// Names as the profile config's "attribute" column writes them. Strong, Intelligence, Armor
    /// and Constitution are primary attributes; the others derive from them.
    /// </summary>
    public enum Type
    {
        Strong,
        Intelligence,
        Armor,
        Constitution,
        Damge,
        MagiceDamge,
        Defense,
        Health,
        MP,
        SlotLimit,
    }

    public static string Type2String(Type type)
    {
        switch (type)
        {
            case Type.Strong:
                return "str";
            case Type.Intelligence:
                return "int";
            case Type.Armor:
                return "arm";
            case Type.Constitution:
                return "con";
            case Type.Damge:
                return "atk";
            case Type.MagiceDamge:
                return "mtk";
            case Type.Defense:
                return "def";
            case Type.Health:
                return "hp";
            case Type.MP:
                return "mp";
            case Type.SlotLimit:
                return "skill_lim";
        }
        return string.Empty;
    }
}
