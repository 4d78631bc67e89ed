/*
 * Holds one rectangular block of map tiles and keeps them in step with the camera and with the
 * block's binary terrain asset. Reset moves the block to the block that contains a tile and resets
 * every tile's tile, world and pixel position. BeginLoading then requests the asset, and the
 * callback parses it into the tiles and sets the static-loaded bit; EndLoading sets the dynamic
 * bit. UpdateViewport marks the block dirty, CullAndShow shows or hides tiles when the viewport
 * changes, and UpdateUI refreshes tiles inside the viewport. Search helpers scan the block's tiles
 * for the nearest tile that matches a rule.
 */
using UnityEngine;
using System.IO;
using DB;

public class BlockData
{
    /// <summary>
    /// These are bit flags combined with |=. StaticLoaded and DynamicLoaded are separate bits and
    /// Loaded (3) is both, so IsLoaded needs both parts while CanShow needs either one.
    /// </summary>
    public static class LoadState
    {
        public const int Unloaded = 0;      // no data
        public const int StaticLoaded = 1;  // static terrain data
        public const int DynamicLoaded = 2; // dynamic tile data

        public const int Loaded = 3;
    }

    // 用来初始化静态数据
    public const string TERRAIN_JSON = "TERRAIN";
    public const string REFERENCE_JSON = "REFERENCE";
    public const string X_JSON = "X";
    public const string Y_JSON = "Y";
    public const string X_REF_JSON = "X_REF";
    public const string Y_REF_JSON = "Y_REF";

    private string m_JsonFilePath;
    /// <summary>
    /// Indexed [local x, local y] relative to m_Origin. Cells that InitBlock leaves empty stay
    /// null.
    /// </summary>
    private TileData[,] m_Tiles;
    private int m_State;

    private Coordinate m_Origin = new Coordinate();
    private WorldCoordinate m_WorldOrigin = new WorldCoordinate();
    private Rect m_Dimension = new Rect();

    /// <summary>
    /// Cleared only by a CullAndShow that runs while CanShow is true, so a viewport change that
    /// arrives before any data is loaded is still applied once the block can show.
    /// </summary>
    private bool m_ViewportChanged;
    /// <summary>
    /// Whether the block overlapped the viewport at the last cull, so tiles are hidden only once
    /// when the block leaves view.
    /// </summary>
    private bool m_LastDisplaying;

    public Rect Viewport { get; protected set; }

    public DynamicMapData MapData { get { return m_MapData; } }

    public bool IsLoaded { get { return m_State == LoadState.Loaded; } }
    public bool CanShow { get { return ((m_State & LoadState.StaticLoaded) > 0) || ((m_State & LoadState.DynamicLoaded) > 0); } }

    private DynamicMapData m_MapData;

    public int BlockID { get { return CalculateBlockID(m_Origin.X, m_Origin.Y, m_MapData); } }
    public int KingdomID { get { return m_Origin.K; } }
    public Coordinate Origin { get { return m_Origin; } }
    public WorldCoordinate WorldOrigin { get { return m_WorldOrigin; } }

    /// <summary>
    /// Fills a checkerboard: only cells whose x and y have the same parity get a TileData. (0,0),
    /// (1,1) and (2,0) get tiles, while (1,0) and (0,1) stay null.
    /// </summary>
    private void InitBlock()
    {
        int wide = (int)m_MapData.TilesPerBlock.x;
        int tall = (int)m_MapData.TilesPerBlock.y;

        m_Tiles = new TileData[wide, tall];

        for (int x = 0; x < wide; x++)
        {
            for (int y = 0; y < tall; y++)
            {
                if (((x & 1) ^ (y & 1)) == 0)
                {
                    TileData tileData = new TileData(this);
                    m_Tiles[x, y] = tileData;
                }
                else
                {
                    m_Tiles[x, y] = null;
                }
            }
        }
    }

