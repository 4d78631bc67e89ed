/*
 * Drives an orthographic map camera from gesture events. Dragging pans the camera, releasing lets
 * it slide with damped velocity, pinching zooms around the fingers, and releasing a pinch springs
 * the size back into [m_MinSize, m_MaxSize]. m_CameraState selects what Update animates each
 * frame, and auto-zoom runs alongside any state. Screen points are projected onto m_Plane, set
 * through SetXYPlane, and each pan clamps the viewport into Boundary. With ActiveKingdomOnly,
 * moves into positions where the kingdom is inactive are refused.
 */
using UnityEngine;

public class TileCamera : MonoBehaviour
{
	public float m_Damping = 0.1f;
	/// <summary>
	/// Passed to Utils.Dampen together with m_Damping to slow the slide after a drag.
	/// </summary>
	public float m_Strength = 5f;
	/// <summary>
	/// Turns the last drag frame's camera displacement into sliding velocity: a 0.05 step gives a
	/// velocity of 1.5.
	/// </summary>
	public float m_Smoothing = 30f;
	public float m_AutoZoom = 6f;
	public float m_NormalSize = 4f;
    public float m_MinSize = 4f;
    public float m_MaxSize = 6f;
    /// <summary>
    /// Pinch may overshoot the size range by this much. With the defaults, size can reach 3 to 7
    /// during a pinch and is then eased back to 4 to 6.
    /// </summary>
    public float m_ZoomBuffer = 1f;
    public float m_ZoomDuration = 0.3f;
    /// <summary>
    /// Scales pinch distance into size change; see OnPinch.
    /// </summary>
    public float m_DeltaFactor = 10f;
    public bool EnableDragging = true;
    public DynamicMapData MapData;
    public bool ActiveKingdomOnly;

    private const float SCROLLVIEW_TOLERANCE = 0.5f;
    private const float SMOOTH_TRANSLATION_TOLERANCE = 0.01f;
    private const float ZOOM_TOLERANCE = 0.05f;

    private enum CameraState
    {
        IDLE = 0,
        DRAGGING,
        PINCHING,
        SLIDING,
        TRANSLATING,
        RESTORE_ZOOMING
    }

    private Vector3 m_Velocity = (Vector3)Vector2.zero;
	private CameraState m_CameraState;
	private Plane m_Plane;
    private float m_SmoothDuration = 0.3f;
    private Vector3 m_SmoothVelocity;
    private Vector3 m_SmoothTargetPosition;
    private bool m_IsAutoZoom = false;
	private float m_ZoomTarget;
	/// <summary>
	/// Only x is used, so Vector2.SmoothDamp can ease a scalar. Restore zoom and auto zoom share
	/// this velocity.
	/// </summary>
	private Vector2 m_ZoomVelocity;
	/// <summary>
	/// World point under the pinch centre before a size change, kept so the zoom pivots around the
	/// fingers.
	/// </summary>
	private Vector3 m_WorldPositionBeforeZoom;
	private Vector3 m_CurrentGesturePositon;

    private Rect m_Boundary;
    public Rect Boundary
    {
        get { return m_Boundary; }
        set { m_Boundary = value; }
    }

	public float Size
	{
		get { return GetComponent<Camera>().orthographicSize; }
		set { GetComponent<Camera>().orthographicSize = value; }
	}

	public void SetAutoZoom()
	{
		// Jumps straight to m_AutoZoom and aims back at m_NormalSize; Update eases the size only
		// after StartAutoZoom.
		Size = m_AutoZoom;
		m_ZoomTarget = m_NormalSize;
	}

	public void StartAutoZoom()
	{
		m_IsAutoZoom = true;
	}

	public void StopAutoZoom()
	{
		m_IsAutoZoom = false;
	}

    public void SetXYPlane(Vector3 inPosition, Vector3 inNormal)
    {
        m_Plane.SetNormalAndPosition(inNormal, inPosition);
    }

    public void SetXYPlane(Plane plane)
    {
        m_Plane = plane;
    }

    public bool SmoothTranslation
    {
        get { return m_CameraState == CameraState.TRANSLATING; }
    }

