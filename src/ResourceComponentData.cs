/// <summary>
/// The resources of a gather report, as the report's "resource" object gives them.
/// </summary>
public class ResourceComponentData : IComponentData
{
    public long food;
    public long wood;
    public long ore;
    public long silver;
}
