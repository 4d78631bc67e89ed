/*
 * Keeps one background quad alive for a kingdom only while the kingdom's rectangle overlaps the
 * viewport: CullAndShow spawns or releases it, and Dispose releases it.
 */
using UnityEngine;
using Debug = DebugEx;

public class KingdomView
{
    private GameObject m_Quad;
    private KingdomData m_Kingdom;

    #region ================================================== CONSTRUCTION
    public KingdomView(KingdomData kingdom)
    {
        m_Kingdom = kingdom;
    }
    #endregion

    public bool Showing
    {
        // Uses Unity's object-to-bool conversion, so a quad that has been destroyed also reads as
        // not showing.
        get { return m_Quad; }
    }

    public void CullAndShow(Rect viewport, Transform transform)
    {
        if (viewport.Overlaps(m_Kingdom.Dimension, true))
            ShowBackground(transform);
        else
            HideBackground();
    }

    public void Dispose()
    {
        HideBackground();
    }

    private void ShowBackground(Transform transform)
    {
        // Calls made while the quad is already shown spawn nothing, and a null parent skips
        // spawning.
        if (!m_Quad && transform)
        {
            // Centers the quad on the kingdom cell, below Dimension.y: with Dimension at (200,400)
            // and PixelsPerKingdom (100,80), the position is (250,360).
            var position = new Vector3(m_Kingdom.Dimension.x + 0.5f*m_Kingdom.MapData.PixelsPerKingdom.x,
                m_Kingdom.Dimension.y - 0.5f*m_Kingdom.MapData.PixelsPerKingdom.y, 0);
            m_Quad = PrefabManagerEx.Instance.Spawn(m_Kingdom.PrefabName, transform);
            m_Quad.transform.localPosition = position;
            m_Quad.transform.localScale = new Vector3(m_Kingdom.MapData.PixelsPerKingdom.x,
                m_Kingdom.MapData.PixelsPerKingdom.y);
        }
    }

    private void HideBackground()
    {
        if (m_Quad != null)
        {
            PrefabManagerEx.Instance.Destroy(m_Quad);
            m_Quad = null;
        }
    }
}
