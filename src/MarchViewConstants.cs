/// <summary>
/// Holds one compile-time float constant, Aspect, set to 2.
/// </summary>
public class MarchViewConstants
{
    public const float Aspect = 2;
}
