/*
 * Loads map metadata from text assets: a table of default assets keyed by number, and a tileset
 * that gives block and tile counts plus the tile definitions. From the tileset it derives pixel
 * and tile sizes per block, per kingdom and for the whole world. It converts between pixel
 * positions, scaled world positions, diamond-grid world coordinates and per-kingdom (K, X, Y)
 * coordinates. LoadTileSet must run before any conversion, because the conversions multiply and
 * divide by the sizes it fills in. Kingdoms are placed by HelixArrayCalaculater index:
 * m_KingdomOffset is added when an index becomes a kingdom ID and subtracted on the way back.
 * ActiveKingdoms is only read here, by ID or by location.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class StaticMapData
{
    /// <summary>
    /// Set by LoadTileSet and passed to UpdatePrefab on each TileDefinition it creates.
    /// </summary>
    public string PrefabPath = string.Empty;
    /// <summary>
    /// Stays -1 until LoadTileSet reads the BLANK_TILE entry.
    /// </summary>
    public int BlankID = -1;

    /// <summary>
    /// Width and height of the world in kingdoms. LoadTileSet replaces the 4 x 4 default with the
    /// size of the computed world rectangle.
    /// </summary>
    public Vector2 WorldSize=new Vector2(4f, 4f);
    public Rect WorldDimension = new Rect();
    public Vector2 BlocksPerKingdom=new Vector2();
    public Vector2 TilesPerBlock=new Vector2();
    public Vector2 PixelsPerTile=new Vector2(300f, 150f);
    /// <summary>
    /// Half of PixelsPerTile on each axis, and the pixel step for one world-coordinate unit. For
    /// example, world coordinate (2, 1) sits at pixel (300, -75).
    /// </summary>
    public Vector2 PixelsPerQuarterTile=new Vector2(150f, 75f);
    public Vector2 PixelsPerBlock=new Vector2();
    public Vector2 PixelsPerKingdom=new Vector2();
    /// <summary>
    /// This default lasts only until LoadTileSet recomputes it from the tileset's counts.
    /// </summary>
    public Vector2 TilesPerKingdom=new Vector2(1280f, 2560f);
    public Vector2 TilesPerWorld=new Vector2();

    /// <summary>
    /// Keyed by the ID parsed from each TILESET entry, and filled only by LoadTileSet.
    /// </summary>
    public Dictionary<long, TileDefinition> Tileset = new Dictionary<long, TileDefinition>();
    public Dictionary<int, string> DefaultAssets = new Dictionary<int, string>();
    public Dictionary<int, ActiveKingdom> ActiveKingdoms = new Dictionary<int, ActiveKingdom>();

    private int m_KingdomCount = 0;
    /// <summary>
    /// Added to helix indices to form kingdom IDs and subtracted again in
    /// ConvertTileKXYToPixelPosition, so both directions must use the same value.
    /// </summary>
    private int m_KingdomOffset = 0;

    public int KingdomCount
    {
        get
        {
            return m_KingdomCount;
        }
    }

    public void LoadDefault(string DefaultFileName)
    {
        // A fresh dictionary is assigned before the load, so earlier defaults are dropped even if
        // the load or parse then throws.
        DefaultAssets = new Dictionary<int, string>();

        TextAsset tAsset = AssetManager.Instance.HandyLoad(DefaultFileName, typeof(TextAsset)) as TextAsset;
        Dictionary<string, string> results = JsonReader.Deserialize<Dictionary<string, string>>(tAsset.text);

        var e = results.GetEnumerator();
        while (e.MoveNext())
        {
            int intKey = 0;
            // Keys that are not integers are skipped. Two keys such as "1" and "01" parse to the
            // same int, and Add would then throw.
            if (int.TryParse(e.Current.Key, out intKey))
            {
                DefaultAssets.Add(intKey, e.Current.Value);
            }
        }
    }

    public void LoadTileSet(string TilesetFileName, string prefabPath, int kingdomCount, int kingdomOffset = 0)
    {
        // The tileset is cleared and the path and counts stored before any parsing, so an early
        // return leaves an empty tileset that still carries the new settings.
        Tileset.Clear();
        PrefabPath = prefabPath;

        m_KingdomCount = kingdomCount;
        m_KingdomOffset = kingdomOffset;

        TextAsset tAsset = AssetManager.Instance.HandyLoad(TilesetFileName, typeof(TextAsset)) as TextAsset;
        string content = tAsset.text;
        if (content == null)
            return;

        Hashtable ht = Utils.Json2Object(content, true) as Hashtable;
        if (ht == null)
            return;

        // Every value is stored as a string, so int.Parse throws on a missing key (null) or on
        // text that is not a number.
        BlankID = int.Parse(ht["BLANK_TILE"] as string);

        Hashtable tilesHashTable = ht["TILES"] as Hashtable;
        Hashtable chunksHashTable = ht["CHUNKS"] as Hashtable;
        BlocksPerKingdom.x = int.Parse(chunksHashTable["CHUNKS_X"] as string);
        BlocksPerKingdom.y = int.Parse(chunksHashTable["CHUNKS_Y"] as string);
        TilesPerBlock.x = int.Parse(tilesHashTable["TILES_X"] as string);
        TilesPerBlock.y = int.Parse(tilesHashTable["TILES_Y"] as string);

        // Blocks are measured in quarter-tile steps. For example, TILES_X of 10 gives 10 * 150 =
        // 1500 pixels per block.
        PixelsPerBlock.x = TilesPerBlock.x * PixelsPerQuarterTile.x;
        PixelsPerBlock.y = TilesPerBlock.y * PixelsPerQuarterTile.y;

        PixelsPerKingdom.x = PixelsPerBlock.x * BlocksPerKingdom.x;
        PixelsPerKingdom.y = PixelsPerBlock.y * BlocksPerKingdom.y;

        TilesPerKingdom.x = TilesPerBlock.x * BlocksPerKingdom.x;
        TilesPerKingdom.y = TilesPerBlock.y * BlocksPerKingdom.y;

        ArrayList tilesArray = ht["TILESET"] as ArrayList;
        for (int i = 0; i < tilesArray.Count; i++)
        {
            Hashtable tHashTable = tilesArray[i] as Hashtable;
            string prefabName = tHashTable["PREFAB"] as string;
            long id = long.Parse(tHashTable["ID"] as string);
            TileType type = (TileType)long.Parse(tHashTable["TILE_TYPE"] as string);
            TileDefinition tileDefinition = new TileDefinition();
            tileDefinition.ID = id;
            tileDefinition.PrefabName = prefabName;
            tileDefinition.TileType = type;
                tileDefinition.UpdatePrefab(prefabPath);

            // A repeated ID makes Add throw, which stops the rest of the load.
            Tileset.Add(id, tileDefinition);
        }

        // The world rectangle is measured in kingdom units and sized for kingdomCount -
        // kingdomOffset kingdoms.
        WorldDimension = CalculateWorldSize(kingdomCount - kingdomOffset);
        WorldSize.x = WorldDimension.width;
        WorldSize.y = WorldDimension.height;

        // The total tiles per axis is the tiles in one kingdom times the number of kingdoms across
        // or down.
        TilesPerWorld.x = TilesPerKingdom.x * WorldSize.x;
        TilesPerWorld.y = TilesPerKingdom.y * WorldSize.y;
    }

    #region Calculations - These are 'raw' calculations, use MapData instead of these
    public WorldCoordinate ConvertPixelPositionToWorldCoordinate(Vector2 pixelPosition)
    {
        /*
         * Calculate the tile's X,Y coordinate, to project onto a 2d tile map.
         * 
         *       c i+1
         *    a*-o-*+-*
         *    |  |  |  h
         * b  +--o-*+
         *      i|  |d
         *       b *
         *       a | c
         *      h-o-*i
         *       *+-*
         *        |e|
         *        *-*
         */
        //Cartesian pixel width and heigh of each tile
        float tileWidth = PixelsPerTile.x;
        float tileHeight = PixelsPerTile.y;

        //normalized
        float x = 2 * pixelPosition.x / tileWidth;
        float y = 2 * pixelPosition.y / tileHeight;

        // x and y are now in quarter-tile units, because 2/300 = 1/150 and 2/150 = 1/75. Each unit
        // square between floorX and ceiltY is split by one diagonal into two halves of
        // neighbouring diamonds.
        int floorX = Mathf.FloorToInt(x);
        int ceiltY = Mathf.CeilToInt(y);

        // In C# & binds tighter than ^, so this tests whether floorX and ceiltY differ in parity.
        // That decides which diagonal splits the cell.
        if ((floorX & 1 ^ ceiltY & 1) == 1)
        {
            // The line y = -x + temp runs through (floorX, ceiltY) and (floorX+1, ceiltY-1).
            // Results are negated in Y because pixel y grows upward while world Y grows downward.
            float temp = ceiltY + floorX;
            //triangle 'i'
            if (y > -x + temp)
            {
                //triangle i+1
                return new WorldCoordinate(floorX + 1, -ceiltY);
            }
            else
            {
                //triangle 'a'
                return new WorldCoordinate(floorX, 1 - ceiltY);
            }
        }
        else
        {
            // The line y = x + temp runs through (floorX, ceiltY-1) and (floorX+1, ceiltY). Worked
            // example: pixel (75, -20) gives x = 0.5 and y ≈ -0.27, so floorX = 0 and ceiltY = 0
            // (even). temp = -1, and -0.27 > -0.5, so the result is (0, 0). Every branch returns a
            // coordinate whose X + Y is even.
            float temp = ceiltY - floorX - 1;
            //triangle 'i'
            if (y > x + temp)
            {
                //triangle 'c'
                return new WorldCoordinate(floorX, -ceiltY);
            }
            else
            {
                //triangle 'h'
                return new WorldCoordinate(floorX + 1, 1 - ceiltY);
            }
        }
    }

    /// <summary>
    /// Divides by tileMapScale to turn scene units into pixels, which undoes
    /// ConvertWorldCoordinateToWorldPosition.
    /// </summary>
    public WorldCoordinate ConvertWorldPositionToWorldCoordinate(Vector3 point)
    {
        float normalizeScale = 1.0f / GameEngine.Instance.tileMapScale;
        point = normalizeScale * point;
        return ConvertPixelPositionToWorldCoordinate(new Vector2(point.x, point.y));
    }

    /// <summary>
    /// The Vector3 is narrowed to a Vector2 on the call, so z is ignored.
    /// </summary>
    public Coordinate ConvertPixelPositionToTileKXY(Vector3 pixelPosition)
    {
        WorldCoordinate wPos = ConvertPixelPositionToWorldCoordinate(pixelPosition);
        return ConvertWorldCoordinateToKXY(wPos);
    }

    public Coordinate ConvertWorldCoordinateToKXY(WorldCoordinate worldCoords)
    {
        // The kingdom grid cell is found through the cell's pixel position, then turned into a
        // helix index.
        WorldCoordinate kingdomCoordinate = CalculateKingdomCoordinate(worldCoords);
        int kingdomID = HelixArrayCalaculater.GetIndex(kingdomCoordinate.X, kingdomCoordinate.Y);

        WorldCoordinate kingdomOriginCoord = CalculateKingdomOriginWorldCoordinate(kingdomCoordinate.X, kingdomCoordinate.Y);
        // Local X and Y are offsets from the world coordinate of the kingdom's pixel origin.
        int x = worldCoords.X - kingdomOriginCoord.X;
        int y = worldCoords.Y - kingdomOriginCoord.Y;

        return new Coordinate(kingdomID + m_KingdomOffset, x, y);
    }

    public WorldCoordinate CalculateKingdomOriginWorldCoordinate(int kingdomX, int kingdomY)
    {
        Vector2 kingdomPixelOrigin = CalculateKingdomPixelOrigin(kingdomX, kingdomY);
        return ConvertPixelPositionToWorldCoordinate(kingdomPixelOrigin);
    }

    public Vector2 CalculateKingdomPixelOrigin(int kingdomX, int kingdomY)
    {
        // Kingdom (kx, ky) starts at kx and ky whole kingdoms in pixels, so kingdom (0, 0) starts
        // at pixel (0, 0).
        return new Vector2(kingdomX * PixelsPerKingdom.x, kingdomY * PixelsPerKingdom.y);
    }

    public WorldCoordinate CalculateKingdomCoordinate(WorldCoordinate worldCoords)
    {
        Vector3 pixelPosition = ConvertWorldCoordinateToPixelPosition(worldCoords);

        return CalculateKingdomCoordinate(pixelPosition);
    }

    public WorldCoordinate CalculateKingdomCoordinate(Vector3 pixelPosition)
    {
        float x = pixelPosition.x / PixelsPerKingdom.x;
        float y = pixelPosition.y / PixelsPerKingdom.y;

        // X is floored and Y is ceiled because pixel y falls as rows go down. With
        // PixelsPerKingdom.y of 7500, pixel y -100 gives -0.013, which ceils to 0, so row 0 covers
        // pixel y from -7500 up to 0.
        return new WorldCoordinate(Mathf.FloorToInt(x), Mathf.CeilToInt(y));
    }

    public Vector3 ConvertWorldCoordinateToPixelPosition(WorldCoordinate worldCoords)
    {
        float x = PixelsPerQuarterTile.x * worldCoords.X;
        // World Y grows downward, so it maps to negative pixel y.
        float y = -PixelsPerQuarterTile.y * worldCoords.Y;

        return new Vector3(x, y, 0f);
    }

    public Vector3 ConvertWorldCoordinateToWorldPosition(WorldCoordinate worldCoords)
    {
        // The 0.01 fallback lets this run when no GameEngine exists.
        float s = 0.01f;
        if (GameEngine.Instance != null)
            s = GameEngine.Instance.tileMapScale;

        Vector3 pixelPos = ConvertWorldCoordinateToPixelPosition(worldCoords);
        return pixelPos * s;
    }

    public WorldCoordinate ConvertTileKXYToWorldCoordinate(Coordinate KXY)
    {
        Vector3 pixelPosition = ConvertTileKXYToPixelPosition(KXY);
        return ConvertPixelPositionToWorldCoordinate(pixelPosition);
    }

    public Coordinate ConvertWorldPositionToTileKXY(Vector3 point)
    {
        float normalizeScale = 1.0f / GameEngine.Instance.tileMapScale;
        point = normalizeScale * point;
        return ConvertPixelPositionToTileKXY(new Vector2(point.x, point.y));
    }

    public Vector3 ConvertTileKXYToPixelPosition(Coordinate coordinate)
    {
        // The offset is removed before the helix lookup, which reverses the addition in
        // ConvertWorldCoordinateToKXY.
        WorldCoordinate kingdomIndex = HelixArrayCalaculater.GetCoordinate(coordinate.K - m_KingdomOffset);
        Vector2 kingdomPosition = CalculateKingdomPixelOrigin(kingdomIndex.X, kingdomIndex.Y);

        float x = kingdomPosition.x + (PixelsPerQuarterTile.x * coordinate.X);
        // Local Y steps downward from the kingdom origin, so it is subtracted.
        float y = kingdomPosition.y - (PixelsPerQuarterTile.y * coordinate.Y);

        return new Vector3(x, y, 0f);
    }

    public Vector3 ConvertTileKXYToWorldPosition(Coordinate coordinate)
    {
        float s;
        if (GameEngine.Instance != null) 
            s = GameEngine.Instance.tileMapScale;
        else
            s = 0.01f;

        Vector3 pixelPosition = ConvertTileKXYToPixelPosition(coordinate);
        return pixelPosition * s;
    }

    public int GetBlockXIndexByTileX(int tileX)
    {
        // Integer division truncates toward zero. For example, tile 25 with 10 tiles per block
        // gives block 2. This throws DivideByZeroException while TilesPerBlock is still zero,
        // before LoadTileSet.
        return tileX / (int)TilesPerBlock.x;
    }

    public int GetBlockYIndexByTileY(int tileY)
    {
        return tileY / (int)TilesPerBlock.y;
    }
    #endregion

    #region KINGDOMS
    public ActiveKingdom FindKingdomByID(int worldID)
    {
        ActiveKingdom ret;
        // TryGetValue leaves ret null when the ID has no entry, so callers get null for an unknown
        // kingdom.
        ActiveKingdoms.TryGetValue(worldID, out ret);

        return ret;
    }

    public ActiveKingdom FindKingdomByLocation(int kingdomX, int kingdomY)
    {
        int worldID = HelixArrayCalaculater.GetIndex(kingdomX, kingdomY);
        worldID += m_KingdomOffset;

        return FindKingdomByID(worldID);
    }

    public bool IsKingdomActive(int worldID)
    {
        // The accepted IDs run from 0 to m_KingdomCount inclusive, and the ID must also be present
        // in ActiveKingdoms.
        if (worldID < 0 || worldID > m_KingdomCount) return false;

        ActiveKingdom ret = FindKingdomByID(worldID);

		return !(ret == null);
	}

	public bool IsKingdomActiveAt(Vector3 worldPos)
	{
		float normalizeScale = 1.0f / GameEngine.Instance.tileMapScale;
		// The scene position is scaled back to pixels, because CalculateKingdomCoordinate works on
		// pixel positions.
		Vector3 worldPosition = normalizeScale * worldPos;
		
		WorldCoordinate wordLoc = CalculateKingdomCoordinate(worldPosition);
		int worldID = HelixArrayCalaculater.GetIndex(wordLoc.X, wordLoc.Y);
        worldID += m_KingdomOffset;

		return IsKingdomActive(worldID);
	}
	
	public bool IsKingdomActiveAt(WorldCoordinate worldLocation)
	{
		// The world coordinate is first mapped to pixels inside CalculateKingdomCoordinate, then
		// to the kingdom cell.
		WorldCoordinate wordLoc = CalculateKingdomCoordinate(worldLocation);
		int worldID = HelixArrayCalaculater.GetIndex(wordLoc.X, wordLoc.Y);
        worldID += m_KingdomOffset;

		return IsKingdomActive(worldID);
	}
	
	#endregion

    #region WORLD CALCULATIONS - PRIVATE
    /// <summary>
    /// Finds the kingdom-unit bounding box of helix IDs 1..maxID by checking only maxID and the
    /// corners of its loop and the loop inside it. It returns an empty Rect when maxID is below 1.
    /// </summary>
    private static Rect CalculateWorldSize(int maxID)
    {
        if (maxID < 1)
            return new Rect();

        int kLoopIndex = HelixArrayCalaculater.GetLoopIndex(maxID);

        List<int> corners = new List<int>();
        corners.Add(maxID);
        // Corners of the inner loop and of the current loop are added only when below maxID, since
        // maxID itself is already in the list.
        GetCorners(kLoopIndex - 1, maxID, corners);
        GetCorners(kLoopIndex, maxID, corners);

        //set to Max since we're looking to find the Min.
        //we'll compare against our Max and update those here as well for the rect
        int xMin = int.MaxValue;
        int yMin = int.MaxValue;
        int xMax = int.MinValue;
        int yMax = int.MinValue;

        for (int i = 0; i < corners.Count; i++)
        {
            WorldCoordinate coord = HelixArrayCalaculater.GetCoordinate(corners[i]);
            int x = coord.X;
            int y = coord.Y;

            if (x < xMin)
                xMin = x;

            if (x > xMax)
                xMax = x;

            if (y < yMin)
                yMin = y;

            if (y > yMax)
                yMax = y;
        }

        Rect worldDimensions = new Rect();
        worldDimensions.xMin = xMin;
        // Each coordinate is one kingdom cell, with X at its left edge and Y at its top edge, the
        // same floor/ceil rule as CalculateKingdomCoordinate. So the box is widened one to the
        // right and one downward.
        worldDimensions.xMax = xMax + 1;
        worldDimensions.yMin = yMin - 1;
        worldDimensions.yMax = yMax;

        return worldDimensions;
    }

    /// <summary>
    /// Adds the corner IDs of one helix loop that are below maxID. Loop 0 holds only ID 1, and
    /// negative loops add nothing.
    /// </summary>
    private static void GetCorners(int loopIndex, int maxID, List<int> corners)
    {
        if (loopIndex < 0) return;
        if (loopIndex == 0)
        {
            if (1 < maxID)
                corners.Add(1);

            return;
        }

        int edgeCount = HelixArrayCalaculater.GetEdgeCount(loopIndex);
        // Corners are edgeCount - 1 apart, counting down from edgeCount squared. For an edge count
        // of 3 that gives 9, 7, 5 and 3.
        int topRight = edgeCount * edgeCount;            //upper right corner
        int topLeft = topRight - (edgeCount - 1);        //upper left corner
        int bottomLeft = topLeft - (edgeCount - 1);      //bottom left corner
        int bottomRight = bottomLeft - (edgeCount - 1);  //bottom right corner

        if (topRight < maxID)
            corners.Add(topRight);
        if (topLeft < maxID)
            corners.Add(topLeft);
        if (bottomLeft < maxID)
            corners.Add(bottomLeft);
        if (bottomRight < maxID)
            corners.Add(bottomRight);
    }
    #endregion
}
