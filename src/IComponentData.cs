/// <summary>
/// What a render component (ComponentRenderBase) is fed with and builds its UI from.
/// </summary>
public interface IComponentData
{
}
