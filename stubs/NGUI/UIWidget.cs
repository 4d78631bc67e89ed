// Stand-in for the NGUI interface kit: UIWidget, the sized, coloured rectangle that every drawn element is.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	/// <summary>NGUI keeps widgets at least this many pixels wide and high.</summary>
	const int MinSize = 2;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			// The rectangle stays where it is: the transform moves to the new pivot.
			Vector3 before = worldCorners[0];
			mPivot = value;
			Vector3 after = worldCorners[0];
			transform.position += before - after;
		}
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			mWidth = Mathf.Max(MinSize, value);
			if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.Max(MinSize, Mathf.RoundToInt(mWidth / aspectRatio));
			OnSizeChanged();
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			mHeight = Mathf.Max(MinSize, value);
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.Max(MinSize, Mathf.RoundToInt(mHeight * aspectRatio));
			OnSizeChanged();
		}
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Called after width or height change.</summary>
	protected virtual void OnSizeChanged() { }

	/// <summary>The panel this widget is drawn by: the nearest one above it.</summary>
	public UIPanel panel
	{
		get { return NGUITools.FindInParents<UIPanel>(gameObject); }
	}

	/// <summary>Headless there is no batching, so a widget never has a draw call.</summary>
	public UIDrawCall drawCall
	{
		get { return null; }
	}

	/// <summary>Shown: enabled, active, not fully transparent and not clipped away by its panel.</summary>
	public bool isVisible
	{
		get
		{
			if (!enabled || !gameObject.activeInHierarchy || finalAlpha < 0.001f) return false;
			UIPanel p = panel;
			return p == null || p.IsVisible(this);
		}
	}

	/// <summary>Corners in the widget's own space: bottom left, top left, top right, bottom right.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
			float x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	/// <summary>The widget's rectangle in its own space.</summary>
	public Bounds CalculateBounds()
	{
		Vector3[] c = localCorners;
		Bounds b = new Bounds(c[0], Vector3.zero);
		for (int i = 1; i < 4; ++i) b.Encapsulate(c[i]);
		return b;
	}

	/// <summary>Sizes the object's box collider to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Bounds b = CalculateBounds();
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, box.size.z);
	}

	/// <summary>Snaps the position to whole pixels (sprites and textures also take their image's size).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		transform.localPosition = pos;
	}

	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		SetRect(left, bottom, right - left, top - bottom);
	}

	public override void SetRect(float x, float y, float width, float height)
	{
		Vector2 po = NGUIMath.GetPivotOffset(mPivot);
		int w = Mathf.FloorToInt(width + 0.5f), h = Mathf.FloorToInt(height + 0.5f);
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Lerp(x, x + width, po.x);
		pos.y = Mathf.Lerp(y, y + height, po.y);
		transform.localPosition = pos;
		mWidth = Mathf.Max(MinSize, w);
		mHeight = Mathf.Max(MinSize, h);
		OnSizeChanged();
	}
}