    /// <summary>
    /// The tile array is rebuilt only when a different map data instance is passed. Otherwise the
    /// existing TileData objects are reused and reset below.
    /// </summary>
    public void Reset(Coordinate location, DynamicMapData mapData)
    {
        if (m_MapData != mapData)
        {
            m_MapData = mapData; // 根据地图文件类型选择不同的地图数据
            InitBlock();
        }

        int blockX = m_MapData.GetBlockXIndexByTileX(location.X); // for batch request
        int blockY = m_MapData.GetBlockYIndexByTileY(location.Y); // for batch request

        int tileWide = (int)m_MapData.TilesPerBlock.x;  // 每码地皮宽度
        int tileTall = (int)m_MapData.TilesPerBlock.y;  // 每码地皮高度

        // init block variable
        m_JsonFilePath = string.Format(mapData.LoadAssetPath + "k{0}_x{1}_y{2}", 1, blockX, blockY);

        m_Origin.K = location.K;
        // Snaps the origin to the block's first tile. If the block index is 2 and TilesPerBlock.x
        // is 16, origin X is 32.
        m_Origin.X = blockX * tileWide;
        m_Origin.Y = blockY * tileTall;

        // 获取block的坐标
        Vector3 dimensionOriginPixel = m_MapData.ConvertTileKXYToPixelPosition(m_Origin);
        m_Dimension.x = dimensionOriginPixel.x;
        m_Dimension.y = dimensionOriginPixel.y;
        m_Dimension.width = m_MapData.PixelsPerBlock.x;
        // Pixel y decreases as tile Y grows, which matches the minus on tile positions below.
        // Overlap tests therefore pass allowInverse true.
        m_Dimension.height = -m_MapData.PixelsPerBlock.y; // caution -

        // 预先转换世界坐标
        m_WorldOrigin = m_MapData.ConvertPixelPositionToWorldCoordinate(dimensionOriginPixel);

        // init tiles
        for (int i = 0; i < tileWide; i++)
        {
            for (int j = 0; j < tileTall; j++)
            {
                var tile = m_Tiles[i, j];
                if (null == tile) continue;

                tile.Reset();

                // Coordinate is a struct, so this copies the origin and the offsets below change
                // only this tile's location.
                tile.Location = m_Origin;
                tile.Location.X += i;
                tile.Location.Y += j;

                tile.WorldLocation = m_WorldOrigin;
                tile.WorldLocation.X += i;
                tile.WorldLocation.Y += j;

                // Each local step moves one quarter tile in pixels. Local tile (2,3) sits at x +
                // 2·quarter.x and y − 3·quarter.y.
                tile.Position.x = m_Dimension.x + m_MapData.PixelsPerQuarterTile.x * i;
                tile.Position.y = m_Dimension.y - m_MapData.PixelsPerQuarterTile.y * j; // caution reset -
                tile.Position.z = 0.0f;
            }
        }
        
        // Back to Unloaded so the next BeginLoading requests the new block's terrain.
        m_State = LoadState.Unloaded;
    }

    /// <summary>
    /// Keeps m_MapData and the tile array, so a later Reset with the same map data reuses them. It
    /// needs a prior Reset, because it reads m_MapData.
    /// </summary>
    public void Dispose()
    {
        int tileWide = (int)m_MapData.TilesPerBlock.x;  // 每码地皮宽度
        int tileTall = (int)m_MapData.TilesPerBlock.y;  // 每码地皮高度

        for (int i = 0; i < tileWide; i++)
        {
            for (int j = 0; j < tileTall; j++)
            {
                var tile = m_Tiles[i, j];
                if (tile != null)
                    tile.Reset();
            }
        }

        m_Origin = new Coordinate();
        m_Dimension = new Rect();

        m_State = LoadState.Unloaded;
    }

    public Rect Dimension { get { return m_Dimension; } }

    public void UpdateViewport(Rect viewport)
    {
        Viewport = viewport;
        m_ViewportChanged = true;
    }

