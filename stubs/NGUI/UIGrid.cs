// Stand-in for the NGUI interface kit: UIGrid, which places its children in fixed-size cells, in rows or columns.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
		CellSnap,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	/// <summary>Horizontal fills rows left to right, Vertical fills columns top to bottom; CellSnap only snaps each child to the nearest cell.</summary>
	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	/// <summary>Which point of the laid-out block sits at the grid's origin.</summary>
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	/// <summary>Cells per row (Horizontal) or per column (Vertical); 0 means one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Children spring to their cells instead of jumping there.</summary>
	public bool animateSmoothly = false;
	/// <summary>Inactive children take no cell.</summary>
	public bool hideInactive = true;
	/// <summary>After placing, moves the grid so its children stay within its panel's region.</summary>
	public bool keepWithinPanel = false;

	public OnReposition onReposition;
	/// <summary>The order used with Sorting.Custom.</summary>
	public System.Comparison<Transform> onCustomSort;

	[System.NonSerialized] protected bool mReposition = false;
	[System.NonSerialized] protected UIPanel mPanel;
	[System.NonSerialized] protected bool mInitDone = false;

	/// <summary>Setting it makes the grid place its children again at its next update.</summary>
	public bool repositionNow
	{
		set
		{
			if (!value) return;
			mReposition = true;
			enabled = true;
		}
	}

	/// <summary>The children that take a cell, in cell order.</summary>
	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
		{
			if (sorting == Sorting.Alphabetic) StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
			else if (sorting == Sorting.Horizontal) StableSort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
			else if (sorting == Sorting.Vertical) StableSort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
			else if (onCustomSort != null) StableSort(list, onCustomSort);
			else Sort(list);
		}
		return list;
	}

	/// <summary>Sorts by name, keeping equal names in child order.</summary>
	protected virtual void Sort(List<Transform> list)
	{
		StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
	}

	internal static void StableSort(List<Transform> list, System.Comparison<Transform> cmp)
	{
		List<Transform> sorted = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(list, x => x, Comparer<Transform>.Create(cmp)));
		list.Clear();
		list.AddRange(sorted);
	}

	protected virtual void Init()
	{
		mInitDone = true;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	protected virtual void Start()
	{
		if (!mInitDone) Init();
		bool smooth = animateSmoothly;
		animateSmoothly = false;
		Reposition();
		animateSmoothly = smooth;
		enabled = false;
	}

	protected virtual void Update()
	{
		Reposition();
		enabled = false;
	}

	/// <summary>Places the children in their cells now, then calls onReposition.</summary>
	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(gameObject)) Init();
		mReposition = false;
		List<Transform> list = GetChildList();
		ResetPosition(list);
		if (keepWithinPanel) ConstrainWithinPanel();
		if (onReposition != null) onReposition();
	}

	/// <summary>Moves the grid so that its children are within its panel's region.</summary>
	public void ConstrainWithinPanel()
	{
		if (mPanel == null) return;
		mPanel.ConstrainTargetToBounds(transform, true);
		UIScrollView sv = mPanel.GetComponent<UIScrollView>();
		if (sv != null) sv.UpdateScrollbars(true);
	}

	protected virtual void ResetPosition(List<Transform> list)
	{
		int perLine = maxPerLine > 0 ? maxPerLine : int.MaxValue;
		int lastColumn = 0, lastRow = 0;
		Vector3[] targets = new Vector3[list.Count];
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			Vector3 pos = t.localPosition;
			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0f) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
				if (cellHeight > 0f) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
			}
			else
			{
				int along = i % perLine, across = i / perLine;
				int column = arrangement == Arrangement.Horizontal ? along : across;
				int row = arrangement == Arrangement.Horizontal ? across : along;
				pos.x = cellWidth * column;
				pos.y = 0f - cellHeight * row;
				lastColumn = Mathf.Max(lastColumn, column);
				lastRow = Mathf.Max(lastRow, row);
			}
			targets[i] = pos;
		}

		if (pivot != UIWidget.Pivot.TopLeft && arrangement != Arrangement.CellSnap)
		{
			// Shift the block so its pivot point, rather than its top left cell, is at the origin.
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx = Mathf.Lerp(0f, lastColumn * cellWidth, po.x);
			float fy = Mathf.Lerp(-lastRow * cellHeight, 0f, po.y);
			for (int i = 0; i < targets.Length; ++i) { targets[i].x -= fx; targets[i].y -= fy; }
		}

		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			if (animateSmoothly && Application.isPlaying)
			{
				SpringPosition sp = SpringPosition.Begin(t.gameObject, targets[i], 15f);
				sp.ignoreTimeScale = true;
			}
			else
			{
				SpringPosition sp = t.GetComponent<SpringPosition>();
				if (sp != null) sp.enabled = false;
				t.localPosition = targets[i];
			}
		}
	}
}
