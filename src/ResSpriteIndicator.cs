/// <summary>
/// Which tiles get the march marker: resource tiles, where marches gather.
/// </summary>
public static class ResSpriteIndicator
{
    public static bool CanHaveIndicator(TileData tile)
    {
        return tile != null && tile.IsResourceType;
    }
}
