/*
 * Drives an orthographic camera over the z = 0 plane from drag and pinch gestures, with smoothing,
 * inertia, bounds and optional following of an object. Gesture callbacks move the transform
 * directly or set _targetZoom, and LateUpdate then eases the zoom, advances any inertia or focus
 * move, clamps to the bounds and reports the frame's movement. _lastAction, the drag/pinch flags
 * and the two transition flags are the shared state that decides which movement path runs each
 * frame. Input locking subscribes and unsubscribes the gesture handlers. A stack of smoothing
 * values lets callers swap and restore easing times.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CityCamera : MonoBehaviour {
	public delegate void OnDragStart ();
	
	/// <summary>
	/// Records the last input kind; UpdateMove only advances inertia or focus moves when it is
	/// Drag, and AdjustPinchPos only shifts the camera when it is Pinch.
	/// </summary>
	public enum Action {
		None = 0,
		Drag,
		Pinch,
		_Count
	}

	/// <summary>
	/// Edge moves only far enough to bring the target's widget bounds into a band of the view;
	/// Center moves the camera onto the target's position.
	/// </summary>
	public enum FocusMode {
		Edge,
		Center,
	}

	/// <summary>
	/// Saved smoothing times: zoomFactor maps to zoomSmoothFactor and dragFactor to
	/// dragSmoothEaseFactor.
	/// </summary>
	public class CameraArgs {
		public float zoomFactor;
		public float dragFactor;
	}

	[Tooltip("Which object you want to follow")]
	public UnityEngine.GameObject followObject;	// The object which the camera may follow

	[Tooltip("An offset for followObject")]
	public Vector3 followOffset = Vector3.zero;	// Offset values for the followObject
	
	public float moveSpeed = 20f;

	public float zoomSpeed = 1f;

	private Transform _cacheForm;
	/// <summary>
	/// Shared as SmoothDamp state by both focus easing and drag smoothing.
	/// </summary>
	private Vector3 _cameraVelocity = Vector3.zero;	// used for the camera smooth moving
	private Vector3 _cameraPreviousDrag = Vector3.zero;	// used for camera smooth damp

	private Camera _camera = null;
	/// <summary>
	/// Range the camera centre may take: _boundary shrunk by half the view width and height.
	/// </summary>
	private Rect _outerBound = new Rect();				// Camera Dragging boundary
	private Vector3 _targetPosition = Vector3.zero;			// the position we want to go to

	[Tooltip("The smooth factor for drag, the bigger mean more smooth")]
	public float dragSmoothFactor = 0.05f;
	[Tooltip("The distance for smooth drag, the bigger mean longer")]
	public float dragSmoothDist = 100f;
	[Tooltip("The smooth factor for drag ease(after your drag), the bigger mean more smooth")]
	public float dragSmoothEaseFactor = 0.3f;

	[Tooltip("The smooth factor for zoom, the bigger mean more smooth")]
	public float zoomSmoothFactor = 0.3f;
	[Tooltip("The bump factor for zoom, the bigger mean more smooth")]
	public float zoomBumpFactor = 0.6f;
	/// <summary>
	/// SmoothDamp state for orthographicSize.
	/// </summary>
	private	float _zoomVelocity = 0f;
	[Tooltip("The start zoom distance")]
	public float zoomStartDis = 0.8f;
	[Tooltip("The minimum zoom distance")]
	public float zoomMinDis = 0.6f;
	[Tooltip("The maximum zoom distance")]
	public float zoomMaxDis = 1.3f;
	[Tooltip("The buffer of zoom in & zoom out")]
	public float zoomBufferDist = 0.1f;

	private bool _draging = false;	// is it in drag mode right now
	private bool _rotating = false;	// is it rotating the camera right now
	private bool _pinching = false;	// is it pinching right now
	/// <summary>
	/// Tracks whether the handlers are subscribed, so LockGesture never adds or removes them twice.
	/// </summary>
	private bool _gestureEvent = false;
	private bool _chatFocus = false; //在聊天的时候拖拽和pinch失效

	private DragRecognizer _fingerDrag = null;
	private PinchRecognizer _fingerPinch = null;

	private Action _lastAction = Action.None;
	private float _targetZoom = 0;

	private bool _useBoundary = false;		// boundary check

	/// <summary>
	/// Gestures stay locked while either the input lock or chat focus is set, so clearing one
	/// leaves the other in force.
	/// </summary>
	public bool LockInput {
		set {
			_lockInput = value;
			LockGesture(_lockInput || _chatFocus);
		}
	}
	public bool ChatFocus
	{
		set
		{
			_chatFocus = value;
			LockGesture(_lockInput || _chatFocus);
		}
	}

	public float TargetZoom
	{
		get { return _targetZoom; }
		set { _targetZoom = value; }
	}
	public Vector3 TargetPosition {
		get { return _targetPosition; }
	}
	public bool UseBoundary {
		get { return _useBoundary; }
		set { _useBoundary = value; }
	}

	private Rect _boundary = new Rect();
	public Rect Boundary {
		get { return _boundary;}
		// Rebuilding reads _camera.orthographicSize, so this needs Awake to have run.
		set {
			_boundary = value;
			RebuildCameraPositionBoundary();
		}
	}

	/// <summary>
	/// Starts locked, but OnEnable unlocks it.
	/// </summary>
	private bool _lockInput = true;											// lock camera input
	public bool IsInputLocked() { return _lockInput; }

	/// <summary>
	/// Margin inside _outerBound; when idle outside this inner rect, LateUpdate eases the camera
	/// back inward.
	/// </summary>
	public float boundBuffer = 50f;

	public Action<Vector2> onCityCameraMove;

	private Rect _innerBound = new Rect();

	/// <summary>
	/// Per-frame multiplier on inertia speed: at 0.85 the speed falls to about 20% after 10 frames
	/// (0.85^10 ≈ 0.197).
	/// </summary>
	public float smoothFactor = 0.85f;

	/// <summary>
	/// Keeps the camera's own z. A smooth move starts a focus move (cancelling inertia), sets
	/// _lastAction to Drag so UpdateMove runs it, and applies lockInput until the target is
	/// reached; otherwise the camera jumps at once.
	/// </summary>
	public void SetTargetPosition(Vector3 inTarget, bool inSmoothTranslation, bool lockInput = true) {
		inTarget.z = transform.position.z;
		if (UseBoundary) {
			_targetPosition = Mathfx.ClampWithRect(inTarget, _outerBound);
		} else {
			_targetPosition = inTarget;
		}

		InFocusMoving = inSmoothTranslation;
		if (InFocusMoving)
		{
			LockInput = lockInput;
			_lastAction = Action.Drag;
		}
		else _cacheForm.position = _targetPosition;
	}

	public bool InAction() {
		return _draging || _rotating || _pinching;
	}

	void Awake() {
		_cacheForm = transform;
		_fingerDrag = GetComponent<DragRecognizer>();
		_fingerPinch = GetComponent<PinchRecognizer>();
		
		// The z = 0 plane, hit by every screen-to-world raycast here.
		_xyPlane = new Plane(Vector3.back,Vector3.zero);
		_camera = gameObject.GetComponent<Camera>();
	}

	void Start() {
		// E.g. a start of 0.8 within [0.6, 1.3] stays 0.8; 2.0 would become 1.3.
		_targetZoom = Mathf.Clamp(zoomStartDis, zoomMinDis, zoomMaxDis);

		if (followObject != null) {
			_cacheForm.position = followObject.transform.position + followOffset;
		}
	}

	/// <summary>
	/// MeasureUnit also records _originZoom, which the drag speed divides by, so it must run before
	/// any drag update.
	/// </summary>
	void OnEnable() {
		ClearTransition();
		_chatFocus = false;
		LockInput = false;
		MeasureUnit();
		_lastAction = Action.None;
	}

	void OnDisable() {
		_lastAction = Action.None;
		_chatFocus = false;
		LockInput = true;
	}

	/// <summary>
	/// The pinch recognizer is only toggled when zoomSpeed &gt; 0. Locking also clears the drag and
	/// pinch flags so no gesture state survives the lock.
	/// </summary>
	private void LockGesture( bool inLock )
	{
		if ( inLock )
		{
			if ( _gestureEvent )
			{
				_fingerDrag.OnGesture -= CameraOnDrag;
				_fingerDrag.enabled = false;

				if ( zoomSpeed > 0f )
				{
					_fingerPinch.enabled = false;
					_fingerPinch.OnGesture -= CameraOnPinch;
				}

				_gestureEvent = false;
				
				_draging = false;
				_pinching = false;
			}
		}
		else
		{
			if ( _gestureEvent == false )
			{
				_fingerDrag.enabled = true;
				_fingerDrag.OnGesture += CameraOnDrag;

				if ( zoomSpeed > 0f )
				{
					_fingerPinch.enabled = true;
					_fingerPinch.OnGesture += CameraOnPinch;
				}

				_gestureEvent = true;
			}
		}
	}

	private void RebuildCameraPositionBoundary() {
		// Half view width is aspect times half height: at 1920x1080 and size 1 it is 1.778, so a
		// boundary x of 0..10 gives an outer x of 1.778..8.222.
		float cameraWidth = (float)Screen.width / Screen.height * _camera.orthographicSize;
		_outerBound.xMin = _boundary.xMin + cameraWidth;
		_outerBound.xMax = _boundary.xMax - cameraWidth;

		float cameraHeight = _camera.orthographicSize;
		_outerBound.yMin = _boundary.yMin + cameraHeight;
		_outerBound.yMax = _boundary.yMax - cameraHeight;

		_innerBound = _outerBound;
		_innerBound.xMin += boundBuffer;
		_innerBound.xMax -= boundBuffer;
		_innerBound.yMin += boundBuffer;
		_innerBound.yMax -= boundBuffer;
	}
    
	public event OnDragStart onDragStart;

    public void FocusTarget(Transform t, FocusMode m)
    {
        if (m == FocusMode.Edge)
        {
            // The band spans the full view width and from 0.65 half-heights below the centre to
            // 0.95 above: camera at y = 0 with size 1 gives y from -0.65 to 0.95.
            Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(t);
            Rect targetrect = new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
            float cameraWidth = (float)Screen.width / Screen.height * _camera.orthographicSize;
            float cameraHeight = _camera.orthographicSize;
            Rect cameraUpperRect = new Rect(
                gameObject.transform.position.x - cameraWidth, 
                gameObject.transform.position.y - 0.65f*cameraHeight, 
                2f*cameraWidth, 1.6f*cameraHeight);
            bool contianMin = cameraUpperRect.Contains(targetrect.min);
            bool contianMax = cameraUpperRect.Contains(targetrect.max);
            // Both corners inside means the widget is already visible, so nothing moves.
            if (contianMin && contianMax)
            {
                return;
            }
            Vector2 moveTo = Vector2.zero;
            // Per axis, shift just enough to line up the violated edge; if the target is larger
            // than the band, the later max-edge check wins.
            if (cameraUpperRect.xMin > targetrect.xMin)
            {
                moveTo.x = targetrect.xMin - cameraUpperRect.xMin;
            }
            if (cameraUpperRect.xMax < targetrect.xMax)
            {
                moveTo.x = targetrect.xMax - cameraUpperRect.xMax;
            }
            if (cameraUpperRect.yMin > targetrect.yMin)
            {
                moveTo.y = targetrect.yMin - cameraUpperRect.yMin;
            }
            if (cameraUpperRect.yMax < targetrect.yMax)
            {
                moveTo.y = targetrect.yMax - cameraUpperRect.yMax;
            }
            // z is left at 0 here, but SetTargetPosition replaces it with the camera's z.
            Vector3 target = new Vector3(gameObject.transform.position.x + moveTo.x,
                                         gameObject.transform.position.y + moveTo.y);
            SetTargetPosition(target, true);
        }
        // Unlike Edge, this move leaves input unlocked.
        if (m == FocusMode.Center) {
			SetTargetPosition(t.position, true, false);
        }
	}

    private bool IsInViewPort(Transform t)
    {
        return true;
    }

	/// <summary>
	/// Zoom runs first so the bounds match the current size before the position is moved and
	/// clamped.
	/// </summary>
	void LateUpdate() {
		UpdateZoom();

		UpdateMove();

		// When idle and outside the inner rect, ease toward the nearest inner point without
		// locking input.
		if (UseBoundary && _draging == false && _pinching == false && InTransition == false) {
			if (Mathfx.IsInRect(_cacheForm.position, _innerBound) == false) {
				Vector3 resultPos = Mathfx.ClampWithRect(_cacheForm.position, _innerBound);
				SetTargetPosition(resultPos, true, false);
			}
		}
	}

	public bool InTransition
	{
		get { return _inInertiaMove || _inFocusMove;}
	}

	private bool _inInertiaMove = false;
	private bool InInertiaMoving
	{
		get { return _inInertiaMove; }
		set 
		{
			// Setting true clears the focus move; setting false leaves the other flag alone, so
			// the two moves are never both active.
			if ((_inInertiaMove = value))
			{
				_inFocusMove = false;	
			}
		}
	}

	private bool _inFocusMove = false;
	private bool InFocusMoving
	{
		get { return _inFocusMove; }
		set 
		{
			// The event fires only when the value actually changes.
			if (_inFocusMove != value)
			{
				if (OnFocusTranslationChange != null) OnFocusTranslationChange(value);
			}
			
			if ((_inFocusMove = value))
			{
				_inInertiaMove = false;	
			}
		}
	}

	public void ClearTransition()
	{
		// Writes the fields directly, so no focus-change event is raised.
		_inFocusMove = _inInertiaMove = false;
	}

	public event Action<bool> OnFocusTranslationChange;
	private float _originZoom = 0f; // 初始化缩放级别
	
	private void UpdateMove() {
		Rect bound = _outerBound;

		// Transitions advance only after a Drag action; once a pinch has started, a pending move
		// stays flagged but frozen. With no transition, a follow object pins the camera.
		if (_lastAction == Action.Drag && InTransition)
		{
			if (_inInertiaMove)
			{
				Vector3 camPos = _cacheForm.position;
				camPos.x += _curDragSpeed.x;
				camPos.y += _curDragSpeed.y;

				// Inertia adds the speed each frame and then decays it; it stops once sqrMagnitude
				// < 0.01, i.e. below 0.1 units per frame.
				_curDragSpeed.x *= smoothFactor;
				_curDragSpeed.y *= smoothFactor;

				_cacheForm.position = camPos;

				if (_curDragSpeed.sqrMagnitude < 0.01f)
				{
					InInertiaMoving = false;
				}	
			}
			else if (_inFocusMove)
			{
				// The ease factor is the SmoothDamp time and zero snaps. The move ends within √0.1
				// ≈ 0.316 units and unlocks input.
				if (dragSmoothEaseFactor > 0)
				{
					_cacheForm.position = Vector3.SmoothDamp(_cacheForm.position, _targetPosition, ref _cameraVelocity, dragSmoothEaseFactor);	
				}
				else _cacheForm.position = _targetPosition;

				if ((_targetPosition - _cacheForm.position).sqrMagnitude < .1f)
				{
					InFocusMoving = false;
					LockInput = false;
				}
			}
		}
		else if (followObject != null)
		{
			_cacheForm.position = followObject.transform.position + followOffset;			
		}

		// While dragging, the camera lags behind the raw position the drag handler just set,
		// damping from the last smoothed position.
		if (_draging && dragSmoothFactor > 0) {
			_cacheForm.position = Vector3.SmoothDamp(_cameraPreviousDrag, _cacheForm.position, ref _cameraVelocity, dragSmoothFactor);
			_cameraPreviousDrag = _cacheForm.position;
		}

		if (_useBoundary == true) {
			Vector3 camerapos = _cacheForm.position;
			camerapos.x = Mathf.Clamp(camerapos.x, bound.xMin, bound.xMax);
			camerapos.y = Mathf.Clamp(camerapos.y, bound.yMin, bound.yMax);
			_cacheForm.position = camerapos;
		}
        

		if(onCityCameraMove != null) {
			// No delta is sent while _cachePos equals zero, as on the first frame.
			if(Vector3.zero != _cachePos) {
				Vector3  vec = _cacheForm.position - _cachePos;
				Vector2 delta = new Vector2(vec.x, vec.y);
				onCityCameraMove(delta);
			}
		}
		_cachePos = _cacheForm.position;
	
		// Running average that halves the gap to the current speed each frame; a drag that ends
		// after a still frame falls back to it.
		_lastDragSpeed = (_curDragSpeed + _lastDragSpeed) / 2;
	}

	private Vector3 _cachePos = Vector3.zero;

	private Vector3 _curDragSpeed = Vector3.zero;
	private Vector3 _lastDragSpeed = Vector3.zero;

	private Vector3 _moveUnit = Vector3.zero;

	void CameraOnDrag(DragGesture inGesture) {
		// Drags are ignored while pinching or whenever a follow object is set.
		if (_rotating || _pinching || followObject)
		{
			return;
		}

		if (inGesture.Phase == ContinuousGesturePhase.Started) {
			_lastAction = Action.Drag;
			_draging = true;
			ClearTransition();
			_cameraPreviousDrag = _cacheForm.position;
			_lastDragSpeed = Vector3.zero;
			if (onDragStart != null) 
			{
				onDragStart();
			}
		} else if (inGesture.Phase == ContinuousGesturePhase.Ended) {
			_draging = false;
			// Keep the last frame's speed if its squared size is over 0.001 (about 0.032 per
			// frame); otherwise use the averaged speed if its squared size is over 0.1.
			if (_curDragSpeed.sqrMagnitude > 0.001f)
			{
				InInertiaMoving = true;
			}
			else if (_lastDragSpeed.sqrMagnitude > 0.1f)
			{
				_curDragSpeed = _lastDragSpeed;
				InInertiaMoving = true;
			}
		} else if (inGesture.Phase == ContinuousGesturePhase.Updated) {
            Vector3 camToPos = _cacheForm.position;
            // Screen delta times the per-pixel world size, scaled by current over original size:
            // DeltaMove.x 20, _moveUnit.x -0.01, size 1.2, origin 0.8 gives -0.3.
            _curDragSpeed.x = inGesture.DeltaMove.x *_moveUnit.x *_camera.orthographicSize/ _originZoom; 
            _curDragSpeed.y = inGesture.DeltaMove.y *_moveUnit.y *_camera.orthographicSize/ _originZoom;
			camToPos.x += _curDragSpeed.x;
			camToPos.y += _curDragSpeed.y;
			_cacheForm.position = camToPos;
			if (_useBoundary) 
			{
				Vector3 campos = _cacheForm.position;
				campos.x = Mathf.Clamp(campos.x, _outerBound.xMin, _outerBound.xMax);
				campos.y = Mathf.Clamp(campos.y, _outerBound.yMin, _outerBound.yMax);
				_cacheForm.position = campos;
			}
		}
	}

	void UpdateZoom() {
		// Outside a pinch the target returns to the hard limits, so a pinch overshoot springs
		// back.
		if (_pinching == false) {
			_targetZoom = Mathf.Clamp(_targetZoom, zoomMinDis, zoomMaxDis);
		}

		if (_camera != null) {
			float from = _camera.orthographicSize;
			float s = zoomSmoothFactor;
			// Moving back inward from beyond a limit uses the bump time instead; zoomSpeed caps
			// the change per second.
			if ( (from > zoomMaxDis && from > _targetZoom)
			    || (from < zoomMinDis && from < _targetZoom) )
			{
				s = zoomBumpFactor;
			}

			if (s > 0) {
				_camera.orthographicSize = Mathf.SmoothDamp(from, _targetZoom, ref _zoomVelocity, s, zoomSpeed);	
			} else _camera.orthographicSize = _targetZoom;

			// On a real size change, rebuild the bounds, keep the pinch point fixed and clamp any
			// pending target into the new bounds; once the size settles outside a pinch, the pinch
			// record is dropped.
			if (Mathf.Approximately(from, _camera.orthographicSize) == false) {
				RebuildCameraPositionBoundary();
				AdjustPinchPos();

				if (InTransition && UseBoundary)
				{
					_targetPosition = Mathfx.ClampWithRect(_targetPosition, _outerBound);
				}
			} else if (_pinching == false) {
				ClearPinchRecord();
			}
		}
	}

	void CameraOnPinch(PinchGesture inGesture) {
		
		if (inGesture.Phase == ContinuousGesturePhase.Started) {
			_lastAction = Action.Pinch;
			RecordPinchPos(inGesture.Position);
			_pinching = true;
		} else if (_pinching && inGesture.Phase == ContinuousGesturePhase.Ended) {

			_pinching = false;

		} else if (_pinching && inGesture.Phase == ContinuousGesturePhase.Updated) {

			// The recognizer's delta is negated and added to the target size, within the limits
			// widened by the buffer.
			float delta = -inGesture.Delta;
			_targetZoom = Mathf.Clamp(_targetZoom + delta, zoomMinDis - zoomBufferDist, zoomMaxDis + zoomBufferDist);
		}
	}

	private Plane _xyPlane;	

	/// <summary>
	/// Rays through pixels (0,0) and (1,1) hit the plane; their difference is the world size of one
	/// pixel, negated so the view follows the finger. If either ray misses, _moveUnit keeps its
	/// value.
	/// </summary>
	private void MeasureUnit() {
		float rayDis = 0.0f;
		float touchDis = 0.0f;
		
		Camera tempCamera = gameObject.GetComponent<Camera>();
		Ray startRay = tempCamera.ScreenPointToRay(new Vector2(0, 0));  // 顶点射线
		Ray endRay = tempCamera.ScreenPointToRay(new Vector2(1, 1));  // 顶点射线

		if (_xyPlane.Raycast(startRay, out rayDis) && _xyPlane.Raycast(endRay, out touchDis)) {
			Vector3 touchPos = startRay.origin + startRay.direction * rayDis;
			Vector3 touchPos2 = endRay.origin + endRay.direction * touchDis;

			Vector3 z = touchPos2 - touchPos;

			_moveUnit.x = -z.x;
			_moveUnit.y = -z.y;
		}

        _originZoom = _camera.orthographicSize;
    }

    // pinch offset
    private Vector3 _pinchWPos = Vector3.zero;		// pinching position in world space
	private Vector3 _pinchSPos = Vector3.zero;		// pinching position in screen space
	private bool _hasRecord;
	
	/// <summary>
	/// If the ray misses the plane, the world point keeps its previous value.
	/// </summary>
	private void RecordPinchPos(Vector3 screenPos) {
		_pinchSPos = screenPos;

		Ray ray = _camera.ScreenPointToRay(screenPos);
		float rayDis = 0.0f;
		if (_xyPlane.Raycast(ray, out rayDis)) {
			_pinchWPos = ray.origin + ray.direction * rayDis;
		}

		_hasRecord = true;
	}

	/// <summary>
	/// After a zoom step the stored pixel maps to newWPos; translating by the difference puts the
	/// original world point back under that pixel: (2,1) now mapped to (2.2,1.1) moves the camera
	/// by (-0.2,-0.1). Translate uses the camera's local axes.
	/// </summary>
	private void AdjustPinchPos() {
		if (_hasRecord == false || _lastAction != Action.Pinch) return;
		
		Ray ray = _camera.ScreenPointToRay(_pinchSPos);
		float rayDis = 0.0f;
		Vector3 newWPos = Vector3.zero;
		if (_xyPlane.Raycast(ray, out rayDis)) {
			newWPos = ray.origin + ray.direction * rayDis;
		}
		
		Vector3 center = _pinchWPos - newWPos;
		_cacheForm.Translate(center);
	}

	private void ClearPinchRecord() {
		if (_hasRecord == false) return;
		_hasRecord = false;
	}

	/// <summary>
	/// Zooms about a screen point without a gesture; _pinching stays false, so the target stays
	/// within the hard limits and the record is cleared once zoom settles.
	/// </summary>
	public void SimulatePinch(Vector3 screenpos, float zoomTarget) {
		_lastAction = Action.Pinch;
		RecordPinchPos(screenpos);
		_targetZoom = Mathf.Clamp(zoomTarget, zoomMinDis, zoomMaxDis);
		
		_pinching = false;
	}

	private Stack<CameraArgs> _argStack = new Stack<CameraArgs>();

	/// <summary>
	/// A null arg pushes nothing; otherwise the current values are saved before the new ones apply.
	/// </summary>
	public void PushArg(CameraArgs arg)
	{
		if (arg == null) return;

		SaveArg();
		dragSmoothEaseFactor = arg.dragFactor;
		zoomSmoothFactor = arg.zoomFactor;
	}

	/// <summary>
	/// Returns null on an empty stack; otherwise restores and returns the saved entry.
	/// </summary>
	public CameraArgs PopArg()
	{
		if (_argStack.Count == 0) return null;

		CameraArgs arg = _argStack.Pop();
		ApplyArg(arg);
		return arg;
	}

	public void ApplyArg(CameraArgs arg)
	{
		if (arg == null) return;

		dragSmoothEaseFactor = arg.dragFactor;
		zoomSmoothFactor = arg.zoomFactor;
	}

	public void SaveArg()
	{
		CameraArgs arg = new CameraArgs();
		arg.dragFactor = dragSmoothEaseFactor;
		arg.zoomFactor = zoomSmoothFactor;
		_argStack.Push(arg);
	}

	/// <summary>
	/// Applies the most recently saved entry, then discards the whole stack, deeper entries
	/// included.
	/// </summary>
	public void RevertArgs()
	{
		if (_argStack.Count > 0)
		{
			ApplyArg(_argStack.Peek());
		}
		ClearArgs();
	}

	public void ClearArgs()
	{
		_argStack.Clear();
	}

}
