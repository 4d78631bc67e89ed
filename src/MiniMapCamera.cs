/*
 * Drives the minimap camera through a small state machine. Dragging pans within bounds, and
 * release continues as a damped slide. A tap on a landmark or the map plane is converted to a
 * kingdom tile, after which the camera zooms to z = -50 and reports the tile through OnClicked.
 * SwitchKingdom glides to another centre and then runs a callback. Zooming and switching block
 * input, and the view is kept inside a rectangle derived from MiniMapSystem sizes around
 * Center.Origin.
 */
using UnityEngine;

public class MiniMapCamera : MonoBehaviour 
{
	/// <summary>
	/// Slide stops below this squared speed; zoom counts as arrived within ZOOM_THRESHOLD of z =
	/// -50; a switch ends within SWITCH_THRESHOLD on both x and y.
	/// </summary>
	const float SCROLLVIEW_TOLERANCE = 0.5f;
	const float ZOOM_THRESHOLD = 1.0f;
	const float MOVE_SPEED = 3.0f;
	const float SWITCH_THRESHOLD = 10.0f;

	public MiniMapController Center;
	public ActiveKingdom Kingdom;
	public System.Action<Coordinate> OnClicked;

	private CameraState m_CameraState;
	/// <summary>
	/// The z = 0 plane facing the camera; taps and drags are raycast onto it to get world points.
	/// </summary>
	public Plane MiniMapPlane = new Plane(Vector3.back, 0);
	Vector3 m_Hitpoint;
	WorldCoordinate m_WorldLocation;
	Coordinate m_Coordinate;

	private float m_Damping = 0.1f;

	private float m_Strength = 5;

	private float m_Smoothing = 30;

	Vector3 m_Velocity = Vector2.zero;
	/// <summary>
	/// Carried between calls by Mathf.SmoothDamp for the zoom depth.
	/// </summary>
	float m_ZoomVelocity = 0.3f;
	enum CameraState
	{
		IDLE,
		DRAGGING,
		SLIDING,
		ZOOMING,
		SWITCHING
	}

	public void MoveTo(int tileX, int tileY)
	{
		Vector2 p = Center.ConvertXYToWorldPoint(tileX, tileY);
		MoveToWorld(p);
	}

	/// <summary>
	/// Keeps the current z and, unless told not to, pushes the camera back so that the viewport
	/// stays inside the constraint.
	/// </summary>
	void MoveToWorld(Vector2 point, bool constraint = true)
	{
		this.transform.position = new Vector3(point.x, point.y, this.transform.position.z);
		
		Vector3 delta = Vector3.zero;
		if (constraint) 
		{
			delta = GetConstraintOffset ();
		}
		this.transform.position += delta;
	}

	Collider Pick(Vector2 position)
	{
		RaycastHit hit;
		Ray ray = GetComponent<Camera>().ScreenPointToRay(position);
		// Hits only colliders on the engine's tile layer.
		if (Physics.Raycast( ray, out hit, System.Single.PositiveInfinity, 1 << GameEngine.Instance.TileLayer)) 
		{
			return hit.collider;
		}
		return null;
	}

