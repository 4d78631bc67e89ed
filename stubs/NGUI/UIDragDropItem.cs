// Stand-in for the NGUI interface kit: UIDragDropItem, an object the player can drag and drop (or drag a copy of).
using UnityEngine;

/// <summary>
/// Dragged by the touch that pressed it: the drag start lifts it (or a copy, with cloneOnDrag),
/// the drag moves it and the drag end drops it on the object under the touch (the loop's drag).
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
	/// <summary>Drags a copy and leaves the original in place.</summary>
	public bool cloneOnDrag = false;

	[System.NonSerialized] protected Transform mTrans;
	[System.NonSerialized] protected Transform mParent;
	[System.NonSerialized] protected UICamera.MouseOrTouch mTouch;
	[System.NonSerialized] protected bool mDragging = false;

	protected virtual void Awake() { mTrans = transform; }

	protected virtual void OnPress(bool isPressed)
	{
		if (isPressed && enabled) mTouch = UICamera.currentTouch;
	}

	protected virtual void OnDragStart()
	{
		if (!enabled || mTouch == null || mTouch != UICamera.currentTouch || mDragging) return;
		if (cloneOnDrag)
		{
			GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
			clone.transform.localPosition = mTrans.localPosition;
			clone.transform.localRotation = mTrans.localRotation;
			clone.transform.localScale = mTrans.localScale;
			UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
			if (item == null) return;
			item.mTrans = clone.transform;
			item.mTouch = mTouch;
			item.mDragging = true;
			mTouch.dragged = clone;
			item.OnDragDropStart();
		}
		else
		{
			mDragging = true;
			mTouch.dragged = gameObject;
			OnDragDropStart();
		}
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (!mDragging || !enabled || mTouch != UICamera.currentTouch) return;
		OnDragDropMove(delta);
	}

	protected virtual void OnDragEnd()
	{
		if (!mDragging || !enabled || mTouch != UICamera.currentTouch) return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	/// <summary>Lifting: remembers the parent to return to, stops the scroll view from taking the drag and turns its
	/// collider off, so the finger finds what lies under it.</summary>
	protected virtual void OnDragDropStart()
	{
		if (mTrans == null) mTrans = transform;
		mParent = mTrans.parent;
		UIDragScrollView dsv = GetComponent<UIDragScrollView>();
		if (dsv != null) dsv.enabled = false;
		Collider col = GetComponent<Collider>();
		if (col != null) col.enabled = false;
	}

	/// <summary>Moving: follows the drag.</summary>
	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	/// <summary>Dropping: a dragged copy goes away; the original goes back under its parent, the scroll view taking drags again.</summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (cloneOnDrag)
		{
			NGUITools.Destroy(gameObject);
			return;
		}
		UIDragScrollView dsv = GetComponent<UIDragScrollView>();
		if (dsv != null) dsv.enabled = true;
		Collider col = GetComponent<Collider>();
		if (col != null) col.enabled = true;
		if (mParent != null && mTrans.parent != mParent) mTrans.parent = mParent;
		if (mTouch != null && mTouch.dragged == gameObject) mTouch.dragged = null;
	}
}
