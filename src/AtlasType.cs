/// <summary>
/// Two atlas choices, BasicGui and Gui_2, numbered 0 and 1 by default.
/// </summary>
public enum AtlasType
{
    BasicGui,
    Gui_2
}
