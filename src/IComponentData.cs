/// <summary>
/// What a render component (ComponentRenderBase) is fed with and builds its UI from; Data
/// carries what a handler of the rendered item needs back (an item id).
/// </summary>
public class IComponentData
{
    public object Data;
}
