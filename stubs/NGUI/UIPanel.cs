// Stand-in for the NGUI interface kit: UIPanel, which draws the widgets under it and may clip them to a region.
using UnityEngine;

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	/// <summary>Called whenever the clip offset changes (what scroll views do).</summary>
	public OnClippingMoved onClipMove;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }

	/// <summary>The clip region as set: centre x, y and size z, w, in the panel's space.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>How far the clip region has been moved from its base (a scroll view's scrolling).</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	/// <summary>
	/// The region the panel shows, in its own space: the clip region moved by the clip offset, or,
	/// when the panel does not clip, the whole virtual screen around the panel's origin.
	/// </summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping != UIDrawCall.Clipping.None)
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
			Vector2 size = GetWindowSize();
			return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
		}
	}

	public float width { get { return finalClipRegion.z; } }

	public float height { get { return finalClipRegion.w; } }

	/// <summary>Size of the window in virtual pixels: the UIRoot's height at the screen's aspect, else the screen's size.</summary>
	public Vector2 GetWindowSize()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null) return new Vector2(root.activeWidth, root.activeHeight);
		return new Vector2(Screen.width, Screen.height);
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f, x1 = x0 + cr.z, y1 = y0 + cr.w;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	/// <summary>Whether any part of the widget falls within the region the panel clips to.</summary>
	public bool IsVisible(UIWidget w)
	{
		if (!hasClipping) return true;
		Vector4 cr = finalClipRegion;
		float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f, x1 = x0 + cr.z, y1 = y0 + cr.w;
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Vector3 c in w.worldCorners)
		{
			Vector3 v = transform.InverseTransformPoint(c);
			minX = Mathf.Min(minX, v.x); maxX = Mathf.Max(maxX, v.x);
			minY = Mathf.Min(minY, v.y); maxY = Mathf.Max(maxY, v.y);
		}
		return maxX >= x0 && minX <= x1 && maxY >= y0 && minY <= y1;
	}

	/// <summary>
	/// The offset that brings the rectangle (min, max), in the panel's space, inside the shown
	/// region (less its soft edges when it clips softly); a rectangle larger than the region is kept
	/// covering it.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy);
		Vector2 maxArea = new Vector2(cr.x + hx, cr.y + hy);
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea += mClipSoftness;
			maxArea -= mClipSoftness;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}

	/// <summary>Moves the target so its widgets sit within the shown region; true if it had to move.</summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		Vector3 offset = CalculateConstrainOffset(b.min, b.max);
		if (offset.sqrMagnitude <= 0f) return false;
		// The offset is in the panel's space; the target moves in its parent's.
		Vector3 world = transform.TransformVector(offset);
		Vector3 local = target.parent != null ? target.parent.InverseTransformVector(world) : world;
		if (immediate) target.localPosition += local;
		else SpringPosition.Begin(target.gameObject, target.localPosition + local, 13f).ignoreTimeScale = true;
		return true;
	}

	/// <summary>Headless nothing is drawn, so there is nothing to rebuild.</summary>
	public void Invalidate(bool includeChildren) { }

	/// <summary>The clip region takes the anchored edges (given in the parent's space).</summary>
	protected override void OnAnchor(float left, float bottom, float right, float top)
	{
		Vector3 local = transform.localPosition;
		float cx = (left + right) * 0.5f - local.x - mClipOffset.x;
		float cy = (bottom + top) * 0.5f - local.y - mClipOffset.y;
		mClipRange = new Vector4(Mathf.Round(cx), Mathf.Round(cy), Mathf.Round(right - left), Mathf.Round(top - bottom));
	}

	/// <summary>Sets the clip region: centred at x, y in the panel's space, width by height (kept even, at least 2).</summary>
	public override void SetRect(float x, float y, float width, float height)
	{
		int w = Mathf.Max(2, (Mathf.FloorToInt(width + 0.5f) >> 1) << 1);
		int h = Mathf.Max(2, (Mathf.FloorToInt(height + 0.5f) >> 1) << 1);
		mClipRange = new Vector4(Mathf.Floor(x + 0.5f), Mathf.Floor(y + 0.5f), w, h);
	}
}
