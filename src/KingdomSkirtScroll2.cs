/*
 * Single-layer edge strip: SetKingdom places it on the chosen kingdom edge at z 0 with unit scale,
 * and Update scrolls its texture vertically.
 */
using UnityEngine;

public class KingdomSkirtScroll2 : MonoBehaviour
{
    public enum Boundary
    {
        BOTTOM = 0,
        TOP = 1,
        LEFT = 2,
        RIGHT = 3
    }

    [SerializeField]
    private MeshRenderer m_Renderer;

    private float m_CurrentOffset = 0f;
    [SerializeField]
    private float m_Speed = 1f;

    private Vector2 m_UVCache = new Vector2();

    /// <summary>
    /// Uses the same edge midpoints and rotations as KingdomSkirtScroll, but z stays 0 and the
    /// texture scale is left as the material has it.
    /// </summary>
    public void SetKingdom(KingdomData kingdom, Boundary boundary)
    {
        if (boundary == Boundary.LEFT)
        {
            transform.localPosition = new Vector3(
                kingdom.Dimension.x,
                kingdom.Dimension.y + 0.5f * kingdom.Dimension.height,
                0f);
            transform.localRotation = Quaternion.Euler(0f, -90f, 90f);
        }
        else if (boundary == Boundary.TOP)
        {
            transform.localPosition = new Vector3(
                kingdom.Dimension.x + 0.5f * kingdom.Dimension.width,
                kingdom.Dimension.y,
                0f);
            transform.localRotation = Quaternion.Euler(-90, 0f, 0f);

        }
        else if (boundary == Boundary.RIGHT)
        {
            transform.localPosition = new Vector3(
                kingdom.Dimension.x + kingdom.Dimension.width,
                kingdom.Dimension.y + 0.5f * kingdom.Dimension.height,
                0f);
            transform.localRotation = Quaternion.Euler(0f, -90f, 90f);

        }
        else if (boundary == Boundary.BOTTOM)
        {
            transform.localPosition = new Vector3(
                kingdom.Dimension.x + 0.5f * kingdom.Dimension.width,
                kingdom.Dimension.y + kingdom.Dimension.height,
                0f);
            transform.localRotation = Quaternion.Euler(-90, 0f, 0f);

        }

        // Unit scale on every edge, so the strip's size comes from its mesh and not from the
        // kingdom size.
        transform.localScale = Vector3.one;
    }

    private void Update()
    {
        // The offset falls each frame and % keeps the sign, so it stays in (-1, 0]; -0.98 minus
        // 0.05 gives -1.03, which wraps to -0.03.
        m_CurrentOffset -= m_Speed * Time.deltaTime;
        m_CurrentOffset %= 1f;

        if (m_Renderer != null)
        {
            m_UVCache.Set(0f, m_CurrentOffset);
            m_Renderer.material.SetTextureOffset("_MainTex", m_UVCache);
        }
    }
}
