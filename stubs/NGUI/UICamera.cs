// Stand-in for the NGUI interface kit: UICamera, which turns touches into OnPress, OnClick, OnDrag and OnSelect messages; headless the touches come from the loop's click, drag, press, release and type commands.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	/// <summary>One touch or mouse button: where it is and what it pressed.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		/// <summary>Object under the touch.</summary>
		public GameObject current;
		/// <summary>Object the touch went down on.</summary>
		public GameObject pressed;
		/// <summary>Object being dragged by the touch.</summary>
		public GameObject dragged;
		public float pressTime = 0f;
		/// <summary>Whether letting go counts as a click (a handler may set None to cancel it).</summary>
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	/// <summary>Enabled interface cameras.</summary>
	internal static readonly List<UICamera> list = new List<UICamera>();

	/// <summary>Called for every click, before the clicked object's OnClick message.</summary>
	public static VoidDelegate onClick;
	/// <summary>Called for every drag.</summary>
	public static VectorDelegate onDrag;

	/// <summary>The camera handling the current event.</summary>
	public static UICamera current;
	public static Camera currentCamera;
	/// <summary>The current touch's id: -1 to -3 for mouse buttons, 0 and up for fingers, -100 when none.</summary>
	public static int currentTouchID = -100;
	public static MouseOrTouch currentTouch;
	public static Vector2 lastTouchPosition = Vector2.zero;
	/// <summary>The object last found under a touch or a ray.</summary>
	public static GameObject hoveredObject;

	static readonly MouseOrTouch[] mMouse = { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
	static readonly Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();
	/// <summary>The fingers the loop's press holds down (ids 1 and up), the last put down last, and their cameras.</summary>
	static readonly List<KeyValuePair<int, UICamera>> mHeld = new List<KeyValuePair<int, UICamera>>();
	static GameObject mSelected;

	/// <summary>Layers whose objects this camera sends events to (of those it draws).</summary>
	public LayerMask eventReceiverMask = -1;
	/// <summary>Seconds a finger is held before it is a long press, which lifts with no click.</summary>
	public float tooltipDelay = 1f;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }

	/// <summary>The object that has the focus; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new.</summary>
	public static GameObject selectedObject
	{
		get
		{
			if (mSelected != null && !mSelected) mSelected = null;
			return mSelected;
		}
		set
		{
			GameObject old = selectedObject;
			if (old == value) return;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	/// <summary>Whether a touch or mouse button is holding the object down.</summary>
	public static bool IsPressed(GameObject go)
	{
		if (go == null) return false;
		foreach (MouseOrTouch m in mMouse) if (m.pressed == go) return true;
		foreach (MouseOrTouch t in mTouches.Values) if (t.pressed == go) return true;
		return false;
	}

	/// <summary>A finger's touch; as NGUI does, one is made for a finger not seen yet (touching nothing).</summary>
	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch t;
		if (!mTouches.TryGetValue(id, out t)) mTouches[id] = t = new MouseOrTouch();
		return t;
	}

	/// <summary>A mouse button's state (0 left, 1 right, 2 middle).</summary>
	public static MouseOrTouch GetMouse(int button) { return mMouse[button]; }

	/// <summary>
	/// Looks for an object to touch at the screen position, through each interface camera, among
	/// the layers it draws and sends events to; the first found becomes hoveredObject.
	/// </summary>
	public static bool Raycast(Vector3 inPos)
	{
		foreach (UICamera uc in list.ToArray())
		{
			Camera cam = uc.cachedCamera;
			if (cam == null || !uc.enabled || !uc.gameObject.activeInHierarchy) continue;
			Vector3 vp = cam.ScreenToViewportPoint(inPos);
			if (vp.x < 0f || vp.x > 1f || vp.y < 0f || vp.y > 1f) continue;
			int mask = cam.cullingMask & (int)uc.eventReceiverMask;
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(inPos), out hit, cam.farClipPlane - cam.nearClipPlane, mask) && hit.collider != null)
			{
				hoveredObject = hit.collider.gameObject;
				current = uc;
				currentCamera = cam;
				return true;
			}
		}
		hoveredObject = null;
		return false;
	}

	static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The interface camera that would deliver a touch to the object: one that draws its layer.
	/// Found is false when there are such cameras but none sends events to that layer (input
	/// blocked, as the tutorial does); with no interface camera at all the touch goes through.
	/// </summary>
	static UICamera CameraFor(GameObject go, out bool blocked)
	{
		int bit = 1 << go.layer;
		bool drawn = false;
		foreach (UICamera uc in list)
		{
			if (uc == null || !uc.enabled || !uc.gameObject.activeInHierarchy) continue;
			Camera cam = uc.cachedCamera;
			if (cam != null && (cam.cullingMask & bit) == 0) continue;
			drawn = true;
			if (((int)uc.eventReceiverMask & bit) != 0) { blocked = false; return uc; }
		}
		blocked = drawn;
		return null;
	}

	/// <summary>
	/// The interface camera a touch on the object goes through; false when the touch cannot reach it
	/// (inactive, drawn at no size, its collider off, or its layer taking no events).
	/// </summary>
	static bool Reaches(GameObject go, out UICamera uc)
	{
		uc = null;
		if (go == null || !go.activeInHierarchy) return false;
		// What is drawn at no size (a scale of 0 on an axis, as a closed circle's spare buttons) takes no touch.
		Vector3 size = go.transform.lossyScale;
		if (size.x == 0f || size.y == 0f) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		bool blocked;
		uc = CameraFor(go, out blocked);
		return !blocked;
	}

	/// <summary>Whether a script on the object has a handler of one of those messages.</summary>
	static bool Takes(GameObject go, string message, string other)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			if (mb != null && (Messages.Has(mb.GetType(), message) || Messages.Has(mb.GetType(), other))) return true;
		return false;
	}

	/// <summary>A finger's touch put down on the object, where the camera shows it.</summary>
	static MouseOrTouch TouchOn(UICamera uc, GameObject go)
	{
		Camera cam = uc != null ? uc.cachedCamera : null;
		Vector2 pos = Vector2.zero;
		if (cam != null)
		{
			Vector3 sp = cam.WorldToScreenPoint(go.transform.position);
			pos = new Vector2(sp.x, sp.y);
		}
		MouseOrTouch touch = new MouseOrTouch();
		touch.pos = touch.lastPos = pos;
		touch.current = touch.pressed = go;
		touch.pressTime = Time.unscaledTime;
		return touch;
	}

	/// <summary>
	/// The interface camera a touch on the object goes through; false as for Reaches, or when a disabled button
	/// is on it (a disabled button turns its collider off; without a collider it blocks the touch itself).
	/// </summary>
	static bool Touchable(GameObject go, out UICamera uc)
	{
		if (!Reaches(go, out uc)) return false;
		foreach (UIButton b in go.GetComponents<UIButton>())
			if (b.enabled && !b.isEnabled) return false;
		return true;
	}

	/// <summary>
	/// A tap on the object, as a finger gives it: OnPress(true), the focus, then what the finger's lift gives.
	/// False when the touch could not reach it (Touchable), or when no script on it takes a press or a click.
	/// </summary>
	internal static bool Tap(GameObject go)
	{
		UICamera uc;
		if (!Touchable(go, out uc)) return false;

		MouseOrTouch touch = TouchOn(uc, go);
		Begin(uc, touch, go, 0);
		try
		{
			Notify(go, "OnPress", true);
			selectedObject = go;
			currentTouch = touch;
			Lift(touch, go);
		}
		finally { End(touch, 0); }
		return Takes(go, "OnClick", "OnPress");
	}

	/// <summary>
	/// A finger's lift from the object it pressed: OnPress(false), then, unless a handler cancelled it, onClick
	/// and the OnClick message.
	/// </summary>
	static void Lift(MouseOrTouch touch, GameObject go)
	{
		Notify(go, "OnPress", false);
		if (touch.clickNotification != ClickNotification.None && touch.pressed == go)
		{
			if (onClick != null) onClick(go);
			currentTouch = touch;
			Notify(go, "OnClick", null);
		}
	}

	/// <summary>
	/// A finger put down on the object and held, as the loop's press gives it: OnPress(true) and the focus; a
	/// later Release lifts it. False as for a tap.
	/// </summary>
	internal static bool Press(GameObject go)
	{
		UICamera uc;
		if (!Touchable(go, out uc)) return false;

		int id = 1;
		while (mTouches.ContainsKey(id)) id++;
		MouseOrTouch touch = TouchOn(uc, go);
		mHeld.Add(new KeyValuePair<int, UICamera>(id, uc));
		Begin(uc, touch, go, id);
		try
		{
			Notify(go, "OnPress", true);
			selectedObject = go;
		}
		finally
		{
			currentTouch = null;
			currentTouchID = -100;
			current = null;
		}
		return Takes(go, "OnClick", "OnPress");
	}

	/// <summary>
	/// Lifts the finger held on the object (null: the one put down last): OnPress(false), then the click as for a
	/// tap, but none after a long press (held tooltipDelay or longer), as NGUI's camera takes it. False when no
	/// finger is held there.
	/// </summary>
	internal static bool Release(GameObject go)
	{
		for (int i = mHeld.Count - 1; i >= 0; i--)
		{
			int id = mHeld[i].Key;
			MouseOrTouch touch = mTouches[id];
			if (go != null && touch.pressed != go) continue;
			UICamera uc = mHeld[i].Value;
			mHeld.RemoveAt(i);
			GameObject pressed = touch.pressed;
			if (Time.unscaledTime - touch.pressTime >= (uc != null ? uc.tooltipDelay : 1f))
				touch.clickNotification = ClickNotification.None;
			Begin(uc, touch, pressed, id);
			// As NGUI's camera does, a pressed object gone meanwhile is sent nothing.
			try { if (pressed != null) Lift(touch, pressed); }
			finally { End(touch, id); }
			return true;
		}
		return false;
	}

	/// <summary>
	/// A drag on the object, as a finger gives it: OnPress(true), OnDragStart, OnDrag in five moves a frame apart
	/// that add up to the delta (screen pixels), OnDragEnd, OnPress(false); no click. False as for a tap, or when
	/// no script on it takes a press or a drag.
	/// </summary>
	internal static bool Drag(GameObject go, Vector2 delta)
	{
		UICamera uc;
		if (!Reaches(go, out uc)) return false;
		bool takes = Takes(go, "OnDrag", "OnPress");

		MouseOrTouch touch = TouchOn(uc, go);
		touch.dragged = go;
		touch.clickNotification = ClickNotification.None;
		const int moves = 5;
		try
		{
			Begin(uc, touch, go, 0);
			Notify(go, "OnPress", true);
			Notify(go, "OnDragStart", null);
			// The drag goes on with what the drag start named dragged (a drag-drop item's copy, where it drags one).
			GameObject dragged = touch.dragged != null ? touch.dragged : go;
			for (int i = 0; i < moves; i++)
			{
				Begin(uc, touch, go, 0);
				touch.delta = delta / moves;
				touch.lastPos = touch.pos;
				touch.pos += touch.delta;
				touch.totalDelta += touch.delta;
				if (onDrag != null) onDrag(dragged, touch.delta);
				Notify(dragged, "OnDrag", touch.delta);
				EngineLoop.RunFrame();
			}
			Begin(uc, touch, go, 0);
			// Lifted, the finger is over the object its camera finds under it (the surface a drag-drop item drops on).
			hoveredObject = Under(uc, go, touch.totalDelta);
			Notify(dragged, "OnDragEnd", null);
			Notify(go, "OnPress", false);
		}
		finally { End(touch, 0); }
		return takes;
	}

	/// <summary>
	/// What lies under the finger lifted after it moved that far from the object it pressed. Headless the interface lies
	/// in its plane a unit a pixel, the screen's centre at its origin, where its camera sees no depth: the collider there
	/// (the finger kept on the screen), of an active object the same camera takes touches for, the last laid where
	/// several are (drawn over the others); null for none.
	/// </summary>
	static GameObject Under(UICamera uc, GameObject pressed, Vector2 moved)
	{
		Vector3 at = pressed.transform.position + new Vector3(moved.x, moved.y, 0f);
		at.x = Mathf.Clamp(at.x, -Screen.width / 2f, Screen.width / 2f);
		at.y = Mathf.Clamp(at.y, -Screen.height / 2f, Screen.height / 2f);
		GameObject found = null;
		foreach (Collider c in Object.FindObjectsOfType<Collider>())
		{
			Bounds b = c.bounds;
			UICamera other;
			if (c.enabled && at.x >= b.min.x && at.x <= b.max.x && at.y >= b.min.y && at.y <= b.max.y && Reaches(c.gameObject, out other) && other == uc)
				found = c.gameObject;
		}
		return found;
	}

	/// <summary>Makes the touch (finger id) the current one, as each event of it is sent.</summary>
	static void Begin(UICamera uc, MouseOrTouch touch, GameObject go, int id)
	{
		current = uc;
		currentCamera = uc != null ? uc.cachedCamera : null;
		mTouches[id] = touch;
		currentTouchID = id;
		currentTouch = touch;
		lastTouchPosition = touch.pos;
		hoveredObject = go;
	}

	/// <summary>The finger lifted: its touch let go of and no touch current.</summary>
	static void End(MouseOrTouch touch, int id)
	{
		touch.pressed = touch.dragged = null;
		mTouches.Remove(id);
		currentTouch = null;
		currentTouchID = -100;
		current = null;
	}

	/// <summary>Typing into the input on the object (or the first one under it); false when there is none active.</summary>
	internal static bool TypeInto(GameObject go, string text)
	{
		if (go == null) return false;
		UIInput input = go.GetComponent<UIInput>();
		if (input == null) input = go.GetComponentInChildren<UIInput>();
		if (input == null || !NGUITools.GetActive(input)) return false;
		input.Type(text);
		return true;
	}
}

/// <summary>Hands the loop's click, drag, press, release and type commands to UICamera.</summary>
static class NGUIInputHooks
{
#pragma warning disable CA2255 // registering with the engine when the assembly loads is the point
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Register()
	{
		EngineLoop.ClickHook = UICamera.Tap;
		EngineLoop.DragHook = UICamera.Drag;
		EngineLoop.PressHook = UICamera.Press;
		EngineLoop.ReleaseHook = UICamera.Release;
		EngineLoop.TypeHook = UICamera.TypeInto;
	}
}
