// Stand-in for the NGUI interface kit: UIScrollView, which scrolls its content within a clipping panel by moving the panel and its clip region.
using UnityEngine;

/// <summary>
/// A scroll view sits on a clipping panel and scrolls the widgets under it: moving the content by
/// an offset moves the panel's transform by it and its clip offset the other way, so the clip
/// region stays on screen. Headless nothing drags it; the code moves it, resets it and keeps it
/// within its bounds, and springs and momentum run over the loop's time.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	/// <summary>Keeps the content within the panel's region after it is let go.</summary>
	public bool restrictWithinPanel = true;
	/// <summary>Content that fits the region entirely does not scroll.</summary>
	public bool disableDragIfFits = false;
	/// <summary>Directions allowed with Movement.Custom.</summary>
	public Vector2 customMovement = new Vector2(1f, 0f);
	/// <summary>Where ResetPosition puts the content: its top left corner at the region's by default.</summary>
	[SerializeField] UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	[System.NonSerialized] UIPanel mPanel;
	[System.NonSerialized] Vector3 mMomentum = Vector3.zero;
	[System.NonSerialized] bool mPressed = false;
	[System.NonSerialized] bool mDragging = false;
	[System.NonSerialized] bool mCalculatedBounds = false;
	[System.NonSerialized] Bounds mBounds;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public bool isDragging { get { return mPressed && mDragging; } }

	public Vector3 currentMomentum
	{
		get { return mMomentum; }
		set { mMomentum = value; }
	}

	/// <summary>Bounds of the content, in the scroll view's space (kept until InvalidateBounds).</summary>
	public Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
			}
			return mBounds;
		}
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	/// <summary>Whether the content is wider than the region, so there is something to scroll across.</summary>
	public virtual bool shouldMoveHorizontally
	{
		get
		{
			float size = bounds.size.x;
			UIPanel p = panel;
			if (p == null) return false;
			if (p.clipping == UIDrawCall.Clipping.SoftClip) size += p.clipSoftness.x * 2f;
			return Mathf.RoundToInt(size - p.width) > 0;
		}
	}

	public virtual bool shouldMoveVertically
	{
		get
		{
			float size = bounds.size.y;
			UIPanel p = panel;
			if (p == null) return false;
			if (p.clipping == UIDrawCall.Clipping.SoftClip) size += p.clipSoftness.y * 2f;
			return Mathf.RoundToInt(size - p.height) > 0;
		}
	}

	bool shouldMove
	{
		get
		{
			if (!disableDragIfFits) return true;
			return (canMoveHorizontally && shouldMoveHorizontally) || (canMoveVertically && shouldMoveVertically);
		}
	}

	/// <summary>Forgets the content's bounds, so they are measured again.</summary>
	public void InvalidateBounds() { mCalculatedBounds = false; }

	/// <summary>Moves the content back within the region; springs there unless instant. True if it had to move.</summary>
	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = bounds;
		Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal || !canMoveHorizontally) constraint.x = 0f;
		if (!vertical || !canMoveVertically) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (instant)
		{
			MoveRelative(constraint);
			mMomentum = Vector3.zero;
		}
		else
		{
			Vector3 pos = transform.localPosition + constraint;
			pos.x = Mathf.Round(pos.x);
			pos.y = Mathf.Round(pos.y);
			SpringPanel.Begin(gameObject, pos, 13f);
		}
		return true;
	}

	/// <summary>Puts the content at its start (its pivot corner at the region's) and stops any movement.</summary>
	public void ResetPosition()
	{
		if (!NGUITools.GetActive(this)) return;
		mCalculatedBounds = false;
		mMomentum = Vector3.zero;
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
	}

	/// <summary>Keeps the content's position (scroll bars, where there are any, follow it).</summary>
	public void UpdatePosition()
	{
		mCalculatedBounds = false;
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
	}

	/// <summary>Measures the content again if asked; there are no scroll bars to update headless.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) mCalculatedBounds = false;
	}

	/// <summary>
	/// Scrolls to a fraction of the scrollable range on each axis: x 0 shows the content's left
	/// edge and 1 its right edge; y 0 its top and 1 its bottom.
	/// </summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		// The region's centre ranges between these while it stays over the content.
		float left = b.min.x + hx, right = b.max.x - hx;
		float bottom = b.min.y + hy, top = b.max.y - hy;
		if (p.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= p.clipSoftness.x; right += p.clipSoftness.x;
			bottom -= p.clipSoftness.y; top += p.clipSoftness.y;
		}
		float cx = Mathf.Lerp(left, right, x);
		float cy = Mathf.Lerp(top, bottom, y);
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally) move.x = clip.x - cx;
		if (canMoveVertically) move.y = clip.y - cy;
		MoveRelative(move);
	}

	/// <summary>Moves the content by the offset (in the scroll view's space).</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		if (relative.x == 0f && relative.y == 0f) return;
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>Moves the content by a world-space offset.</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = transform.InverseTransformPoint(absolute);
		Vector3 b = transform.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>A press on the content (forwarded by UIDragScrollView): stops it; letting go keeps it within bounds.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		if (pressed)
		{
			mPressed = true;
			mMomentum = Vector3.zero;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			return;
		}
		mPressed = false;
		bool wasDragging = mDragging;
		mDragging = false;
		if (restrictWithinPanel && panel != null && panel.clipping != UIDrawCall.Clipping.None)
			RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
		if (wasDragging && onDragFinished != null) onDragFinished();
	}

	/// <summary>A drag on the content by the given amount (in the scroll view's space).</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !mPressed || !shouldMove) return;
		if (!mDragging)
		{
			mDragging = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector3 offset = new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f);
		if (movement == Movement.Custom) offset = new Vector3(delta.x * customMovement.x, delta.y * customMovement.y, 0f);
		MoveRelative(offset);
		mMomentum = Vector3.Lerp(mMomentum, offset, 0.5f);
	}

	/// <summary>Called when a spring brings the content to rest.</summary>
	internal void StoppedMoving()
	{
		if (onStoppedMoving != null) onStoppedMoving();
	}

	/// <summary>After a drag, the content coasts on its momentum, which dies away, then comes back within bounds.</summary>
	void LateUpdate()
	{
		if (mPressed || mMomentum == Vector3.zero) return;
		float dt = Time.unscaledDeltaTime;
		mMomentum *= Mathf.Exp(-9f * dt);
		if (mMomentum.sqrMagnitude < 0.0001f)
		{
			mMomentum = Vector3.zero;
			if (!(restrictWithinPanel && RestrictWithinBounds(false))) StoppedMoving();
			return;
		}
		MoveRelative(mMomentum * dt * 60f);
		if (onMomentumMove != null) onMomentumMove();
	}
}
