using System.Collections.Generic;

/// <summary>
/// The resources a scout or watchtower report found in a city, with the part still lying
/// uncollected in its resource buildings, by resource name.
/// </summary>
public class ResourceWithUnCollectComponentData : IComponentData
{
    public long food;
    public long wood;
    public long ore;
    public long silver;
    public Dictionary<string, string> collect;
}
