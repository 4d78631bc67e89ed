/// <summary>
/// The handle of one asynchronous prefab spawn. Setting cancel before the prefab arrives makes the
/// spawn produce nothing and skip its callback.
/// </summary>
public class PrefabSpawnRequestEx
{
    public bool cancel;
}
