/*
 * Places a strip along one edge of a kingdom's rectangle and scrolls two texture layers along it
 * at separate speeds. SetKingdom sets the position, rotation and scale and the texture repeat;
 * Update then advances both offsets each frame, wrapping them at that repeat count. SetKingdom
 * should run before the first Update, because m_UVScale starts at 0.
 */
using UnityEngine;

public class KingdomSkirtScroll : MonoBehaviour
{
    public enum Boundary
    {
        BOTTOM = 0,
        TOP = 1,
        LEFT = 2,
        RIGHT = 3
    }

    [SerializeField]
    private MeshRenderer m_Layer0;
    [SerializeField]
    private MeshRenderer m_Layer1;

    /// <summary>
    /// Horizontal texture offsets for each layer, kept below m_UVScale by the modulo in Update.
    /// </summary>
    private float m_CurrentOffset0 = 0f;
    private float m_CurrentOffset1 = 0f;
    [SerializeField]
    private float m_Speed0 = 1f;
    [SerializeField]
    private float m_Speed1 = 1f;

    private Vector2 m_UVCache = new Vector2();
    private float m_UVScale = 0f;

    public void SetKingdom(KingdomData kingdom, float height, Boundary boundary)
    {
        // Left and right edges use the kingdom height for scale (negated, as Dimension.height is
        // negative), top and bottom use the width, so the strip length matches the edge it sits on.
        if (boundary == Boundary.LEFT)
        {
            // The strip's centre sits on the middle of the edge at z = -0.5 × height; with x 0, y
            // 0, kingdom height -80 and strip height 10, the left strip sits at (0, -40, -5) with
            // scale (80, 10, 1).
            transform.localPosition = new Vector3(
                kingdom.Dimension.x,
                kingdom.Dimension.y + 0.5f * kingdom.Dimension.height,
                -0.5f * height);
            transform.localRotation = Quaternion.Euler(0f, -90f, 90f);

            transform.localScale = new Vector3(-kingdom.Dimension.height, height, 1f);
        }
        else if (boundary == Boundary.TOP)
        {
            transform.localPosition = new Vector3(
                kingdom.Dimension.x + 0.5f * kingdom.Dimension.width,
                kingdom.Dimension.y,
                -0.5f * height);
            transform.localRotation = Quaternion.Euler(-90, 0f, 0f);

            transform.localScale = new Vector3(kingdom.Dimension.width, height, 1f); 
        }
        else if (boundary == Boundary.RIGHT)
        {
            transform.localPosition = new Vector3(
                kingdom.Dimension.x + kingdom.Dimension.width,
                kingdom.Dimension.y + 0.5f * kingdom.Dimension.height,
                -0.5f * height);
            transform.localRotation = Quaternion.Euler(0f, -90f, 90f);

            transform.localScale = new Vector3(-kingdom.Dimension.height, height, 1f); 
        }
        else if (boundary == Boundary.BOTTOM)
        {
            transform.localPosition = new Vector3(
                kingdom.Dimension.x + 0.5f * kingdom.Dimension.width,
                kingdom.Dimension.y + kingdom.Dimension.height,
                -0.5f * height);
            transform.localRotation = Quaternion.Euler(-90, 0f, 0f);

            transform.localScale = new Vector3(kingdom.Dimension.width, height, 1f); 
        }

        // Every edge uses the kingdom width here, so a width of 100 and a strip height of 10
        // repeat the texture 10 times across the strip.
        m_UVScale = kingdom.Dimension.width / height;
        m_UVCache.Set(m_UVScale, 1f);
        // Reading .material gives each renderer its own material instance, so these settings do
        // not reach other renderers that share the asset.
        m_Layer0.material.SetTextureScale("_MainTex", m_UVCache);
        m_Layer1.material.SetTextureScale("_MainTex", m_UVCache);
    }

    private void Update()
    {
        // With speed 1 and m_UVScale 10, an offset that reaches 10.3 wraps to 0.3.
        m_CurrentOffset0 += m_Speed0 * Time.deltaTime;
        m_CurrentOffset0 %= m_UVScale;
        m_CurrentOffset1 += m_Speed1 * Time.deltaTime;
        m_CurrentOffset1 %= m_UVScale;

        if (m_Layer0 != null)
        {
            m_UVCache.Set(m_CurrentOffset0, 0f);
            m_Layer0.material.SetTextureOffset("_MainTex", m_UVCache);
        }

        if (m_Layer1 != null)
        {
            m_UVCache.Set(m_CurrentOffset1, 0f);
            m_Layer1.material.SetTextureOffset("_MainTex", m_UVCache);
        }
    }
}
