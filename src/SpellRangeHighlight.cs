/*
 * Shows a draggable, diamond-shaped area preview for casting a temple skill on the PVP map, and
 * sends the cast when the player confirms. Call InitCamera and then Setup. Setup stores the skill,
 * places the preview on a target coordinate and builds one outline piece per tile. Every frame,
 * Update turns the transform position into a world coordinate and rescans the tiles under the area
 * when that coordinate changed or a kingdom-block event marked the scan dirty. Drags move the
 * transform and pan the camera, and releasing snaps the preview to a tile. OnConfirmPressed checks
 * the scan, posts the request and then invokes OnConfirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class SpellRangeHighlight : MonoBehaviour
{
    /// <summary>
    /// Instantiated once per tile by GenerateGrids; each copy must carry a SpellGrid component.
    /// </summary>
    public GameObject GridPrefab;

    /// <summary>
    /// Parent of the instantiated pieces, whose positions are set local to it.
    /// </summary>
    public Transform GridRoot;

    /// <summary>
    /// Sized to TargetArea tiles per side; its bounds drive camera panning and the walk-cross
    /// slowdown, and OverlapPoint decides whether a drag grabs the preview.
    /// </summary>
    public BoxCollider2D Response;

    public UIButton CastSpell;

    /// <summary>
    /// Invoked with the centre KXY coordinate after the cast request is issued; skipped when the
    /// kingdom or tile checks fail.
    /// </summary>
    public SpellRangeHighlight.OnConfirmCallback OnConfirm;

    public SpellRangeHighlight.OnCancelCallback OnCancel;

    /// <summary>
    /// Centre tile, rewritten from the transform's local position by UpdateGrids; used for the tile
    /// scan and the request's target.
    /// </summary>
    private WorldCoordinate m_WorldLocation;

    /// <summary>
    /// True only when the current drag began inside Response; gates UpdateDragging and the snap in
    /// StopDragging.
    /// </summary>
    private bool m_Dragging;

    /// <summary>
    /// World hit point of the last processed drag event; the next event's movement is measured from
    /// it.
    /// </summary>
    private Vector3 m_LastCursorPosition;

    /// <summary>
    /// Screen position of the last processed drag event, compared against MOVEMENT_TOLERANCE.
    /// </summary>
    private Vector2 m_LastScreenPosition;

    /// <summary>
    /// Scales drag movement while the collider touches the inset viewport edge; with 0.5, a 40-unit
    /// cursor move shifts the preview 20 units.
    /// </summary>
    public float WALK_CROSS_FACTOR = 0.5f;

    /// <summary>
    /// Each VIEWPORT_ value shrinks the camera viewport on its side in GetViewport; with 1 on each
    /// side, a 100-wide viewport becomes 98 wide.
    /// </summary>
    public float VIEWPORT_TOP = 1f;

    public float VIEWPORT_BOTTOM = 1f;

    public float VIEWPORT_LEFT = 1f;

    public float VIEWPORT_RIGHT = 1f;

    private const float POSITION_TOLERANCE = 0.001f;

    private const float MOVEMENT_TOLERANCE = 0.001f;

    /// <summary>
    /// Collider side per tile, so TargetArea 3 gives a 642 by 642 box.
    /// </summary>
    private const float RESPONSE_CELL_SIZE = 214f;

    /// <summary>
    /// Per-step offsets between neighbouring outline pieces: each j step moves a piece 150 left and
    /// 75 up, and each i step moves the row start 150 right and 75 up.
    /// </summary>
    private const float HALF_TILE_WIDTH = 150f;

    private const float HALF_TILE_HEIGHT = 75f;

    private TileCamera m_TileCamera;

    private TempleSkillInfo m_TempleSkillInfo;

    /// <summary>
    /// Coordinate of the last scan; UpdateGrids rescans only when the current one differs from it.
    /// </summary>
    protected WorldCoordinate m_PreWorldPosition;

    /// <summary>
    /// Starts true so the first UpdateGrids scans even if the coordinate matches the default.
    /// </summary>
    protected bool m_selectTilesDirty = true;

    /// <summary>
    /// Passed by ref to CanSpellToTargetTile for every scanned tile, so it holds whatever the last
    /// check wrote.
    /// </summary>
    protected string m_errorString = string.Empty;

    /// <summary>
    /// Tiles under the area, each with its SpellAbleState set; ClearSelectedTiles resets them
    /// before they are dropped.
    /// </summary>
    protected List<TileData> m_allSelectedTiles = new List<TileData>();

    /// <summary>
    /// The handler is removed in OnDisable, so a disabled preview no longer reacts to kingdom-block
    /// events.
    /// </summary>
    protected void OnEnable()
    {
        PVPMapData.MapData.OnEnterKingdomBlock += this.onEnterKindomBlock;
    }

    protected void OnDisable()
    {
        PVPMapData.MapData.OnEnterKingdomBlock -= this.onEnterKindomBlock;
    }

    /// <summary>
    /// Forces the next UpdateGrids to rescan even when the centre coordinate is unchanged.
    /// </summary>
    protected void onEnterKindomBlock()
    {
        this.m_selectTilesDirty = true;
    }

    /// <summary>
    /// True when at least one scanned tile is SpellAbleTrue; false for an empty list, and null
    /// entries are skipped.
    /// </summary>
    protected bool HaveValidTiles
    {
        get
        {
            foreach (TileData tile in this.m_allSelectedTiles)
            {
                if (tile != null && tile.CurrentSpellAbleState == TileData.SpellAbleState.SpellAbleTrue)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Resets each tile to SpellAbleNone before emptying the list, so tiles that leave the area do
    /// not keep their old marking.
    /// </summary>
    public void ClearSelectedTiles()
    {
        foreach (TileData tile in this.m_allSelectedTiles)
        {
            tile.CurrentSpellAbleState = TileData.SpellAbleState.SpellAbleNone;
        }
        this.m_allSelectedTiles.Clear();
    }

    /// <summary>
    /// Rescans from scratch: clears the old tiles, converts the centre to KXY, then checks
    /// TargetArea squared coordinates in the centre's kingdom, for example 9 for TargetArea 3.
    /// </summary>
    protected void UpdateSelectedTiles()
    {
        this.ClearSelectedTiles();
        Coordinate coordinate = PVPMapData.MapData.ConvertWorldCoordinateToKXY(this.m_WorldLocation);
        int targetArea = this.m_TempleSkillInfo.TargetArea;
        // Half the side plus one: the scan starts this many rows below the centre, so for
        // TargetArea 3 (rowOffset 2) the rows begin at Y-2 and step up one per column.
        int rowOffset = targetArea / 2 + 1;
        int x = coordinate.X;
        int startY = coordinate.Y - rowOffset;
        // Walks a diamond of TargetArea by TargetArea tiles: i moves left along X, j moves
        // diagonally (+1 X, +1 Y), and startY shifts the start up one row per i. For TargetArea 3 at
        // (10,20) the first column visits (10,18), (11,19), (12,20).
        for (int i = x; i > x - targetArea; i--)
        {
            for (int j = 0; j < targetArea; j++)
            {
                TileData tile = PVPMapData.MapData.GetReferenceAt(coordinate.K, i + j, startY + j);
                // Null results are skipped, and Contains keeps a tile returned for more than one
                // coordinate from being checked and added twice.
                if (tile != null && !this.m_allSelectedTiles.Contains(tile))
                {
                    bool canSpell = Utils.CanSpellToTargetTile(this.m_TempleSkillInfo, tile, ref this.m_errorString);
                    tile.CurrentSpellAbleState = (canSpell ? TileData.SpellAbleState.SpellAbleTrue : TileData.SpellAbleState.SpellAbleFalse);
                    this.m_allSelectedTiles.Add(tile);
                }
            }
            startY++;
        }
    }

    public void InitCamera(TileCamera tileCamera)
    {
        this.m_TileCamera = tileCamera;
    }

    /// <summary>
    /// The skill is stored first because SetLocation already scans tiles using its TargetArea.
    /// </summary>
    public void Setup(WorldCoordinate target, TempleSkillInfo skillInfo)
    {
        this.m_TempleSkillInfo = skillInfo;
        this.SetLocation(target);
        this.GenerateGrids();
    }

    /// <summary>
    /// Builds TargetArea squared outline pieces and tags each with its role. (0,0) is the bottom
    /// corner, (n-1,n-1) the top, (0,n-1) the left and (n-1,0) the right. The remaining i==0, j==0,
    /// i==n-1 and j==n-1 pieces are edges, and the rest are inner. For TargetArea 3 the corners
    /// land at (0,-150), (0,150), (-300,0) and (300,0), and the inner piece at (0,0). With
    /// TargetArea 1 the single piece is BottomCorner.
    /// </summary>
    private void GenerateGrids()
    {
        int targetArea = this.m_TempleSkillInfo.TargetArea;
        // The grid is shifted down by half the side in tile rows so it is centred on the
        // transform; for TargetArea 5, halfSide is 2 and the start y is -300.
        int halfSide = targetArea / 2;
        float boxSize = targetArea * RESPONSE_CELL_SIZE;
        this.Response.size = new Vector2(boxSize, boxSize);
        Vector2 rowStart = Vector2.zero;
        rowStart.y -= halfSide * 2f * HALF_TILE_HEIGHT;
        for (int i = 0; i < targetArea; i++)
        {
            for (int j = 0; j < targetArea; j++)
            {
                SpellGrid.Position position = SpellGrid.Position.Inner;
                if (i == 0 && j == 0)
                {
                    position = SpellGrid.Position.BottomCorner;
                }
                else
                {
                    if (i == targetArea - 1 && j == targetArea - 1)
                    {
                        position = SpellGrid.Position.TopCorner;
                    }
                    else
                    {
                        if (i == 0 && j == targetArea - 1)
                        {
                            position = SpellGrid.Position.LeftCorner;
                        }
                        else
                        {
                            if (i == targetArea - 1 && j == 0)
                            {
                                position = SpellGrid.Position.RightCorner;
                            }
                            else
                            {
                                if (i == 0)
                                {
                                    position = SpellGrid.Position.BottomLeft;
                                }
                                else
                                {
                                    if (j == 0)
                                    {
                                        position = SpellGrid.Position.BottomRight;
                                    }
                                    else
                                    {
                                        if (i == targetArea - 1)
                                        {
                                            position = SpellGrid.Position.TopRight;
                                        }
                                        else
                                        {
                                            if (j == targetArea - 1)
                                            {
                                                position = SpellGrid.Position.TopLeft;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                Vector2 gridPosition = rowStart;
                gridPosition.x -= HALF_TILE_WIDTH * j;
                gridPosition.y += HALF_TILE_HEIGHT * j;
                GameObject grid = UnityEngine.Object.Instantiate<GameObject>(this.GridPrefab);
                grid.SetActive(true);
                grid.transform.parent = this.GridRoot;
                grid.transform.localPosition = new Vector3(gridPosition.x, gridPosition.y, 1f);
                grid.transform.localScale = Vector3.one;
                grid.GetComponent<SpellGrid>().setPosition(position);
            }
            rowStart.x += HALF_TILE_WIDTH;
            rowStart.y += HALF_TILE_HEIGHT;
        }
    }

    /// <summary>
    /// Snaps the transform to the coordinate's pixel position before UpdateGrids, which reads that
    /// position back, and only then pans the camera.
    /// </summary>
    public void SetLocation(WorldCoordinate target)
    {
        base.transform.localPosition = PVPMapData.MapData.ConvertWorldCoordinateToPixelPosition(target);
        base.transform.localRotation = Quaternion.identity;
        base.transform.localScale = Vector3.one;
        this.UpdateGrids();
        this.AdjustCamera();
    }

    public void OnConfirmPressed()
    {
        // Rescans first so the request reflects the current position even if Update has not run
        // since the last move.
        this.UpdateSelectedTiles();
        Coordinate coordinate = PVPMapData.MapData.ConvertWorldCoordinateToKXY(this.m_WorldLocation);
        int k = coordinate.K;
        Coordinate location = PlayerData.inst.playerCityData.cityLocation;
        // Casting is refused when the centre's kingdom differs from the player's city kingdom.
        if (k != location.K)
        {
            UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("toast_spell_other_kingdom_forbidden", true), null, 4f, true);
            return;
        }
        if (!this.HaveValidTiles)
        {
            UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("toast_spell_area_no_valid_target", true), null, 4f, true);
            return;
        }
        // The payload holds config_id, the centre x and y as target, and all_target, which lists
        // the x and y of every SpellAbleTrue tile taken from each tile's own Location.
        Hashtable center = new Hashtable();
        center["x"] = coordinate.X;
        center["y"] = coordinate.Y;
        Hashtable postData = new Hashtable();
        postData["config_id"] = this.m_TempleSkillInfo.internalId;
        postData["target"] = center;
        ArrayList allTarget = new ArrayList();
        using (List<TileData>.Enumerator enumerator = this.m_allSelectedTiles.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                TileData tile = enumerator.Current;
                if (tile.CurrentSpellAbleState == TileData.SpellAbleState.SpellAbleTrue)
                {
                    allTarget.Add(new Hashtable
                    {
                        {
                            "x",
                            tile.Location.X
                        },

                        {
                            "y",
                            tile.Location.Y
                        }
                    });
                }
            }
        }
        postData["all_target"] = allTarget;
        MessageHub.inst.GetPortByAction("AllianceTemple:castSpell").SendRequest(postData, delegate(bool result, object param)
        {
            // The cast sound plays only on success and only for skills whose NeedDonation is 0.
            if (result && this.m_TempleSkillInfo.NeedDonation == 0)
            {
                AudioManager.Instance.PlaySound("sfx_alliance_altar_cast_spell", false);
            }
        }, true);
        Coordinate target = PVPMapData.MapData.ConvertWorldCoordinateToKXY(this.m_WorldLocation);
        // OnConfirm runs whatever result the request callback later reports.
        if (this.OnConfirm != null)
        {
            this.OnConfirm(target);
        }
    }

    public void OnCancelButtonPressed()
    {
        if (this.OnCancel != null)
        {
            this.OnCancel();
        }
    }

    /// <summary>
    /// Only the x and y of the world position are tested, so depth plays no part.
    /// </summary>
    public bool IsCollide(WorldCoordinate location)
    {
        Vector3 worldPosition = PVPMapData.MapData.ConvertWorldCoordinateToWorldPosition(location);
        return this.Response.OverlapPoint(new Vector2(worldPosition.x, worldPosition.y));
    }

    /// <summary>
    /// Records both the screen point and its world hit; the drag engages only if that hit lies
    /// inside Response.
    /// </summary>
    public void StartDragging(DragGesture gesture)
    {
        this.m_LastScreenPosition = gesture.Position;
        this.m_LastCursorPosition = this.m_TileCamera.GetWorldHitPoint(gesture.Position);
        WorldCoordinate location = PVPMapData.MapData.ConvertWorldPositionToWorldCoordinate(this.m_LastCursorPosition);
        this.m_Dragging = this.IsCollide(location);
    }

    public void UpdateDragging(DragGesture gesture)
    {
        if (!this.m_Dragging)
        {
            return;
        }
        Vector3 worldHitPoint = this.m_TileCamera.GetWorldHitPoint(gesture.Position);
        // Skipped events do not update the last positions, so tiny moves add up until they pass
        // the tolerance.
        float moveDistance = Vector3.Distance(this.m_LastScreenPosition, gesture.Position);
        if (moveDistance <= MOVEMENT_TOLERANCE)
        {
            return;
        }
        this.m_LastScreenPosition = gesture.Position;
        Vector3 delta = worldHitPoint - this.m_LastCursorPosition;
        this.m_LastCursorPosition = worldHitPoint;
        // IsWalkCross is checked with the collider's bounds from before this move.
        float speedFactor = this.IsWalkCross ? this.WALK_CROSS_FACTOR : 1f;
        base.transform.position += speedFactor * delta;
        this.ClampPosition();
        this.UpdateGrids();
        this.AdjustCamera();
    }

    /// <summary>
    /// Converts the dragged world position to a tile and calls SetLocation, which snaps the preview
    /// onto that tile.
    /// </summary>
    public void StopDragging()
    {
        if (this.m_Dragging)
        {
            WorldCoordinate location = PVPMapData.MapData.ConvertWorldPositionToWorldCoordinate(base.transform.position);
            this.SetLocation(location);
        }
        this.m_Dragging = false;
    }

    /// <summary>
    /// Computes the offset that brings the collider's bounds back inside the inset viewport on each
    /// axis. For a viewport x of 0..100 and bounds of 90..110, the offset is 10. When the bounds
    /// exceed the viewport on both sides, the max-side check wins because it runs last.
    /// </summary>
    private void AdjustCamera()
    {
        Rect viewport = this.GetViewport();
        Rect rect = this.CalculateRange();
        Vector3 cameraOffset = Vector3.zero;
        float minX = viewport.min.x;
        float maxX = viewport.max.x;
        float minY = viewport.min.y;
        float maxY = viewport.max.y;
        if (rect.min.x < minX)
        {
            cameraOffset.x = rect.min.x - minX;
        }
        if (rect.max.x > maxX)
        {
            cameraOffset.x = rect.max.x - maxX;
        }
        if (rect.min.y < minY)
        {
            cameraOffset.y = rect.min.y - minY;
        }
        if (rect.max.y > maxY)
        {
            cameraOffset.y = rect.max.y - maxY;
        }
        this.m_TileCamera.Translate(cameraOffset);
    }

    /// <summary>
    /// True when any side of the collider is beyond, or within 0.001 of, the inset viewport edge.
    /// </summary>
    private bool IsWalkCross
    {
        get
        {
            Rect viewport = this.GetViewport();
            Rect rect = this.CalculateRange();
            float minX = viewport.min.x;
            float maxX = viewport.max.x;
            float minY = viewport.min.y;
            float maxY = viewport.max.y;
            return rect.min.x < minX + POSITION_TOLERANCE || rect.max.x > maxX - POSITION_TOLERANCE || rect.min.y < minY + POSITION_TOLERANCE || rect.max.y > maxY - POSITION_TOLERANCE;
        }
    }

    /// <summary>
    /// Returns a zero Rect when no camera is set; otherwise it returns the camera viewport shrunk
    /// by the four VIEWPORT_ insets.
    /// </summary>
    private Rect GetViewport()
    {
        Rect result = default(Rect);
        if (!(this.m_TileCamera == null))
        {
            Rect viewport = this.m_TileCamera.GetViewport();
            float minX = viewport.min.x + this.VIEWPORT_LEFT;
            float maxX = viewport.max.x - this.VIEWPORT_RIGHT;
            float minY = viewport.min.y + this.VIEWPORT_BOTTOM;
            float maxY = viewport.max.y - this.VIEWPORT_TOP;
            result.min = new Vector2(minX, minY);
            result.max = new Vector2(maxX, maxY);
        }
        return result;
    }

    private void Update()
    {
        this.UpdateGrids();
    }

    /// <summary>
    /// Cheap when nothing changed: the scan runs only on a new centre coordinate or a dirty flag.
    /// </summary>
    private void UpdateGrids()
    {
        this.m_WorldLocation = PVPMapData.MapData.ConvertPixelPositionToWorldCoordinate(base.transform.localPosition);
        if (this.m_selectTilesDirty || !this.m_PreWorldPosition.Equals(this.m_WorldLocation))
        {
            this.m_selectTilesDirty = false;
            this.m_PreWorldPosition = this.m_WorldLocation;
            this.UpdateSelectedTiles();
        }
    }

    /// <summary>
    /// The collider's world bounds reduced to an x/y rectangle.
    /// </summary>
    private Rect CalculateRange()
    {
        return new Rect
        {
            min = this.Response.bounds.min,
            max = this.Response.bounds.max
        };
    }

    /// <summary>
    /// Spans the world positions of tiles (1,1) and (1279,2559) in the kingdom of the player's city
    /// location; the first gives xMin and yMax, the second xMax and yMin.
    /// </summary>
    private Rect GetConstraint()
    {
        Coordinate location = PlayerData.inst.CityData.Location;
        location.X = 1;
        location.Y = 1;
        Vector3 nearCorner = PVPMapData.MapData.ConvertTileKXYToWorldPosition(location);
        location.X = 1279;
        location.Y = 2559;
        Vector3 farCorner = PVPMapData.MapData.ConvertTileKXYToWorldPosition(location);
        return new Rect
        {
            xMin = nearCorner.x,
            xMax = farCorner.x,
            yMin = farCorner.y,
            yMax = nearCorner.y
        };
    }

    /// <summary>
    /// Clamps only the world x and y into the constraint rectangle, leaving z as it was.
    /// </summary>
    private void ClampPosition()
    {
        Rect constraint = this.GetConstraint();
        Vector3 position = base.transform.position;
        position.x = Mathf.Clamp(position.x, constraint.min.x, constraint.max.x);
        position.y = Mathf.Clamp(position.y, constraint.min.y, constraint.max.y);
        base.transform.position = position;
    }

    public delegate void OnCancelCallback();

    /// <summary>
    /// Receives the centre coordinate in KXY form.
    /// </summary>
    public delegate void OnConfirmCallback(Coordinate target);
}
