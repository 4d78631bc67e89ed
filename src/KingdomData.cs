/*
 * Describes one kingdom on the map: its kingdom-grid position, an ID from HelixArrayCalaculater,
 * and its pixel rectangle. Reset fills these fields, and KingdomAgent calls it when it reuses a
 * node. CullAndShow passes the viewport to a view that is created on first use, Dispose releases
 * that view and clears the position, and DrawBlockBorders draws debug outlines for each block
 * while the view is showing.
 */
using UnityEngine;

public class KingdomData
{
	private int m_KingdomX;
    private int m_KingdomY;
    private int m_ID;

    private Rect m_Dimension;

    // 代替GameEngine，防止不必要的实例化
    private DynamicMapData m_MapData;

    // 联盟地图界面试图
    private KingdomView m_KingdomView;

    public KingdomData()
    {
    }

    public int KingdomX { get { return m_KingdomX; } }
    public int KingdomY { get { return m_KingdomY; } }

    public string PrefabName { get { return m_MapData.KingdomGround; } }

    public int ID { get { return m_ID; } }

    public Rect Dimension { get { return m_Dimension; } }

    public DynamicMapData MapData { get { return m_MapData; } }

    public void Reset(int kingdomX, int kingdomY, DynamicMapData mapData)
    {
        m_MapData = mapData;
        m_KingdomX = kingdomX;
        m_KingdomY = kingdomY;
        m_ID = HelixArrayCalaculater.GetIndex(kingdomX, kingdomY);

        Vector2 kingdomPixelOrigin = m_MapData.CalculateKingdomPixelOrigin(kingdomX, kingdomY);
        // The height is negative, as for blocks, because pixel y decreases across the kingdom.
        m_Dimension = new Rect(kingdomPixelOrigin.x, kingdomPixelOrigin.y, m_MapData.PixelsPerKingdom.x, -m_MapData.PixelsPerKingdom.y);
    }

    /// <summary>
    /// The view is created on the first cull after a Reset or Dispose, not in Reset.
    /// </summary>
    public void CullAndShow(Rect viewport, Transform transform)
    {
        if (m_KingdomView == null)
        {
            m_KingdomView = new KingdomView(this);
        }

        // HudView ä»£ç†
        m_KingdomView.CullAndShow(viewport, transform);
    }

    /// <summary>
    /// The map data reference is kept. A later Reset supplies the position again, and the view is
    /// recreated on the next cull.
    /// </summary>
    public void Dispose()
    {
        if (m_KingdomView != null)
        {
            m_KingdomView.Dispose();
            m_KingdomView = null;
        }

        m_KingdomX = 0;
        m_KingdomY = 0;
        m_ID = 0;
        m_Dimension = new Rect();
    }

    public bool Showing { get { return (m_KingdomView != null) && m_KingdomView.Showing; } }

    public void DrawBlockBorders(Color color)
    {
        if (!Showing)
            return;

        int numBlockX = (int)m_MapData.BlocksPerKingdom.x;
        int numBlockY = (int)m_MapData.BlocksPerKingdom.y;
        int blockW = (int)m_MapData.PixelsPerBlock.x;
        int blockH = (int)m_MapData.PixelsPerBlock.y;

        // Pixel units are scaled to world units, using the engine's tileMapScale when the engine
        // is available and 0.01 otherwise.
        float scale = 0.01f;
        if (GameEngine.IsAvailable)
            scale = GameEngine.Instance.tileMapScale;

        var origin = new Vector3(m_Dimension.x, m_Dimension.y, 0.0f);

        for (int blockX = 0; blockX < numBlockX; blockX++)
        {
            for (int blockY = 0; blockY < numBlockY; blockY++)
            {
                // Each outline starts at the block's pixel origin; y goes down as blockY grows.
                // Block (1,2) starts at origin.x + blockW and origin.y − 2·blockH.
                var leftBottom = new Vector3(origin.x + blockX * blockW, origin.y - blockY * blockH);
                var rightBottom = new Vector3(leftBottom.x + blockW, leftBottom.y);
                var rightTop = new Vector3(leftBottom.x + blockW, leftBottom.y - blockH);
                var leftTop = new Vector3(leftBottom.x, leftBottom.y - blockH);

                leftBottom *= scale;
                rightBottom *= scale;
                rightTop *= scale;
                leftTop *= scale;

                Debug.DrawLine(leftBottom, rightBottom, color);
                Debug.DrawLine(rightBottom, rightTop, color);
                Debug.DrawLine(rightTop, leftTop, color);
                Debug.DrawLine(leftTop, leftBottom, color);
            }
        }
    }
}
