// Stand-in for the NGUI interface kit: UIWrapContent, which recycles a few children along a scroll view, moving the ones that leave the view to the far end.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out every itemSize pixels along the scroll view's direction. As the view
/// scrolls, a child that falls more than half the row's length behind the view's centre jumps
/// that whole length ahead (within minIndex..maxIndex, unless those are equal) and is handed to
/// onInitializeItem with its new data index: x / itemSize across, y / itemSize down (so going
/// down gives negative indices).
/// </summary>
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	/// <summary>Turns off the children outside the view.</summary>
	public bool cullContent = true;
	public int minIndex = 0;
	public int maxIndex = 0;
	public OnInitializeItem onInitializeItem;

	[System.NonSerialized] protected Transform mTrans;
	[System.NonSerialized] protected UIPanel mPanel;
	[System.NonSerialized] protected UIScrollView mScroll;
	[System.NonSerialized] protected bool mHorizontal = false;
	[System.NonSerialized] protected bool mFirstTime = true;
	[System.NonSerialized] protected List<Transform> mChildren = new List<Transform>();

	protected virtual void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
		if (mScroll != null) mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
		mFirstTime = false;
	}

	protected virtual void OnMove(UIPanel panel) { WrapContent(); }

	/// <summary>Finds the panel and scroll view above; false when there is no scroll view to follow.</summary>
	protected bool CacheScrollView()
	{
		mTrans = transform;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
		if (mScroll == null) return false;
		if (mScroll.movement == UIScrollView.Movement.Horizontal) mHorizontal = true;
		else if (mScroll.movement == UIScrollView.Movement.Vertical) mHorizontal = false;
		else return false;
		return true;
	}

	/// <summary>Takes the children in their order along the scroll direction and lays them out from the start.</summary>
	public virtual void SortBasedOnScrollMovement()
	{
		if (!CacheScrollView()) return;
		mChildren.Clear();
		for (int i = 0; i < mTrans.childCount; ++i) mChildren.Add(mTrans.GetChild(i));
		if (mHorizontal) UIGrid.StableSort(mChildren, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else UIGrid.StableSort(mChildren, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		ResetChildPositions();
	}

	protected virtual void ResetChildPositions()
	{
		for (int i = 0, imax = mChildren.Count; i < imax; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	/// <summary>Moves the children that fell behind the view to the far end, and culls the ones out of view.</summary>
	public virtual void WrapContent()
	{
		if (mPanel == null || mTrans == null) return;
		float extents = itemSize * mChildren.Count * 0.5f;
		Vector3[] corners = mPanel.worldCorners;
		for (int i = 0; i < 4; ++i) corners[i] = mTrans.InverseTransformPoint(corners[i]);
		Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
		bool allWithinRange = true;
		float span = extents * 2f;
		int axis = mHorizontal ? 0 : 1;
		float viewMin = corners[0][axis] - itemSize;
		float viewMax = corners[2][axis] + itemSize;

		for (int i = 0, imax = mChildren.Count; i < imax; ++i)
		{
			Transform t = mChildren[i];
			if (t == null) continue;
			float distance = t.localPosition[axis] - center[axis];
			if (distance < -extents || distance > extents)
			{
				Vector3 pos = t.localPosition;
				pos[axis] += distance < 0f ? span : -span;
				distance = pos[axis] - center[axis];
				int realIndex = Mathf.RoundToInt(pos[axis] / itemSize);
				if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
				{
					t.localPosition = pos;
					UpdateItem(t, i);
				}
				else allWithinRange = false;
			}
			else if (mFirstTime) UpdateItem(t, i);

			if (cullContent)
			{
				float offset = mHorizontal ? mPanel.clipOffset.x - mTrans.localPosition.x : mPanel.clipOffset.y - mTrans.localPosition.y;
				distance += offset;
				if (!UICamera.IsPressed(t.gameObject))
					NGUITools.SetActive(t.gameObject, distance > viewMin && distance < viewMax, false);
			}
		}
		if (mScroll != null) mScroll.restrictWithinPanel = !allWithinRange;
	}

	/// <summary>Hands the child to onInitializeItem with its data index, taken from its position.</summary>
	protected virtual void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem == null) return;
		int realIndex = mScroll != null && mScroll.movement == UIScrollView.Movement.Vertical
			? Mathf.RoundToInt(item.localPosition.y / itemSize)
			: Mathf.RoundToInt(item.localPosition.x / itemSize);
		onInitializeItem(item.gameObject, index, realIndex);
	}
}