	void OnTap(TapGesture gesture)
	{
		if(!Center)
		{
			return;
		}
		
		if(this.m_CameraState == CameraState.ZOOMING || this.m_CameraState == CameraState.SWITCHING)
		{
			return;
		}
		
		// A tap during a slide stops the slide before being handled.
		if(this.m_CameraState == CameraState.SLIDING)
		{
			m_Velocity = Vector2.zero;
			this.m_CameraState = CameraState.IDLE;
		}
		
		Collider col = Pick(gesture.Position);
		if(col == null){
			return;
		}

		UIEventTrigger trigger = col.GetComponent<UIEventTrigger>();
		// Runs a UI trigger only when no other trigger is currently executing, and sets current
		// for the handler's duration.
		if(null != trigger && trigger.onClick != null && UIEventTrigger.current == null)
		{
			UIEventTrigger.current = trigger;
			EventDelegate.Execute(trigger.onClick);
			UIEventTrigger.current = null;
			return;
		}

		MiniMapLandMark landMark = col.GetComponent<MiniMapLandMark>();
		if(landMark != null){

			m_Coordinate = new Coordinate (Kingdom.WorldID, landMark.X, landMark.Y);
			m_WorldLocation = PVPMapData.MapData.ConvertTileKXYToWorldCoordinate(m_Coordinate);
			m_Hitpoint = Center.ConvertXYToWorldPoint(landMark.X, landMark.Y);
		}else{
			
			m_Hitpoint = GetWorldHitPoint(gesture.Position);

			// Converts a plane hit to map pixels by dividing by Inner to get kingdom units
			// relative to the kingdom, flipping y, scaling by PixelsPerKingdom and offsetting from
			// pixelOrigin. A hit at x = Inner.x * (KingdomX + 0.5) lands half a kingdom's pixels
			// right of pixelOrigin.
			Vector3 v = m_Hitpoint;
			v.x = (v.x / MiniMapSystem.Inner.x) -  Kingdom.KingdomX;
			v.y = Kingdom.KingdomY -  (v.y / MiniMapSystem.Inner.y);
			v.x *= PVPMapData.MapData.PixelsPerKingdom.x;
			v.y *= PVPMapData.MapData.PixelsPerKingdom.y;
			v.x = Kingdom.pixelOrigin.x + v.x;
			v.y = Kingdom.pixelOrigin.y - v.y;

			m_WorldLocation = PVPMapData.MapData.ConvertPixelPositionToWorldCoordinate(v);
			m_Coordinate = PVPMapData.MapData.ConvertWorldCoordinateToKXY(m_WorldLocation);
		}



		// Zooms only when the tile lies in this kingdom and inside its tile bounds; other taps are
		// ignored.
		if(m_Coordinate.K == Kingdom.WorldID && 
				m_Coordinate.X >= 0 && m_Coordinate.X < PVPMapData.MapData.TilesPerKingdom.x &&
				m_Coordinate.Y >= 0 && m_Coordinate.Y < PVPMapData.MapData.TilesPerKingdom.y){

			Center.Location.SetActive(true);
			Center.MoveLocation(m_Coordinate);
			m_CameraState = CameraState.ZOOMING;
		}
	}

