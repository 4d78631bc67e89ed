// Stand-in for the NGUI interface kit: NGUITools, the helpers for activating, adding, layering and destroying interface objects.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Turns an object on or off. Turning one on in compatibility mode (the default) also turns on
	/// all of its children when none of them is on by itself, and so on down: the nesting rule NGUI
	/// keeps from older Unity versions, which interface prefabs were built against.
	/// </summary>
	public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }

	public static void SetActive(GameObject go, bool state, bool compatibilityMode)
	{
		if (go == null) return;
		if (state) Activate(go.transform, compatibilityMode);
		else if (go.activeSelf) go.SetActive(false);
	}

	static void Activate(Transform t, bool compatibilityMode)
	{
		if (!t.gameObject.activeSelf) t.gameObject.SetActive(true);
		if (!compatibilityMode) return;
		int count = t.childCount;
		for (int i = 0; i < count; ++i)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < count; ++i) Activate(t.GetChild(i), true);
	}

	/// <summary>Whether the behaviour is enabled on an active object.</summary>
	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Instantiates the prefab as a child of parent, at its origin, unrotated, unscaled, on its layer.</summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>A new child object carrying a T widget of 100 by 100, drawn above the parent's other widgets.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = 0;
		if (go != null)
			foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
				depth = Mathf.Max(depth, w.depth + 1);
		string name = typeof(T).Name;
		if (name.StartsWith("UI")) name = name.Substring(2);
		GameObject child = new GameObject(name);
		if (go != null)
		{
			child.transform.parent = go.transform;
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			child.transform.localScale = Vector3.one;
			child.layer = go.layer;
		}
		T widget = child.AddComponent<T>();
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}

	/// <summary>Adds (or resizes) a box collider around the object's widgets.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go) { return AddWidgetCollider(go, false); }

	public static BoxCollider AddWidgetCollider(GameObject go, bool considerInactive)
	{
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform, considerInactive);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	/// <summary>Puts the object and all objects under it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null) return;
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>Puts all objects under t (not t itself) on the layer.</summary>
	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	/// <summary>A random integer from min to max, both included.</summary>
	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		return Random.Range(min, max + 1);
	}

	/// <summary>Destroys the object; a game object leaves its parent at once, so its siblings no longer count it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is Transform tr) obj = tr.gameObject;
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>Marks an asset changed for the editor; nothing to do outside it.</summary>
	public static void SetDirty(Object obj) { }

	/// <summary>Raises the object's panels (or, without panels, its widgets) above the rest.</summary>
	public static void BringForward(GameObject go)
	{
		if (go == null) return;
		UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
		if (panels.Length > 0)
		{
			foreach (UIPanel p in panels) p.depth += 1000;
			return;
		}
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += 1000;
	}

	/// <summary>The nearest T on the object or above it, active or not.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The camera that draws the layer: an interface camera first, then any enabled camera.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uc in UICamera.list)
		{
			Camera cam = uc.cachedCamera;
			if (cam != null && uc.isActiveAndEnabled && (cam.cullingMask & mask) != 0) return cam;
		}
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
			if (cam.enabled && (cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	/// <summary>The camera's view corners at the given distance: bottom left, top left, top right, bottom right.</summary>
	public static Vector3[] GetWorldCorners(Camera cam, float depth)
	{
		return new Vector3[]
		{
			cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth)),
			cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth)),
			cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth)),
			cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth)),
		};
	}

	/// <summary>The middle of each side of the camera's view (left, top, right, bottom), in relativeTo's space.</summary>
	internal static Vector3[] GetSides(Camera cam, Transform relativeTo)
	{
		Vector3[] c = GetWorldCorners(cam, Mathf.Lerp(cam.nearClipPlane, cam.farClipPlane, 0.5f));
		Vector3[] sides = new Vector3[]
		{
			Vector3.Lerp(c[0], c[1], 0.5f),
			Vector3.Lerp(c[1], c[2], 0.5f),
			Vector3.Lerp(c[2], c[3], 0.5f),
			Vector3.Lerp(c[3], c[0], 0.5f),
		};
		if (relativeTo != null)
			for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
		return sides;
	}
}
