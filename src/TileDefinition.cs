/// <summary>
/// One entry of a map tileset: the tile id, what stands on such a tile, and the name of its
/// prefab. The prefab is spawned by that bare name once UpdatePrefab has routed it.
/// </summary>
public class TileDefinition
{
    public long ID;

    public string PrefabName;

    public TileType TileType;

    /// <summary>
    /// Routes the prefab name to its asset in the tileset's prefab folder.
    /// </summary>
    public void UpdatePrefab(string prefabPath)
    {
        if (string.IsNullOrEmpty(PrefabName))
            return;
        PrefabManagerEx.Instance.AddRouteMapping(PrefabName, prefabPath + PrefabName);
    }
}
