/// <summary>
/// Holds an integer x and y pair as component data.
/// </summary>
public class XYComponentData : IComponentData
{
    public int x;
    public int y;
}
