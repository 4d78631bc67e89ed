/*
 * Map data that owns a BlockAgent and a KingdomAgent and sends center, viewport, culling, UI and
 * dispose calls to them. Tile, block and nearest-tile queries go through the block agent.
 * Block-agent callbacks are re-raised as the two public events. GetReferenceAt follows a tile's
 * reference one step, so a multi-tile object resolves to its anchor tile.
 */
using System;
using UnityEngine;

public class DynamicMapData: StaticMapData
{
    private KingdomAgent m_KingdomAgent;
    private BlockAgent m_BlockAgent;

    public string LoadAssetPath = string.Empty;
    public string KingdomGround = string.Empty; // 置灰区域地产

    /// <summary>
    /// The agents are given this instance, and the block agent's callbacks go to the Publish
    /// methods below. Listeners therefore subscribe to this object's events, not the agent's.
    /// </summary>
    public DynamicMapData()
    {
        m_KingdomAgent = new KingdomAgent(this);
        m_BlockAgent = new BlockAgent(this);

        m_BlockAgent.OnRequestKingdomBlock = PublishRequestKingdomBlock;
        m_BlockAgent.OnEnterKingdomBlock = PublishEnterKingdomBlock;
    }
    public event Action OnRequestKingdomBlock;
    public event Action OnEnterKingdomBlock;

    /// <summary>
    /// Both agents are disposed; the leave flag is passed only to the block agent.
    /// </summary>
    public void Dispose(bool leave = true)
    {
        m_KingdomAgent.Dispose();
        m_BlockAgent.Dispose(leave);
    }

    /// <summary>
    /// The block agent is updated before the kingdom agent.
    /// </summary>
    public void UpdateCenter(WorldCoordinate worldCoords)
    {
        m_BlockAgent.UpdateCenter(worldCoords);
        m_KingdomAgent.UpdateCenter(worldCoords);
    }

    public bool NeedRequestEnterKingdom(Coordinate location)
    {
        WorldCoordinate worldCoords = ConvertTileKXYToWorldCoordinate(location);
        return NeedRequestEnterKingdom(worldCoords);
    }

    public bool NeedRequestEnterKingdom(WorldCoordinate worldCoords)
    {
        return m_BlockAgent.NeedRequestEnterKingdom(worldCoords);
    }

    public void UpdateViewport(Rect viewport)
    {
        m_BlockAgent.UpdateViewport(viewport);
        m_KingdomAgent.UpdateViewport(viewport);
    }

    public void CullAndShow(Transform transform)
    {
        m_BlockAgent.CullAndShow(transform);
        m_KingdomAgent.CullAndShow(transform);
    }

    public void UpdateUI()
    {
        m_BlockAgent.UpdateUI();
    }

    public TileData GetTileAt(Coordinate loc)
    {
        return GetTileAt(loc.K, loc.X, loc.Y);
    }

    public TileData GetTileAt(int k, int x, int y)
    {
        var block = GetBlockAt(k, x, y);
        if (block != null)
        {
            return block.GetTileAt(k, x, y);
        }

        return null;
    }

    /// <summary>
    /// Follows one reference step only when both ReferenceX and ReferenceY are set (not −1). Tile
    /// (5,7) referencing (4,6) returns the tile at (4,6), or null if that block is not held. A tile
    /// with no reference is returned as is.
    /// </summary>
    public TileData GetReferenceAt(int k, int x, int y)
    {
        var tile = GetTileAt(k, x, y);
        if (tile != null && tile.ReferenceX != -1 && tile.ReferenceY != -1)
        {
            return GetTileAt(k, tile.ReferenceX, tile.ReferenceY);
        }

        return tile;
    }

    public TileData GetReferenceAt(Coordinate loc)
    {
        return GetReferenceAt(loc.K, loc.X, loc.Y);
    }

    public PVPTile GetPVPTile(Coordinate location)
    {
        var tileData = GetTileAt(location);
        if (tileData != null)
        {
            return tileData.TileView;
        }
        return null;
    }

    /// <summary>
    /// 获取一个距离瞭望塔最近的地块
    /// </summary>
    /// <returns></returns>
    public TileData GetSingleNearFarmOrSwamill(Coordinate location)
    {
        return m_BlockAgent.GetSingleNearFarmOrSwamill(location);
    }

    /// <summary>
    /// 获取一个距离瞭望塔最近的1级怪
    /// </summary>
    /// <returns></returns>
    public TileData GetSingleNearMonster(Coordinate location)
    {
        return m_BlockAgent.GetSingleNearMonster(location);
    }

    public TileData GetNearEmptyTileForCity(Coordinate location, bool ignoreWonderArea)
    {
        return m_BlockAgent.GetNearEmptyTileForCity(location, ignoreWonderArea);
    }

    public BlockData GetBlockAt(Coordinate location)
    {
        return GetBlockAt(location.K, location.X, location.Y);
    }

    public void DrawBlockBorders(Color color)
    {
        m_KingdomAgent.DrawBlockBorders(color);
        m_BlockAgent.DrawBlockID();
    }

    /// <summary>
    /// Converts a pixel position to a tile location first, then looks the block up by location.
    /// </summary>
    private BlockData GetBlockAt(Vector2 point)
    {
        var location = ConvertPixelPositionToTileKXY(point);
        return GetBlockAt(location);
    }

    private BlockData GetBlockAt(int k, int x, int y)
    {
        return m_BlockAgent.GetBlockAt(k, x, y);
    }

    public BlockData GetBlockByID(int blockID)
    {
        return m_BlockAgent.GetBlockByID(blockID);
    }

    // this can be used in any child class, to determine if loaded yet
    public bool IsLoaded { get { return m_BlockAgent.IsLoaded; } }

    void PublishEnterKingdomBlock()
    {
        if (null != OnEnterKingdomBlock)
            OnEnterKingdomBlock();
    }

    void PublishRequestKingdomBlock()
    {
        if (null != OnRequestKingdomBlock)
            OnRequestKingdomBlock();
    }

    /// <summary>
    /// Drops every subscriber to both events; the agent callbacks stay wired.
    /// </summary>
    public void ClearListeners()
    {
        OnRequestKingdomBlock = null;
        OnEnterKingdomBlock = null;
    }
}
