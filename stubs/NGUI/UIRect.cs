// Stand-in for the NGUI interface kit: UIRect, the base of widgets and panels, with its four anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One edge's anchor: the edge sits at `relative` of the way across the target's rectangle
	/// (0 its left/bottom side, 1 its right/top side) plus `absolute` pixels.
	/// </summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public Transform cachedTransform { get { return transform; } }

	/// <summary>The nearest rectangle above this one in the hierarchy, or null.</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}

	public abstract float alpha { get; set; }

	/// <summary>Alpha times the alpha of every rectangle above it.</summary>
	internal float finalAlpha
	{
		get
		{
			float a = alpha;
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return a * r.finalAlpha;
			}
			return a;
		}
	}

	/// <summary>Corners in world space: bottom left, top left, top right, bottom right.</summary>
	public abstract Vector3[] worldCorners { get; }

	/// <summary>Middle of each side (left, top, right, bottom) in relativeTo's local space (world space when null).</summary>
	public virtual Vector3[] GetSides(Transform relativeTo)
	{
		Vector3[] c = worldCorners;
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

	bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	/// <summary>Moves and sizes this rectangle to its anchors, where it has anchor targets.</summary>
	public void UpdateAnchors()
	{
		if (!isAnchored) return;
		Transform parent = transform.parent;
		float left = 0f, right = 0f, bottom = 0f, top = 0f;
		Vector3[] mine = GetSides(parent);
		bool h = leftAnchor.target != null || rightAnchor.target != null;
		bool v = bottomAnchor.target != null || topAnchor.target != null;
		left = h ? Edge(leftAnchor, parent, true, mine[0].x) : mine[0].x;
		right = h ? Edge(rightAnchor, parent, true, mine[2].x) : mine[2].x;
		bottom = v ? Edge(bottomAnchor, parent, false, mine[3].y) : mine[3].y;
		top = v ? Edge(topAnchor, parent, false, mine[1].y) : mine[1].y;
		OnAnchor(left, bottom, right, top);
	}

	static float Edge(AnchorPoint ap, Transform parent, bool horizontal, float current)
	{
		if (ap.target == null) return current;
		Vector3[] sides = TargetSides(ap.target, parent);
		float a = horizontal ? sides[0].x : sides[3].y;
		float b = horizontal ? sides[2].x : sides[1].y;
		return Mathf.Lerp(a, b, ap.relative) + ap.absolute;
	}

	/// <summary>The target's sides: its rectangle, its camera's view, or its position.</summary>
	static Vector3[] TargetSides(Transform target, Transform relativeTo)
	{
		UIRect rect = target.GetComponent<UIRect>();
		if (rect != null) return rect.GetSides(relativeTo);
		Camera cam = target.GetComponent<Camera>();
		if (cam != null) return NGUITools.GetSides(cam, relativeTo);
		Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(target.position) : target.position;
		return new Vector3[] { p, p, p, p };
	}

	/// <summary>Places the rectangle on the given edges (in the parent's space).</summary>
	protected abstract void OnAnchor(float left, float bottom, float right, float top);

	/// <summary>Sets the rectangle: a widget by its bottom left corner in its parent's space, a panel by its clip region's centre.</summary>
	public abstract void SetRect(float x, float y, float width, float height);

	protected virtual void Awake() { }

	protected virtual void OnUpdate() { }

	public void Update()
	{
		UpdateAnchors();
		OnUpdate();
	}
}