    /// <summary>
    /// If the block rect overlaps the viewport, each tile is shown or hidden by its own position.
    /// If it no longer overlaps but did at the last cull, all tiles are hidden once. If it
    /// overlapped neither time, no tile is touched.
    /// </summary>
    public void CullAndShow(Transform transform)
    {
        if (m_ViewportChanged && CanShow)
        {
            int wide = (int)m_MapData.TilesPerBlock.x;
            int tall = (int)m_MapData.TilesPerBlock.y;

            bool display = Viewport.Overlaps(m_Dimension, true);
            if (display)
            {
                for (int x = 0; x < wide; x++)
                {
                    for (int y = 0; y < tall; y++)
                    {
                        var tile = m_Tiles[x, y];
                        ShowOrHide(Viewport, tile);
                    }
                }
            }
            else if (m_LastDisplaying) // 修复边界情况
            {
                for (int x = 0; x < wide; x++)
                {
                    for (int y = 0; y < tall; y++)
                    {
                        var tile = m_Tiles[x, y];
                        if (tile != null)
                            tile.Hide();
                    }
                }
            }

            m_LastDisplaying = display;
            m_ViewportChanged = false;
        }
    }

    /// <summary>
    /// Not gated by the viewport flag: every call updates the tiles whose position lies inside the
    /// last viewport.
    /// </summary>
    public void UpdateUI()
    {
        int wide = (int)m_MapData.TilesPerBlock.x;
        int tall = (int)m_MapData.TilesPerBlock.y;

        for (int x = 0; x < wide; x++)
        {
            for (int y = 0; y < tall; y++)
            {
                var tile = m_Tiles[x, y];
                UpdateTileUI(Viewport, tile);
            }
        }
    }

    /// <summary>
    /// The state stays Unloaded until the load callback succeeds, so a call made before then issues
    /// another request.
    /// </summary>
    public void BeginLoading()
    {
        if (m_State == LoadState.Unloaded)
        {
            LoadTerrain();
        }
    }

    /// <summary>
    /// Sets the dynamic bit without touching the static one. IsLoaded becomes true only after both
    /// have been set.
    /// </summary>
    public void EndLoading()
    {
        m_State |= LoadState.DynamicLoaded;
    }

    /// <summary>
    /// Half-open range in absolute tile coordinates. With origin X 32 and width 16, X 32 through 47
    /// is accepted and 48 is not.
    /// </summary>
    public bool ContainsPoint(int k, int x, int y)
    {
        if (m_Origin.K == k)
        {
            int wide = (int)m_MapData.TilesPerBlock.x;
            int tall = (int)m_MapData.TilesPerBlock.y;

            var relX = x - m_Origin.X;
            var relY = y - m_Origin.Y;

            return (0 <= relX && relX < wide && 0 <= relY && relY < tall);
        }

        return false;
    }

    public bool ContainsPoint(Coordinate location)
    {
        return ContainsPoint(location.K, location.X, location.Y);
    }

    public bool ContainsPoint(Vector2 point)
    {
        var location = m_MapData.ConvertPixelPositionToTileKXY(point);
        return ContainsPoint(location);
    }

    public TileData GetTileAt(int k, int x, int y)
    {
        if (ContainsPoint(k, x, y))
        {
            // Can return null for a checkerboard cell that has no tile.
            return m_Tiles[x - m_Origin.X, y - m_Origin.Y];
        }

        return null;
    }

    public TileData GetTileAt(Coordinate location)
    {
        return GetTileAt(location.K, location.X, location.Y);
    }

    /// <summary>
    /// Takes absolute tile coordinates in this block's own kingdom.
    /// </summary>
    private TileData GetTileAt(int x, int y)
    {
        return GetTileAt(m_Origin.K, x, y);
    }

