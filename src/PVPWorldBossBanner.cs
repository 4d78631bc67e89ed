/*
 * Shows a world boss tile's localized name and level from the boss config, and places the circle
 * just to the left of the rendered name.
 */
using UnityEngine;
using DB;

public class PVPWorldBossBanner : SpriteBanner
{
    [SerializeField]
    protected TextMesh m_bossName;

    [SerializeField]
    protected TextMesh m_bossLevel;

    [SerializeField]
    protected UISpriteMesh m_circle;

    public PVPWorldBossBanner() { }

    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);

        DB.WorldBossData data = tile.WorldBossData;
        if (data != null)
        {
            // Without a config row the texts keep their previous values, but the circle is still
            // repositioned.
            WorldBossStaticInfo info = ConfigManager.inst.DB_WorldBoss.GetData( data.configId );
            if (info != null)
            {
                m_bossName.text = info.LocalName;
                m_bossLevel.text = info.Level.ToString();
            }

            // Update position
            if (m_bossName)
            {
                Bounds bound = m_bossName.GetComponent<Renderer>().bounds;
                Vector3 min = new Vector3(bound.min.x, bound.center.y, bound.center.z);
                min = m_bossName.transform.InverseTransformPoint(min);
                // Shifting left by half the circle's width sets its position that far past the
                // name's left edge; a width of 40 moves it 20 units in the name's local space.
                min.x = min.x - m_circle.width * 0.5f;
                m_circle.transform.localPosition = min;
            }
        }
    }
}
