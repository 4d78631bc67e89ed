/*
 * Shows a resource tile's level on the shared sprite banner, rewriting the Level text only when
 * the tile's level differs from the one last shown.
 */
using UnityEngine;
using DB;

public class PVPResourceBanner : SpriteBanner
{
    private int m_Level;

    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);

        int l = tile.Level;
        if (m_Level != l)
        {
            m_Level = l;
            Level = l.ToString();
        }
    }
}