    /// <summary>
    /// 获取一个距离瞭望塔最近的地块
    /// </summary>
    /// <returns></returns>
    public TileData GetSingleNearFarmOrSwamill(Coordinate location)
    {
        // Considers unowned (OwnerID 0) Resource1 or Resource2 tiles and keeps the one with the
        // smallest squared world distance to location. Ties keep the tile scanned first, and null
        // is returned if none qualifies.
        int wide = (int)m_MapData.TilesPerBlock.x;
        int tall = (int)m_MapData.TilesPerBlock.y;

        WorldCoordinate targetWorldCoord = m_MapData.ConvertTileKXYToWorldCoordinate(location);
        TileData targetTileData = null;
        float minSqrDist = float.MaxValue;

        for (int x = 0; x < wide; x++)
        {
            for (int y = 0; y < tall; y++)
            {
                var tile = m_Tiles[x, y];
                if (tile == null || tile.OwnerID != 0)
                    continue;

                if (tile.TileType != TileType.Resource1 && tile.TileType != TileType.Resource2)
                    continue;

                WorldCoordinate tileWorldCoord = m_MapData.ConvertTileKXYToWorldCoordinate(tile.Location);
                float sqrDist = WorldCoordinate.DistanceSquared(targetWorldCoord, tileWorldCoord);
                if (sqrDist < minSqrDist)
                {

                    // The march check runs only for a tile that would beat the current best. A
                    // closer tile with a march toward it is skipped without lowering the minimum.
                    if (!DBManager.inst.DB_March.HasMarchTowardTargetLocation(tile.Location))
			        {
				        targetTileData = tile;
				        minSqrDist = sqrDist;
			        }

                }
            }
        }

        return targetTileData;
    }

    /// <summary>
    /// 获取一个距离瞭望塔最近的1级怪
    /// </summary>
    /// <returns></returns>
    public TileData GetSingleNearMonster(Coordinate location)
    {
        // Same search as the resource one, but for unowned Encounter tiles whose Level is 1.
        int wide = (int)m_MapData.TilesPerBlock.x;
        int tall = (int)m_MapData.TilesPerBlock.y;

        WorldCoordinate targetWorldCoord = m_MapData.ConvertTileKXYToWorldCoordinate(location);
        TileData targetTileData = null;
        float minSqrDist = float.MaxValue;

        for (int x = 0; x < wide; x++)
        {
            for (int y = 0; y < tall; y++)
            {
                var tile = m_Tiles[x, y];
                if (tile == null || tile.OwnerID != 0)
                    continue;

                if (tile.TileType != TileType.Encounter || tile.Level != 1)
                    continue;

                WorldCoordinate tileWorldCoord = m_MapData.ConvertTileKXYToWorldCoordinate(tile.Location);
                float sqrDist = WorldCoordinate.DistanceSquared(targetWorldCoord, tileWorldCoord);
                if (sqrDist < minSqrDist)
                {
                    if (!DBManager.inst.DB_March.HasMarchTowardTargetLocation(tile.Location))
			        {
				        targetTileData = tile;
				        minSqrDist = sqrDist;
			        }
                }
            }
        }

        return targetTileData;
    }

    /// <summary>
    /// Rejects null tiles and tiles that use a reference. Accepts Terrain and None, and accepts
    /// WonderTree unless ignoreWonderArea is true.
    /// </summary>
    private static bool CanTeleport(TileData tileData, bool ignoreWonderArea)
    {
        // 防止数据出错
        if (null == tileData || tileData.UseReference)
            return false;
        return tileData.TileType == TileType.Terrain || (!ignoreWonderArea && tileData.TileType == TileType.WonderTree) || tileData.TileType == TileType.None;
    }