	void OnDrag(DragGesture gesture)
	{	
		if(!Center)
		{
			return;
		}
		
		if(this.m_CameraState == CameraState.ZOOMING || this.m_CameraState == CameraState.SWITCHING)
		{
			return;
		}
		
		// Drags are ignored while the scroll wheel moves.
		if(Input.mouseScrollDelta.sqrMagnitude > 0)
		{
			return;
		}
		
		
		if(gesture.Phase == ContinuousGesturePhase.Started)
		{
			m_Velocity = Vector2.zero;
			
			m_CameraState = CameraState.DRAGGING;
		}
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			Vector2 delta = gesture.DeltaMove;
			Vector2 pos = gesture.Position;
			Vector2 lastPos = pos - delta;
			
			Vector3 hit = GetWorldHitPoint(pos);
			Vector3 hitLast = GetWorldHitPoint(lastPos);		
			// The drag is measured on the plane and the camera moves the opposite way, so the map
			// follows the finger.
			Vector3 drag = hit - hitLast;
			
			Vector3 oldPos = this.transform.position;
			this.transform.position = oldPos - drag;
			
			Vector3 offset = GetConstraintOffset();
			if(offset.sqrMagnitude > 0){
				this.transform.position += offset;
			}

			// Velocity is the actual step times m_Smoothing; a 0.2-unit step gives 6 for the
			// slide.
			m_Velocity = (this.transform.position - oldPos) * m_Smoothing;

		}
		else
		{
			m_CameraState = CameraState.SLIDING;
		}
	}

	/// <summary>
	/// Returns the per-axis shift that puts the viewport back inside the constraint. Viewport xMin
	/// -12 against constraint xMin -10 gives x = 2. The min edge is checked first.
	/// </summary>
	Vector3 GetConstraintOffset()
	{	
		Rect viewport = GetViewport();
		Rect constraint = GetConstraint();
		
		float x = 0;
		if(viewport.xMin < constraint.xMin){
			x = constraint.xMin - viewport.xMin;
		}else if(viewport.xMax > constraint.xMax){
			x = constraint.xMax - viewport.xMax;
		}
		
		float y = 0;
		if(viewport.yMin < constraint.yMin){
			y = constraint.yMin - viewport.yMin;
		}else if(viewport.yMax > constraint.yMax){
			y = constraint.yMax - viewport.yMax;
		}
		
		return new Vector3(x,y,0);
	}

	Vector3[] GetCorners()
	{
		Vector3 pos = this.transform.position;
		// The camera's distance to the plane makes NGUI return the view corners at the plane's
		// depth.
		float offset = MiniMapPlane.GetDistanceToPoint(pos);
		return NGUITools.GetWorldCorners(GetComponent<Camera>(), offset);
	}

	/// <summary>
	/// An Outter-sized rectangle centred on the Inner-sized area whose top-left is Center.Origin; y
	/// grows upward, so yMin is the top minus the height.
	/// </summary>
	Rect GetConstraint()
	{
		Rect rect = new Rect();
		
		float dx = 0.5f * (MiniMapSystem.Outter.x - MiniMapSystem.Inner.x);
		float dy = 0.5f * (MiniMapSystem.Outter.y - MiniMapSystem.Inner.y);
		
		Vector2 orig = new Vector2(Center.Origin.x - dx, Center.Origin.y + dy);
		
		rect.xMin = orig.x;
		rect.xMax = orig.x + MiniMapSystem.Outter.x;
		rect.yMin = orig.y - MiniMapSystem.Outter.y;
		rect.yMax = orig.y;
		
		return rect;
	}

	Rect GetViewport()
	{
		Vector3[] corners = GetCorners();
		
		float xMin = float.MaxValue;
		float yMin = float.MaxValue;
		float xMax = float.MinValue;
		float yMax = float.MinValue;
		
		for(int i = 0; i < 4; i++)
		{
			xMin = Mathf.Min(corners[i].x, xMin);
			yMin = Mathf.Min(corners[i].y, yMin);
			xMax = Mathf.Max(corners[i].x, xMax);
			yMax = Mathf.Max(corners[i].y, yMax);
		}
		
		return new Rect()
		{
			x = xMin,
			y = yMin,
			width = xMax - xMin,
			height = yMax - yMin

		};
	}

	void Update()
	{
		if(Kingdom != null)
		{
			UI.UIManager.inst.publicHUD.SetKingdomInfo(Kingdom);
		}
		
		
		if(m_CameraState == CameraState.SLIDING)
		{
			// Velocity is damped each frame until its squared magnitude drops to 0.5 or below,
			// then the camera goes idle.
			if(m_Velocity.sqrMagnitude > SCROLLVIEW_TOLERANCE)
			{
				float deltaTime = Time.deltaTime;
				
				Vector3 target = Utils.Dampen(ref m_Velocity, m_Damping, m_Strength, deltaTime);
				this.transform.position += target;
				
				target = GetConstraintOffset();
				this.transform.position += target;
			}else{
				
				m_Velocity = Vector2.zero;
				m_CameraState = CameraState.IDLE;
			}
		}
		else if(m_CameraState == CameraState.SWITCHING)
		{
			Vector3 targetPos = Vector3.Lerp(this.transform.position, this.m_NewCenter, MOVE_SPEED * Time.fixedDeltaTime);
			// Unconstrained, so the camera can leave the current kingdom's bounds; the callback
			// runs once on arrival, before the state returns to idle.
			MoveToWorld(targetPos, false);
			
			if(Mathf.Abs(transform.position.x - m_NewCenter.x) < SWITCH_THRESHOLD && Mathf.Abs(transform.position.y - m_NewCenter.y) < SWITCH_THRESHOLD){
				
				if(m_SwitchCallback != null)
				{
					m_SwitchCallback();
				}
				
				m_CameraState = CameraState.IDLE;
			}
		}
	}

	void FixedUpdate()
	{
		if(m_CameraState == CameraState.ZOOMING)
		{
			// Lerps toward the tapped point while easing z to -50 over about 0.3 s. The state
			// stays ZOOMING here, so OnClicked fires on every fixed step within range until
			// something else changes it.
			Vector3 targetPos = Vector3.Lerp(this.transform.position, m_Hitpoint, MOVE_SPEED * Time.fixedDeltaTime);
			MoveToWorld(targetPos);
			
			Vector3 zoomPos = this.transform.position;
			zoomPos.z = Mathf.SmoothDamp(this.transform.position.z, -50, ref m_ZoomVelocity, 0.3f);
			this.transform.position = zoomPos;
			
			if(Mathf.Abs(this.transform.position.z + 50) < ZOOM_THRESHOLD && this.OnClicked != null){
				OnClicked(m_Coordinate);
			}
		}
	}

	Vector2 m_NewCenter;
	System.Action m_SwitchCallback;

	public void SwitchKingdom(Vector2 worldPoint, System.Action callback)
	{
		m_NewCenter = worldPoint;
		m_SwitchCallback = callback;
		m_CameraState = CameraState.SWITCHING;
	}

	Vector3 GetWorldHitPoint(Vector3 screenPosition)
	{
		float rayDistance;
		Ray ray = GetComponent<Camera>().ScreenPointToRay(screenPosition);
		
		if (MiniMapPlane.Raycast(ray, out rayDistance)){
			return ray.GetPoint(rayDistance);
		}
		
		// Returned when the ray misses the plane.
		return Vector3.zero;
	}
}
