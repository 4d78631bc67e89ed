/// <summary>
/// The runestone handbook of the dragon knight's gems: the gem handbook on the rune panel's
/// layout.
/// </summary>
public class RuneHandbookContent : GemHandbookContent
{
}