    /// <summary>
    /// A candidate needs itself and three tiles, at (x−1,y+1), (x+1,y+1) and (x,y+2), all passing
    /// CanTeleport. The nearest such candidate by squared world distance wins, and null is returned
    /// if none passes.
    /// </summary>
    public TileData GetNearEmptyTileForCity(Coordinate location, bool ignoreWonderArea)
    {
        int wide = (int)m_MapData.TilesPerBlock.x;
        int tall = (int)m_MapData.TilesPerBlock.y;

        int kingdomWide = (int)m_MapData.TilesPerKingdom.x;
        int kingdomTall = (int)m_MapData.TilesPerKingdom.y;

        WorldCoordinate targetWorldCoord = m_MapData.ConvertTileKXYToWorldCoordinate(location);
        TileData targetTileData = null;
        float minSqrDist = float.MaxValue;

        for (int i = 0; i < wide; i++)
        {
            for (int j = 0; j < tall; j++)
            {
                var tile = m_Tiles[i, j];
                if (null == tile) continue;

                Coordinate tileLocation = tile.Location;

                Coordinate neighborLocation1 = new Coordinate(tileLocation.K, tileLocation.X - 1, tileLocation.Y + 1);
                Coordinate neighborLocation2 = new Coordinate(tileLocation.K, tileLocation.X + 1, tileLocation.Y + 1);
                Coordinate neighborLocation3 = new Coordinate(tileLocation.K, tileLocation.X, tileLocation.Y + 2);

                // Skips candidates near the kingdom edge. With kingdomWide 100, only X from 2
                // through 97 passes; Y must lie from 1 through kingdomTall − 2.
                if (0 >= neighborLocation1.X || neighborLocation2.X >= kingdomWide - 1 || 0 >= tileLocation.Y || tileLocation.Y >= kingdomTall - 1)
                    continue;
                // Neighbors are resolved through the map data and may lie in other blocks. A
                // neighbor whose block is not held comes back null, which rejects the candidate.
                var neighborData1 = m_MapData.GetReferenceAt(neighborLocation1);
                var neighborData2 = m_MapData.GetReferenceAt(neighborLocation2);
                var neighborData3 = m_MapData.GetReferenceAt(neighborLocation3);

                if (null != neighborData1 && null != neighborData2 && null != neighborData3 &&
                    CanTeleport(tile, ignoreWonderArea) && CanTeleport(neighborData1, ignoreWonderArea) &&
                    CanTeleport(neighborData2, ignoreWonderArea) && CanTeleport(neighborData3, ignoreWonderArea))
                {
                    WorldCoordinate tileWorldCoord = m_MapData.ConvertTileKXYToWorldCoordinate(tile.Location);
                    float sqrDist = WorldCoordinate.DistanceSquared(targetWorldCoord, tileWorldCoord);
                    if (sqrDist < minSqrDist)
                    {
                        targetTileData = tile;
                        minSqrDist = sqrDist;
                    }
                }
            }
        }

        return targetTileData;
    }

    /// <summary>
    /// 删除自己建筑后需此方法重置尚未更新数据
    /// </summary>
    public void ResetToTerrain()
    {
        // Forces every tile in the block back to terrain, skipping the null checkerboard cells.
        int wide = (int)m_MapData.TilesPerBlock.x;
        int tall = (int)m_MapData.TilesPerBlock.y;

        for (int i = 0; i < wide; i++)
        {
            for (int j = 0; j < tall; j++)
            {
                var tile = m_Tiles[i, j];
                if (null == tile) continue;
                tile.ForceResetToTerrain();
            }
        }
    }

    private void UpdateTileUI(Rect viewport, TileData tile)
    {
        if (tile == null)
            return;

        // allowInverse true lets a viewport given with negative height still match.
        if (viewport.Contains(tile.Position, true))
        {
            tile.UpdateUI();
        }
    }

    private void ShowOrHide(Rect viewport, TileData tile)
    {
        if (tile == null)
            return;

        if (viewport.Contains(tile.Position, true))
        {
            tile.Show();
        }
        else
        {
            tile.Hide();
        }
    }

    // 注意：方法中的引用对象都由方法内部构造，方法外部无法释放
    private void LoadTerrain()
    {
        // Origin and path are captured at request time, so the callback compares against them even
        // if Reset runs before it fires.
        Coordinate requestOrigin = m_Origin;
        string requestPath = m_JsonFilePath;

        AssetManager.Instance.LoadAsync(requestPath, (o, ret) => OnTerrainLoaded(requestPath, o, ret, requestOrigin));
    }

    void OnTerrainLoaded(string path, Object o, bool ret, Coordinate requestOrigin)
    {
        // A failed load leaves the state unchanged. Nothing here retries.
        if (ret == false)
        {
            return;
        }

        // 在请求回来之后校验
        if (requestOrigin.Equals(m_Origin) == false)
        {
            // The block was moved to another origin while loading, so this result is dropped and
            // its asset released without changing the state.
            AssetManager.Instance.UnLoadAsset(path);
            return;
        }

        ParseBinary(o);

        // 数据解析完成，释放资源（实际的大头）
        AssetManager.Instance.UnLoadAsset(path);

        // The static bit is set only after parsing and releasing the asset.
        m_State |= LoadState.StaticLoaded;
    }

