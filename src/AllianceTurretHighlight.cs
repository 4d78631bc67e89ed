using System.Collections;
using UnityEngine;

/// <summary>
/// The marker for placing an alliance turret on the kingdom map: the player drags it to a spot,
/// the camera follows when it nears the edge of the view, and confirming asks the server to
/// place the turret building there.
/// </summary>
public class AllianceTurretHighlight : MonoBehaviour
{
    public delegate void OnCancelCallback();

    public delegate void OnConfirmCallback(Coordinate target);

    /// <summary>
    /// The area that takes the drag; a press outside it leaves the map to other handlers.
    /// </summary>
    public BoxCollider2D Response;

    public OnConfirmCallback OnConfirm;

    public OnCancelCallback OnCancel;

    /// <summary>
    /// Inset of the view, in world units, within which the marker must stay; past it the camera
    /// moves along.
    /// </summary>
    public float VIEWPORT_MARGIN = 1f;

    private const float POSITION_TOLERANCE = 0.001f;

    private TileCamera m_TileCamera;
    private int m_BuildingConfigId;
    private bool m_Dragging;
    private Vector3 m_LastScreenPosition;
    private Vector3 m_LastCursorPosition;

    public void InitCamera(TileCamera tileCamera)
    {
        m_TileCamera = tileCamera;
    }

    public void Setup(WorldCoordinate target, int buildingConfigId, bool keepTargetInCenter)
    {
        m_BuildingConfigId = buildingConfigId;
        SetLocation(target);
        if (!keepTargetInCenter)
        {
            AdjustCamera();
        }
    }

    private void SetLocation(WorldCoordinate target)
    {
        transform.localPosition = PVPMapData.MapData.ConvertWorldCoordinateToPixelPosition(target);
        transform.localRotation = Quaternion.identity;
    }

    private Coordinate TargetLocation
    {
        get
        {
            WorldCoordinate location = PVPMapData.MapData.ConvertPixelPositionToWorldCoordinate(transform.localPosition);
            return PVPMapData.MapData.ConvertWorldCoordinateToKXY(location);
        }
    }

    public bool IsCollide(WorldCoordinate location)
    {
        if (Response == null)
        {
            return false;
        }
        Vector3 position = PVPMapData.MapData.ConvertWorldCoordinateToWorldPosition(location);
        return Response.OverlapPoint(new Vector2(position.x, position.y));
    }

    public void StartDragging(DragGesture gesture)
    {
        m_LastScreenPosition = gesture.Position;
        m_LastCursorPosition = m_TileCamera.GetWorldHitPoint(gesture.Position);
        m_Dragging = IsCollide(PVPMapData.MapData.ConvertWorldPositionToWorldCoordinate(m_LastCursorPosition));
    }

    public void UpdateDragging(DragGesture gesture)
    {
        if (!m_Dragging || Vector3.Distance(m_LastScreenPosition, gesture.Position) <= POSITION_TOLERANCE)
        {
            return;
        }
        Vector3 worldHitPoint = m_TileCamera.GetWorldHitPoint(gesture.Position);
        m_LastScreenPosition = gesture.Position;
        transform.position += worldHitPoint - m_LastCursorPosition;
        m_LastCursorPosition = worldHitPoint;
        AdjustCamera();
    }

    /// <summary>
    /// On release the marker snaps to the tile under it.
    /// </summary>
    public void StopDragging()
    {
        if (m_Dragging)
        {
            SetLocation(PVPMapData.MapData.ConvertWorldPositionToWorldCoordinate(transform.position));
        }
        m_Dragging = false;
    }

    /// <summary>
    /// Moves the camera just far enough to bring the marker back inside the view's margin.
    /// </summary>
    private void AdjustCamera()
    {
        if (m_TileCamera == null)
        {
            return;
        }
        Rect viewport = m_TileCamera.GetViewport();
        Vector3 position = transform.position;
        Vector3 offset = Vector3.zero;
        if (position.x < viewport.xMin + VIEWPORT_MARGIN)
            offset.x = position.x - (viewport.xMin + VIEWPORT_MARGIN);
        else if (position.x > viewport.xMax - VIEWPORT_MARGIN)
            offset.x = position.x - (viewport.xMax - VIEWPORT_MARGIN);
        if (position.y < viewport.yMin + VIEWPORT_MARGIN)
            offset.y = position.y - (viewport.yMin + VIEWPORT_MARGIN);
        else if (position.y > viewport.yMax - VIEWPORT_MARGIN)
            offset.y = position.y - (viewport.yMax - VIEWPORT_MARGIN);
        m_TileCamera.Translate(offset);
    }

    public void OnConfirmPressed()
    {
        Coordinate target = TargetLocation;
        Hashtable postData = new Hashtable();
        postData["k"] = target.K;
        postData["x"] = target.X;
        postData["y"] = target.Y;
        postData["config_id"] = m_BuildingConfigId;
        MessageHub.inst.GetPortByAction(PortType.MAP_PLACE_ALLIANCE_BUILDING).SendRequest(postData, null, true);
        if (OnConfirm != null)
        {
            OnConfirm(target);
        }
    }

    public void OnCancelButtonPressed()
    {
        if (OnCancel != null)
        {
            OnCancel();
        }
    }
}
