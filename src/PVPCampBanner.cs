/// <summary>
/// Draws the base sprite banner for a tile, then always clears its name.
/// </summary>
public class PVPCampBanner : SpriteBanner
{
    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);
        Name = string.Empty;
    }
}