    private void ParseBinary(Object o)
    {
        // start by cast the result as a base class and getting the bytes
        var asset = o as TextAsset;
        byte[] bytes = asset.bytes;

        if (bytes == null)
        {
            D.warn(string.Format("{0} is null.", m_JsonFilePath));
            return;
        }

        using (MemoryStream mem = new MemoryStream(bytes))
        {
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(mem))
            {
                var header = new BlockHeader();
                // Layout: a 16-byte header, then one Int16 per non-null tile with x outer and y
                // inner, then referenceCount 8-byte records. The header offsets and terrainCount
                // are read but not used to seek; reading is sequential. A 4×4 block has 8 tiles,
                // so 16 bytes of terrain.
                header.Read(reader);

                int wide = (int)m_MapData.TilesPerBlock.x;
                int tall = (int)m_MapData.TilesPerBlock.y;

                int x = 0;
                int y = 0;
                for (x = 0; x < wide; x++)
                {
                    for (y = 0; y < tall; y++)
                    {
                        var tile = m_Tiles[x, y];

                        if (tile == null)
                        {
                            continue;
                        }

                        // Null cells have no entry in the stream, so this loop order must match
                        // InitBlock's pattern. The value is widened to long before being handed to
                        // the tile.
                        long value = reader.ReadInt16();
                        tile.UpdateTerrain(value);
                    }
                }

                // read top 2D array representing capital city zone
                for (int i = 0; i < header.referenceCount; i++)
                {
                    var blockReference = new BlockReference();
                    blockReference.Read(reader);

                    // Record x and y are looked up as absolute tile coordinates. A record that
                    // falls outside this block or on an empty cell is logged and skipped.
                    var tile = GetTileAt((int)blockReference.x, (int)blockReference.y);
                    if (tile != null)
                    {
                        tile.ReferenceX = blockReference.xRef;
                        tile.ReferenceY = blockReference.yRef;
                    }
                    else
                    {
                        D.error(string.Format("[BlockData]ParseBinary: wrong terrain reference data! JSON: {0} => x{1} y{2}", m_JsonFilePath, blockReference.x, blockReference.y));
                    }
                }
            }
        }
    }

    /// <summary>
    /// 1-based row-major ID. With BlocksPerKingdom.x 8, block (3,2) gives 8·2 + 3 + 1 = 20.
    /// </summary>
    public static int CalculateBlockID(int tileX, int tileY, DynamicMapData mapData)
    {
        int blockX = mapData.GetBlockXIndexByTileX(tileX);
        int blockY = mapData.GetBlockYIndexByTileY(tileY);
        return (int)mapData.BlocksPerKingdom.x * blockY + blockX + 1;
    }

    // 使用静态条件编译符号端减少虚函数调用开销
    public static int CalculateBlockID(int tileX, int tileY, int tilesPerBlockX, int tilesPerBlockY, int blocksPerKingdomX)
    {
        // Integer division truncates toward zero, so tile 37 with 16 tiles per block is block 2.
        int blockX = tileX / tilesPerBlockX;
        int blockY = tileY / tilesPerBlockY;
        return blocksPerKingdomX * blockY + blockX + 1;
    }

    /// <summary>
    /// Gives the same origin that Reset computes, so for any tile in a block it equals that block's
    /// Origin.
    /// </summary>
    public static Coordinate CalculateBlockOrigin(Coordinate location, DynamicMapData mapData)
    {
        int blockX = mapData.GetBlockXIndexByTileX(location.X);
        int blockY = mapData.GetBlockYIndexByTileY(location.Y);

        int wide = (int)mapData.TilesPerBlock.x;
        int tall = (int)mapData.TilesPerBlock.y;

        return new Coordinate() { K = location.K, X = blockX * wide, Y = blockY * tall };
    }
}