    /// <summary>
    /// Offset is measured from the world point at screen centre, and z is zeroed so the camera
    /// keeps its depth. The smooth path hands off to Update, which runs SmoothDamp over
    /// m_SmoothDuration until the camera is within SMOOTH_TRANSLATION_TOLERANCE.
    /// </summary>
    public void SetTargetLookPosition(Vector3 targetPosition, bool smoothTranslation = false)
    {
        Vector3 currentLookPosition = GetLookPosition();
        Vector3 offset = targetPosition - currentLookPosition;
        offset.z = 0f;

        if (smoothTranslation)
        {
            m_SmoothVelocity = Vector3.zero;
            m_SmoothTargetPosition = GetComponent<Camera>().transform.position + offset;
            m_CameraState = CameraState.TRANSLATING;
        }
        else
        {
            GetComponent<Camera>().transform.position += offset;
            m_CameraState = CameraState.IDLE;
        }
    }

    public void SetTargetLookLocation(Coordinate location, bool smoothTranslation)
    {
        Vector3 worldPosition = MapData.ConvertTileKXYToWorldPosition(location);
        SetTargetLookPosition(worldPosition, smoothTranslation);
    }

    public void Translate(Vector3 offset)
    {
		// Candidate position; when the kingdom check refuses it, the camera stays put.
		Vector3 position = GetComponent<Camera>().transform.position + offset;

		if (!ActiveKingdomOnly || MapData.IsKingdomActiveAt(position))
		{
			GetComponent<Camera>().transform.position = position;

			//clamp to to constraint
			offset = GetConstraintOffset(GetViewport(), m_Boundary);
			GetComponent<Camera>().transform.position += offset;
		}

        // Set to IDLE in every case, which also cancels a slide or smooth translation in progress.
        m_CameraState = CameraState.IDLE;
    }

    public Vector3 GetLookPosition()
    {
        Vector3 screenCenter = new Vector3(0.5f * Screen.width, 0.5f * Screen.height, 0f);
        Vector3 cameraPositionInWorld = GetWorldHitPoint(screenCenter);

        return cameraPositionInWorld;
    }

	/// <summary>
	/// Axis-aligned bounds of the four frustum corners taken at the plane's distance, which is the
	/// area of the plane the camera sees.
	/// </summary>
	public Rect GetViewport()
	{
        Vector3[] corners = GetCorners();

		float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;

        for (int i = 0; i < 4; i++)
		{
			minX = Mathf.Min(corners[i].x, minX);
			minY = Mathf.Min(corners[i].y, minY);
			maxX = Mathf.Max(corners[i].x, maxX);
			maxY = Mathf.Max(corners[i].y, maxY);
		}

		Rect rect = new Rect {x = minX, y = minY, width = (maxX - minX), height = (maxY - minY)};
		return rect;
	}

	private Vector3[] GetCorners()
	{
		Vector3 cameraPosition = GetComponent<Camera>().transform.position;
		float distance = m_Plane.GetDistanceToPoint(cameraPosition);

		return NGUITools.GetWorldCorners(GetComponent<Camera>(), distance);
	}

	private void OnDrag(DragGesture gesture)
	{
		// No panning during a pinch, because pinch repositions the camera itself to keep its
		// pivot.
		if (m_CameraState == CameraState.PINCHING) return;	// don't move while pinch and zooming

        // Listeners get the drag even when EnableDragging is false.
        if (OnDragCallback != null)
            OnDragCallback(gesture);

        if (!EnableDragging)
            return;

        if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			m_Velocity = (Vector3)Vector2.zero;
			m_CameraState = CameraState.DRAGGING;
        }
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			Vector2 dragMove = gesture.DeltaMove;
			Vector2 prevScreenPosition = gesture.Position;							// end point
			Vector2 curScreenPosition = prevScreenPosition - dragMove;				// last point
			Vector3 prevWorldHitPoint = GetWorldHitPoint(prevScreenPosition);
			Vector3 curWorldHitPoint = GetWorldHitPoint(curScreenPosition);
			// The world distance the finger moved between the previous point (Position -
			// DeltaMove) and the current one. The camera moves opposite to this so the ground
			// stays under the finger.
			Vector3 worldOffset = prevWorldHitPoint - curWorldHitPoint;
			Vector3 cameraPosition = GetComponent<Camera>().transform.position;
			Vector3 subjectPositionInWorld = cameraPosition - worldOffset;

