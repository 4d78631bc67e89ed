// Stand-in for the NGUI interface kit: UITable, which places its children in rows and columns sized to the children's own bounds.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	/// <summary>Children per row; 0 puts them all in one row.</summary>
	public int columns = 0;
	/// <summary>Whether rows go down or up from the origin.</summary>
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	/// <summary>Which point of the laid-out block sits at the table's origin.</summary>
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	/// <summary>Where a child smaller than its cell sits in it.</summary>
	public UIWidget.Pivot cellAlignment = UIWidget.Pivot.TopLeft;
	/// <summary>Inactive children take no cell.</summary>
	public bool hideInactive = true;
	/// <summary>After placing, moves the table so its children stay within its panel's region.</summary>
	public bool keepWithinPanel = false;
	/// <summary>Space on each side of every cell.</summary>
	public Vector2 padding = Vector2.zero;

	public OnReposition onReposition;
	/// <summary>The order used with Sorting.Custom.</summary>
	public System.Comparison<Transform> onCustomSort;

	[System.NonSerialized] protected UIPanel mPanel;
	[System.NonSerialized] protected bool mInitDone = false;
	[System.NonSerialized] protected bool mReposition = false;

	/// <summary>Setting it makes the table place its children again at its next late update.</summary>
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
		if (sorting != Sorting.None)
		{
			if (sorting == Sorting.Alphabetic) UIGrid.StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
			else if (sorting == Sorting.Horizontal) UIGrid.StableSort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
			else if (sorting == Sorting.Vertical) UIGrid.StableSort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
			else if (onCustomSort != null) UIGrid.StableSort(list, onCustomSort);
			else Sort(list);
		}
		return list;
	}

	/// <summary>Sorts by name, keeping equal names in child order.</summary>
	protected virtual void Sort(List<Transform> list)
	{
		UIGrid.StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
	}

	protected virtual void Init()
	{
		mInitDone = true;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	protected virtual void Start()
	{
		Init();
		Reposition();
		enabled = false;
	}

	protected virtual void LateUpdate()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	/// <summary>
	/// Places the children: each column as wide as its widest child and each row as high as its
	/// highest, plus the padding on both sides; a child sits in its cell by cellAlignment.
	/// </summary>
	protected virtual void RepositionVariableSize(List<Transform> children)
	{
		int count = children.Count;
		int cols = columns > 0 ? columns : Mathf.Max(1, count);
		int rows = (count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];

		for (int i = 0; i < count; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}

		Vector2 align = NGUIMath.GetPivotOffset(cellAlignment);
		float rowStart = 0f;   // distance from the origin to the row's outer edge
		for (int r = 0; r < rows; ++r)
		{
			float colStart = 0f;
			for (int c = 0; c < cols; ++c)
			{
				int i = r * cols + c;
				if (i >= count) break;
				Transform t = children[i];
				Bounds b = bounds[i];
				Vector3 pos = t.localPosition;
				float left = colStart + padding.x + (colWidth[c] - b.size.x) * align.x;
				pos.x = left - b.min.x;
				if (direction == Direction.Down)
				{
					float top = -(rowStart + padding.y) - (rowHeight[r] - b.size.y) * (1f - align.y);
					pos.y = top - b.max.y;
				}
				else
				{
					float bottom = rowStart + padding.y + (rowHeight[r] - b.size.y) * align.y;
					pos.y = bottom - b.min.y;
				}
				t.localPosition = pos;
				colStart += colWidth[c] + padding.x * 2f;
			}
			rowStart += rowHeight[r] + padding.y * 2f;
		}

		if (pivot != UIWidget.Pivot.TopLeft)
		{
			// Shift the block so its pivot point, rather than its top left corner, is at the origin.
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			Bounds all = NGUIMath.CalculateRelativeWidgetBounds(transform);
			float fx = Mathf.Lerp(all.min.x, all.max.x, po.x);
			float fy = Mathf.Lerp(all.min.y, all.max.y, po.y);
			Transform myTrans = transform;
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				SpringPosition sp = t.GetComponent<SpringPosition>();
				if (sp != null)
				{
					sp.target.x -= fx;
					sp.target.y -= fy;
				}
				else
				{
					Vector3 pos = t.localPosition;
					pos.x -= fx;
					pos.y -= fy;
					t.localPosition = pos;
				}
			}
		}
	}

	/// <summary>Places the children now, then calls onReposition.</summary>
	[ContextMenu("Execute")]
	public virtual void Reposition()
	{
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this)) Init();
		mReposition = false;
		List<Transform> children = GetChildList();
		if (children.Count > 0) RepositionVariableSize(children);
		if (keepWithinPanel && mPanel != null)
		{
			mPanel.ConstrainTargetToBounds(transform, true);
			UIScrollView sv = mPanel.GetComponent<UIScrollView>();
			if (sv != null) sv.UpdateScrollbars(true);
		}
		if (onReposition != null) onReposition();
	}
}