            if (!ActiveKingdomOnly || MapData.IsKingdomActiveAt(subjectPositionInWorld))
			{
				GetComponent<Camera>().transform.position = subjectPositionInWorld;

				//clamp to boundary
				Vector3 offset = GetConstraintOffset(GetViewport(), m_Boundary);
				if ((offset).sqrMagnitude > 0)
				{
					GetComponent<Camera>().transform.position += offset;
				}

				// Velocity comes from the camera's real displacement after clamping, so a drag
				// stopped at the boundary leaves little slide.
				m_Velocity = (GetComponent<Camera>().transform.position - cameraPosition) * m_Smoothing;
			}
			else
			{
				m_Velocity = (Vector3)Vector2.zero;
			}
        }
		else
			m_CameraState = CameraState.SLIDING;
	}

	public Vector3 GetWorldHitPoint(Vector3 screenPosition)
	{
		float distance = 0;
		Ray ray = GetComponent<Camera>().ScreenPointToRay(screenPosition);
		if (m_Plane.Raycast(ray, out distance))
		{
			Vector3 worldPosition = ray.GetPoint(distance);
			return worldPosition;
		}

		// Returned when the ray does not hit the plane.
		return Vector3.zero;
	}

	/// <summary>
	/// Corrects each axis on one side: the min edge first, else the max edge. A viewport xMin of -2
	/// against a constraint xMin of 0 gives offsetX +2. A viewport wider than the constraint is
	/// aligned to its min edge.
	/// </summary>
	private static Vector3 GetConstraintOffset(Rect viewport, Rect constraint)
	{
		float offsetX = 0;
		if (viewport.xMin < constraint.xMin)
			offsetX = constraint.xMin - viewport.xMin;
		else if (viewport.xMax > constraint.xMax)
			offsetX = constraint.xMax - viewport.xMax;

		float offsetY = 0;
		if (viewport.yMin < constraint.yMin)
			offsetY = constraint.yMin - viewport.yMin;
		else if (viewport.yMax > constraint.yMax)
			offsetY = constraint.yMax - viewport.yMax;

		return (new Vector3(offsetX, offsetY, 0));
	}
    
    private void Update()
	{
		if (m_CameraState == CameraState.SLIDING)
		{
			// The slide stops once squared speed drops to 0.5 or below.
			if (m_Velocity.sqrMagnitude > SCROLLVIEW_TOLERANCE)
			{
                float deltaTime = Time.deltaTime;
                // m_Velocity is passed by ref to Utils.Dampen, and the returned vector is this
                // frame's movement.
                Vector3 dampenedVelocity = Utils.Dampen(ref m_Velocity, m_Damping, m_Strength, deltaTime);
                Vector3 position = GetComponent<Camera>().transform.position + dampenedVelocity;
                

                if (!ActiveKingdomOnly || MapData.IsKingdomActiveAt(position))
                {
                    GetComponent<Camera>().transform.position = position;

                    dampenedVelocity = GetConstraintOffset(GetViewport(), m_Boundary);
                    GetComponent<Camera>().transform.position += dampenedVelocity;
                }
                else
                {
                    // Sliding into an inactive kingdom ends the slide instead of skipping a frame.
                    m_Velocity = (Vector3)Vector2.zero;
                    m_CameraState = CameraState.IDLE;
                }
            }
            else
			{
				m_Velocity = (Vector3)Vector2.zero;
				m_CameraState = CameraState.IDLE;
			}
		}
        else if (m_CameraState == CameraState.TRANSLATING)
        {
            GetComponent<Camera>().transform.position = Vector3.SmoothDamp(GetComponent<Camera>().transform.position, m_SmoothTargetPosition, ref m_SmoothVelocity, m_SmoothDuration);
            if (Vector3.Distance(GetComponent<Camera>().transform.position, m_SmoothTargetPosition) < SMOOTH_TRANSLATION_TOLERANCE)
            {
                m_CameraState = CameraState.IDLE;
            }
        }
		else if (m_CameraState == CameraState.RESTORE_ZOOMING)
		{
			Vector2 currentZoom = new Vector2(Size, 0);
			currentZoom = Vector2.SmoothDamp(currentZoom, new Vector2(m_ZoomTarget, 0), ref m_ZoomVelocity, m_ZoomDuration);
			Size = currentZoom.x;

            // Re-pins the world point under the last pinch position each frame, so the spring-back
            // also pivots around the fingers.
            Vector3 worldHitPoint = GetWorldHitPoint(m_CurrentGesturePositon);
			AdjustPositionAfterZooming(m_WorldPositionBeforeZoom, worldHitPoint, GetComponent<Camera>());

			if (OnZoomCallback != null)
				OnZoomCallback();

            if (Mathf.Abs(Size - m_ZoomTarget) < ZOOM_TOLERANCE)
                m_CameraState = CameraState.IDLE;
		}

        // Runs in any state and does not pivot, so it zooms about the screen centre's projection
        // as the orthographic camera resizes.
        if (m_IsAutoZoom)
        {
            Vector2 currentZoom = new Vector2(Size, 0);
            currentZoom = Vector2.SmoothDamp(currentZoom, new Vector2(m_ZoomTarget, 0), ref m_ZoomVelocity, m_ZoomDuration);
            Size = currentZoom.x;

            if (OnZoomCallback != null)
                OnZoomCallback();

            if (Mathf.Abs(Size - m_ZoomTarget) < ZOOM_TOLERANCE)
                m_IsAutoZoom = false;
        }
	}

    /// <summary>
    /// After a size change, the same screen point hits a different world point, and moving the
    /// camera back by the difference restores it. Before (10, 5) and after (10.5, 5.2) move the
    /// camera by (-0.5, -0.2).
    /// </summary>
    private static void AdjustPositionAfterZooming(Vector3 beforePivot, Vector3 afterPivot, Camera camera)
	{
		Vector3 offset = afterPivot - beforePivot;
		camera.transform.position -= offset;
	}

    private void OnPinch(PinchGesture gesture)
	{
		if (gesture.Phase == ContinuousGesturePhase.Started || gesture.Phase == ContinuousGesturePhase.Updated)
		{
			m_CameraState = CameraState.PINCHING;
			m_CurrentGesturePositon = gesture.Position;
			m_WorldPositionBeforeZoom = GetWorldHitPoint(m_CurrentGesturePositon);

            float diag = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
            // A positive Delta shrinks the size. With a 1920x1080 screen (diagonal about 2203) and
            // Delta 100, f = -10*100/2203*(6-4) ≈ -0.91.
            float f = (-m_DeltaFactor * gesture.Delta / diag) * (m_MaxSize - m_MinSize);

            float newSize = Mathf.Clamp(Size + f, (m_MinSize - m_ZoomBuffer), (m_MaxSize + m_ZoomBuffer));
			Size = newSize;

            Vector3 worldHitPoint = GetWorldHitPoint(m_CurrentGesturePositon);
            AdjustPositionAfterZooming(m_WorldPositionBeforeZoom, worldHitPoint, GetComponent<Camera>());

			if (OnZoomCallback != null)
				OnZoomCallback();
        }
		else
		{
            // On release, the target is the size clamped to the real range: 6.8 eases back to 6,
            // and 5 stays put.
            m_ZoomTarget = Mathf.Clamp(Size, m_MinSize, m_MaxSize);
            m_ZoomVelocity = Vector2.zero;
            m_CameraState = CameraState.RESTORE_ZOOMING;
		}
	}

    public event System.Action OnZoomCallback;
    public event System.Action<TapGesture> OnTapCallback;
	public event System.Action<DragGesture> OnDragCallback;

    private void OnTap(TapGesture gesture)
    {
        // Taps count only while the camera is idle, so a tap that stops a slide or zoom is not
        // forwarded, and none are forwarded during a tutorial.
        if (m_CameraState == CameraState.IDLE && !TutorialManager.Instance.IsRunning && OnTapCallback != null)
            OnTapCallback(gesture);
    }
}
